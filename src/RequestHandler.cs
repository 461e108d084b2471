/*
 * Turns one request path and JSON body into a PlayerUtilities action. The body is read as a flat
 * string-to-string object, and the last path segment, lowercased, picks the case, so
 * /api/GiveMoney and /givemoney both select givemoney. The three spawn cases need a username key
 * and do nothing without one, while most other cases ignore the body. A body of JSON null leaves
 * body null, which throws in the cases that read it. Unknown endpoints are only logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;

public static class RequestHandler
{
    public static void HandleRequest(string path, string requestBody)
    {
        try
        {
            // Values must be JSON strings or scalars Newtonsoft can turn into strings; a nested
            // object or array makes this throw, so no case runs.
            Dictionary<string, string> body = JsonConvert.DeserializeObject<Dictionary<string, string>>(requestBody);
            
            string[] pathParts = path.Split('/');
            // A trailing slash makes the last segment empty, so a path like /open/ reaches the
            // default case.
            string endpoint = pathParts[pathParts.Length - 1].ToLower();
            
            switch (endpoint)
            {
                case "spawncustomer":
                    // A missing username does nothing; a present but empty value is still passed
                    // on.
                    if (body.ContainsKey("username"))
                    {
                        PlayerUtilities.SpawnCustomer(body["username"]);
                    }
                    break;
                    
                case "spawnshoplifter":
                    if (body.ContainsKey("username"))
                    {
                        PlayerUtilities.SpawnShoplifter(body["username"]);
                    }
                    break;
                    
                case "spawnnpctraffic":
                    if (body.ContainsKey("username"))
                    {
                        PlayerUtilities.SpawnNPCTraffic(body["username"]);
                    }
                    break;
                    
                case "givemoney":
                    // Used when the key is missing, empty or unparsable. Example: "1,250.5" parses
                    // as 1250.5 under the invariant culture with AllowThousands, "abc" leaves 100,
                    // and "-50" passes through as -50.
                    float amount = 100f;
                    if (body.ContainsKey("amount") && !string.IsNullOrEmpty(body["amount"]))
                    {
                        if (float.TryParse(body["amount"], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float parsedAmount))
                        {
                            amount = parsedAmount;
                        }
                    }
                    PlayerUtilities.GiveMoney(amount);
                    break;
                    
                case "openclose":
                    PlayerUtilities.OpenCloseStore();
                    break;
                    
                case "close":
                    PlayerUtilities.CloseStore();
                    break;
                    
                case "open":
                    PlayerUtilities.OpenStore();
                    break;
                    
                case "onofflight":
                    PlayerUtilities.OffOnLightStore();
                    break;
                    
                case "offlight":
                    PlayerUtilities.OffLightStore();
                    break;
                    
                case "onlight":
                    PlayerUtilities.OnLightStore();
                    break;
                    
                case "uplevel":
                    PlayerUtilities.UpLevelStore();
                    break;
                    
                case "downlevel":
                    PlayerUtilities.DownLevelStore();
                    break;
                    
                case "upgrade":
                    PlayerUtilities.UpgradeStore();
                    break;
                    
                case "spawngarbage":
                    PlayerUtilities.SpawnGarbage();
                    break;
                    
                case "dirty":
                    PlayerUtilities.DirtyStore();
                    break;
                    
                case "teleport":
                    PlayerUtilities.TeleportToStreet();
                    break;
                    
                case "destroyproduct":
                    PlayerUtilities.DestroyRandomProduct();
                    break;
                    
                case "randomproduct":
                    PlayerUtilities.RandomProductDelivery();
                    break;
                    
                case "randomfurniture":
                    PlayerUtilities.RandomFurnitureDelivery();
                    break;
                    
                case "furniture":
                    PlayerUtilities.FurnitureDelivery();
                    break;
                    
                case "floor":
                    PlayerUtilities.FloorDelivery();
                    break;
                    
                case "bucket":
                    PlayerUtilities.BucketDelivery();
                    break;
                    
                case "bankrupt":
                    PlayerUtilities.Bankrupted();
                    break;
                    
                default:
                    UnityEngine.Debug.Log("Unknown function: " + endpoint);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Failures from the PlayerUtilities calls land here too, so a failing command is
            // logged and never propagates to the caller.
            UnityEngine.Debug.LogError("Error: " + ex.ToString());
        }
    }
}
