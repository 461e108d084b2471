/*
 * Static helpers that change the running game directly: spawning named customers, shoplifters and
 * street traffic, giving money, switching store open and light states, shifting the store level,
 * spawning mess, teleporting the player and ordering random deliveries. They reach the game's
 * managers through their Instance properties, and where the needed members are non-public they use
 * reflection by name, skipping the step when a member is not found. Spawned characters get a
 * floating name label kept facing the camera by BillboardText. Manually spawned customers and
 * traffic agents are recorded in the two public lists.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;
using TMPro;
using Lean.Pool;
using UnityEngine.AI;
using __Project__.Scripts;
using __Project__.Scripts.FloorPaintSystem;
using __Project__.Scripts.WallPaintSystem;
using __Project__.Scripts.Data;

public static class PlayerUtilities
{
    /// <summary>
    /// Created on the first destroyed product and reused; if a scene change destroys its object,
    /// Unity's null comparison makes the next call create a new one.
    /// </summary>
    private static NotificationManager notificationManager;

    /// <summary>
    /// Entries are added here but never removed here.
    /// </summary>
    public static List<Customer> ManualCustomers = new List<Customer>();
    public static List<WaypointNavigator> ManualNPCTraffic = new List<WaypointNavigator>();

    public static void SpawnCustomer(string buyersName)
    {
        Transform spawnPoint = CustomerManager.Instance.m_StoreDoor;
        // Two units along world x from the door with a random z offset between -3 and 3; a door at
        // (10,0,5) gives (12,0,5+r).
        Vector3 storeEntrance = spawnPoint.position + new Vector3(2f, 0, UnityEngine.Random.Range(-3f, 3f));

        Customer newCustomer = CustomerManager.Instance.SpawnCustomer();

        NavMeshAgent agent = newCustomer.GetComponent<NavMeshAgent>();
        // Warp moves the agent itself; setting the transform is used only when there is no agent.
        if (agent != null)
        {
            agent.Warp(storeEntrance);
        }
        else
        {
            newCustomer.transform.position = storeEntrance;
        }

        // The Contains check keeps one entry per customer instance if the same object is handed
        // back again.
        if (!ManualCustomers.Contains(newCustomer))
        {
            ManualCustomers.Add(newCustomer);
        }
        SpawnName(newCustomer.gameObject, buyersName);
        // The label is attached before the customer is sent toward the door position.
        newCustomer.GoToStore(spawnPoint.position);
    }

    /// <summary>
    /// Works through the manager's private m_Agents list and SpawnAgent method by name; any missing
    /// piece makes the call return without spawning.
    /// </summary>
    public static void SpawnNPCTraffic(string npcName)
    {
        NPCTrafficManager trafficManager = NPCTrafficManager.Instance;
        if (trafficManager == null) return;

        FieldInfo agentListField =
            typeof(NPCTrafficManager)
                .GetField("m_Agents", BindingFlags.Instance | BindingFlags.NonPublic);
        if (agentListField == null) return;

        List<WaypointNavigator> agents =
            agentListField.GetValue(trafficManager) as List<WaypointNavigator>;
        if (agents == null) return;

        const int limit = 100;
        // Caps the traffic: while 100 or more agents exist, the oldest at index 0 goes back to the
        // pool; with 102 agents, three are removed, leaving 99 before the spawn.
        while (agents.Count >= limit)
        {
            LeanPool.Despawn(agents[0]);
            agents.RemoveAt(0);
        }

        MethodInfo spawnMethod =
            typeof(NPCTrafficManager)
                .GetMethod("SpawnAgent", BindingFlags.Instance | BindingFlags.NonPublic);
        if (spawnMethod == null) return;

        spawnMethod.Invoke(trafficManager, null);

        // The newest agent is taken as the last list entry; if the list is still empty, nothing is
        // recorded or named.
        if (agents.Count > 0)
        {
            WaypointNavigator spawnedNpc = agents[agents.Count - 1];

            ManualNPCTraffic.Add(spawnedNpc);

            SpawnName(spawnedNpc.gameObject, npcName);
        }
    }

    public static void SpawnShoplifter(string shoplifterName)
    {
        Transform spawnPoint = CustomerManager.Instance.m_StoreDoor;
        Vector3 storeEntrance =
            spawnPoint.position + new Vector3(2f, 0, UnityEngine.Random.Range(-3f, 3f));

        Customer newCustomer = CustomerManager.Instance.SpawnCustomer();

        // The flag is set before the private ChooseShopliftType is invoked; if reflection finds no
        // such method, the customer still spawns with the flag set.
        newCustomer.isShoplifter = true;

        MethodInfo chooseShopliftTypeMethod =
            typeof(Customer)
                .GetMethod("ChooseShopliftType", BindingFlags.Instance | BindingFlags.NonPublic);

        if (chooseShopliftTypeMethod != null)
        {
            chooseShopliftTypeMethod.Invoke(newCustomer, null);
        }

        NavMeshAgent agent = newCustomer.GetComponent<NavMeshAgent>();
        if (agent != null)
        {
            agent.Warp(storeEntrance);
        }
        else
        {
            newCustomer.transform.position = storeEntrance;
        }

        if (!ManualCustomers.Contains(newCustomer))
        {
            ManualCustomers.Add(newCustomer);
        }

        SpawnName(newCustomer.gameObject, shoplifterName);

        newCustomer.GoToStore(spawnPoint.position);
    }

    /// <summary>
    /// Searches every loaded TMP font asset, including ones used by no scene object, for an exact
    /// name match; returns null when none matches.
    /// </summary>
    private static TMP_FontAsset LoadFont(string fontName)
    {
        TMP_FontAsset[] fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();
        return fonts.FirstOrDefault(f => f.name == fontName);
    }

    /// <summary>
    /// Reuses a child named NpcName3DText when it has a TextMeshPro, only renaming and recolouring
    /// it; a child without one is destroyed and replaced by a new label.
    /// </summary>
    private static void SpawnName(GameObject parentObject, string viewerName)
    {
        Transform existingText = parentObject.transform.Find("NpcName3DText");
        if (existingText != null)
        {
            TextMeshPro tmpOld = existingText.GetComponent<TextMeshPro>();

            if (tmpOld != null)
            {
                tmpOld.text = viewerName;
                tmpOld.fontStyle = FontStyles.Bold;
                // Reused labels get a pale colour with each channel between 0.7 and 1, while new
                // labels below use a random hue with saturation and value between 0.8 and 1.
                tmpOld.color = new Color(UnityEngine.Random.Range(0.7f, 1.0f), UnityEngine.Random.Range(0.7f, 1.0f), UnityEngine.Random.Range(0.7f, 1.0f), 1f);
                tmpOld.ForceMeshUpdate();

                return;
            }

            // Destroy takes effect at the end of the frame, so the old child still exists briefly
            // beside the new one of the same name.
            UnityEngine.Object.Destroy(existingText.gameObject);
        }

        GameObject textObj = new GameObject("NpcName3DText");
        textObj.transform.SetParent(parentObject.transform, false);
        // Placed 1.75 local units above the parent's origin, so the label follows the character as
        // it moves.
        textObj.transform.localPosition = new Vector3(0f, 1.75f, 0f);
        textObj.transform.localScale = Vector3.one;

        TextMeshPro tmpName = textObj.AddComponent<TextMeshPro>();
        tmpName.text = viewerName;
        tmpName.fontStyle = FontStyles.Bold;
        tmpName.fontSize = 1.5f;
        tmpName.alignment = TextAlignmentOptions.Center;
        tmpName.extraPadding = true;
        tmpName.isOrthographic = false;
        tmpName.color = UnityEngine.Random.ColorHSV(0f, 1f, 0.8f, 1f, 0.8f, 1f);


        TMP_FontAsset dModernFont = LoadFont("DModern SDF");
        // The outline is applied only when the named font is found; otherwise the default font is
        // kept without an outline.
        if (dModernFont != null)
        {
            tmpName.font = dModernFont;
            tmpName.outlineWidth = 0.2f;
            tmpName.outlineColor = Color.black;
        }

        // Keeps the label turned toward the main camera every frame.
        textObj.AddComponent<BillboardText>();
    }

    public static void GiveMoney(float moneyCount)
    {
        MoneyManager moneyManager = MoneyManager.Instance;

        moneyManager.Money += moneyCount;

        // Money is changed before the income event fires and the text refreshes; a negative amount
        // lowers Money but is still reported as income.
        moneyManager.onMoneyTransition?.Invoke(moneyCount, MoneyManager.TransitionType.Income);

        moneyManager.UpdateMoneyText(moneyCount);
    }

    public static void CloseStore()
    {
        StoreStatus storeStatus = StoreStatus.Instance;
        storeStatus.IsOpen = false;
    }

    public static void OpenStore()
    {
        StoreStatus storeStatus = StoreStatus.Instance;
        storeStatus.IsOpen = true;
    }

    public static void OpenCloseStore()
    {
        StoreStatus storeStatus = StoreStatus.Instance;
        storeStatus.IsOpen = !storeStatus.IsOpen;
    }

    public static void OffLightStore()
    {
        StoreLightManager lightManager = StoreLightManager.Instance;
        lightManager.TurnOn = false;
    }

    public static void OnLightStore()
    {
        StoreLightManager lightManager = StoreLightManager.Instance;
        lightManager.TurnOn = true;
    }

    public static void OffOnLightStore()
    {
        StoreLightManager lightManager = StoreLightManager.Instance;
        lightManager.TurnOn = !lightManager.TurnOn;
    }

    public static void UpLevelStore()
    {
        StoreLevelManager levelManager = StoreLevelManager.Instance;

        // Nothing is added once the maximum level is reached.
        if (levelManager.MaxLevel) return;

        // Adds just enough points to pass the next requirement: requirement 500 with 480 points
        // gives 21, ending at 501; a total already above the requirement gives zero or less and
        // nothing is added.
        int pointLeft = levelManager.NextLevelRequirement - levelManager.CurrentPoint + 1;
        if (pointLeft > 0)
        {
            levelManager.AddPoint(pointLeft);
        }
    }

    public static void DownLevelStore()
    {
        StoreLevelManager levelManager = StoreLevelManager.Instance;

        if (levelManager.IsFirstLevel) return;

        // Removes one point more than currently held, so 120 points gives RemovePoint(121).
        levelManager.RemovePoint(levelManager.CurrentPoint + 1); 
    }

    public static void UpgradeStore()
    {
        SectionManager sectionManager = SectionManager.Instance;
        // After the public upgrade, the private InitSections is invoked by name when it exists, so
        // the sections are set up again.
        sectionManager.UpgradeStore();

        MethodInfo initSectionsMethod =
            typeof(SectionManager)
                .GetMethod("InitSections", BindingFlags.Instance | BindingFlags.NonPublic);

        if (initSectionsMethod != null)
        {
            initSectionsMethod.Invoke(SectionManager.Instance, null);
        }
    }

    public static void SpawnGarbage()
    {
        // The integer Random.Range excludes its upper bound, so 5 to 10 pieces are spawned at
        // height 0 within plus or minus 5 units of the world origin on x and z.
        int amount = UnityEngine.Random.Range(5, 11);

        for (int i = 0; i < amount; i++)
        {
            GarbageSaveData garbageData = new GarbageSaveData();

            garbageData.garbageId = -1;
            garbageData.transformData = new TransformData();
            garbageData.transformData.Position = new Vector3(UnityEngine.Random.Range(-5f, 5f), 0f, UnityEngine.Random.Range(-5f, 5f));
            garbageData.transformData.Rotation = Quaternion.identity;

            GarbageGenerator.Instance.SpawnGarbage(garbageData);
        }
    }

    public static void DirtyStore()
    {
        // Same count and placement rules as SpawnGarbage, but dirt goes through SpawnDirt.
        int amount = UnityEngine.Random.Range(5, 11);

        for (int i = 0; i < amount; i++)
        {
            DirtSaveData dirtData = new DirtSaveData();

            dirtData.dirtId = -1;
            dirtData.transformData = new TransformData();
            dirtData.transformData.Position = new Vector3(UnityEngine.Random.Range(-5f, 5f), 0f, UnityEngine.Random.Range(-5f, 5f));
            dirtData.transformData.Rotation = Quaternion.identity;

            GarbageGenerator.Instance.SpawnDirt(dirtData);
        }
    }

    public static void TeleportToStreet()
    {
        // Fixed world positions; one is picked with equal chance.
        Vector3[] teleportPositions = new Vector3[]
        {
            new Vector3(-117.21f, -0.07f, -92.47f),
            new Vector3(-5.97f, -0.07f, 126.11f),
            new Vector3(151.66f, -0.07f, -87.26f),
            new Vector3(116.8f, -0.07f, 157.75f),
            new Vector3(102.49f, -0.07f, 86.14f)
        };

        int randomIndex = UnityEngine.Random.Range(0, teleportPositions.Length);
        Vector3 targetPosition = teleportPositions[randomIndex];

        if (PlayerController.Instance != null)
        {
            // The position is set again with the CharacterController disabled, because an enabled
            // controller can overwrite a direct transform change.
            PlayerController.Instance.transform.position = targetPosition;

            CharacterController cc = PlayerController.Instance.GetComponent<CharacterController>();
            if (cc != null)
            {
                cc.enabled = false;
                PlayerController.Instance.transform.position = targetPosition;
                cc.enabled = true;
            }
        }
    }

    public static void DestroyRandomProduct()
    {
        DisplayManager displayManager = DisplayManager.Instance;
        if (displayManager == null) return;

        List<DisplaySlot> validSlots = new List<DisplaySlot>();

        // Gathers every slot across all display lists that currently holds a product; the method
        // returns quietly when there are none.
        foreach (var kvp in displayManager.DisplayedProducts)
        {
            List<DisplaySlot> slots = kvp.Value;

            foreach (DisplaySlot slot in slots)
            {
                if (slot.HasProduct)
                {
                    validSlots.Add(slot);
                }
            }
        }

        if (validSlots.Count == 0) return;

        DisplaySlot randomSlot = validSlots[UnityEngine.Random.Range(0, validSlots.Count)];

        // The product is taken off its slot before being returned to the pool, and nothing further
        // happens if the slot yields none.
        Product productToDestroy = randomSlot.TakeProductFromDisplay();
        if (productToDestroy == null) return;

        LeanPool.Despawn(productToDestroy.gameObject);

        if (notificationManager == null)
        {
            GameObject notificationObj = new GameObject("NotificationManager");
            notificationManager = notificationObj.AddComponent<NotificationManager>();
        }
        SFXManager.Instance.PlayCheckoutWarningSFX();
        // The warning sound plays before the message is shown.
        notificationManager.ShowNotification("Store leftovers are ready to be thrown out!");
    }

    public static void RandomProductDelivery()
    {
        List<ProductSO> products = IDManager.Instance.Products;
        if (products == null || products.Count == 0) return;

        ProductSO randomProduct = products[UnityEngine.Random.Range(0, products.Count)];

        CartData cartData = new CartData();

        // One unit of one randomly chosen product, with the quantity passed as a float.
        ItemQuantity itemQuantity = new ItemQuantity(randomProduct.ID, 1f);

        cartData.ProductInCarts.Add(itemQuantity);

        DeliveryManager.Instance.Delivery(cartData);
    }

    public static void RandomFurnitureDelivery()
    {
        CartData cartData = new CartData();

        // 0: furniture, 1: floor, 2: bucket
        int category = UnityEngine.Random.Range(0, 3);

        // The integer Random.Range gives 0, 1 or 2 with equal chance, one per case.
        switch (category)
        {
            case 0: // Furniture
                List<FurnitureSO> furnitures = IDManager.Instance.Furnitures;
                if (furnitures != null && furnitures.Count > 0)
                {
                    FurnitureSO randomFurniture = furnitures[UnityEngine.Random.Range(0, furnitures.Count)];
                    ItemQuantity itemQuantity = new ItemQuantity(randomFurniture.ID, 1f);
                    cartData.FurnituresInCarts.Add(itemQuantity);
                }
                break;

            case 1: // Floor
                List<FloorSo> floors = IDManager.Instance.Floors;
                if (floors != null && floors.Count > 0)
                {
                    FloorSo randomFloor = floors[UnityEngine.Random.Range(0, floors.Count)];
                    ItemQuantity itemQuantity = new ItemQuantity(randomFloor.floorId, 1f);
                    cartData.FloorBoxesInCarts.Add(itemQuantity);
                }
                break;

            case 2: // Bucket
                List<BucketSo> buckets = IDManager.Instance.Buckets;
                if (buckets != null && buckets.Count > 0)
                {
                    BucketSo randomBucket = buckets[UnityEngine.Random.Range(0, buckets.Count)];
                    ItemQuantity itemQuantity = new ItemQuantity(randomBucket.ID, 1f);
                    cartData.BucketsInCarts.Add(itemQuantity);
                }
                break;
        }

        // A delivery is sent only if the chosen category had entries; an empty or null list means
        // nothing is ordered.
        if (cartData.FurnituresInCarts.Count > 0 ||
            cartData.FloorBoxesInCarts.Count > 0 ||
            cartData.BucketsInCarts.Count > 0)
        {
            DeliveryManager.Instance.Delivery(cartData);
        }
    }


    /// <summary>
    /// Single-category version of the random delivery, with the same guard against an empty list;
    /// the floor and bucket versions below follow the same steps.
    /// </summary>
    public static void FurnitureDelivery()
    {
        List<FurnitureSO> furnitures = IDManager.Instance.Furnitures;

        if (furnitures == null || furnitures.Count == 0) return;

        FurnitureSO randomFurniture = furnitures[UnityEngine.Random.Range(0, furnitures.Count)];

        CartData cartData = new CartData();

        ItemQuantity itemQuantity = new ItemQuantity(randomFurniture.ID, 1f);

        cartData.FurnituresInCarts.Add(itemQuantity);

        DeliveryManager.Instance.Delivery(cartData);
    }

    public static void FloorDelivery()
    {
        List<FloorSo> floors = IDManager.Instance.Floors;

        if (floors == null || floors.Count == 0) return;

        FloorSo randomFloor = floors[UnityEngine.Random.Range(0, floors.Count)];

        CartData cartData = new CartData();

        // Floors are identified by floorId rather than ID.
        ItemQuantity floorItemQuantity = new ItemQuantity(randomFloor.floorId, 1f);

        cartData.FloorBoxesInCarts.Add(floorItemQuantity);

        DeliveryManager.Instance.Delivery(cartData);
    }

    public static void BucketDelivery()
    {
        List<BucketSo> buckets = IDManager.Instance.Buckets;

        if (buckets == null || buckets.Count == 0) return;

        BucketSo randomBucket = buckets[UnityEngine.Random.Range(0, buckets.Count)];

        CartData cartData = new CartData();

        ItemQuantity itemQuantity = new ItemQuantity(randomBucket.ID, 1f);

        cartData.BucketsInCarts.Add(itemQuantity);

        DeliveryManager.Instance.Delivery(cartData);
    }

    /// <summary>
    /// Forces the daily statistics screen into its bankruptcy display: sets the private
    /// isBankruptedToday property, invokes ShowStats, then switches named private GameObject fields
    /// on or off; members that are not found are skipped.
    /// </summary>
    public static void Bankrupted()
    {
        DailyStatisticsScreen statsScreen = UnityEngine.Object.FindObjectOfType<DailyStatisticsScreen>();
        if (statsScreen == null) return;

        PropertyInfo bankruptedProp =
            statsScreen.GetType()
                .GetProperty("isBankruptedToday", BindingFlags.Instance | BindingFlags.NonPublic);

        if (bankruptedProp != null)
        {
            bankruptedProp.SetValue(statsScreen, true);
        }

        MethodInfo showStatsMethod =
            statsScreen.GetType()
                .GetMethod("ShowStats", BindingFlags.Instance | BindingFlags.NonPublic);

        if (showStatsMethod != null)
        {
            showStatsMethod.Invoke(statsScreen, null);
        }

        // Set after ShowStats, so these visibility settings are the last ones applied.
        SetGameObjectActive(statsScreen, "bg", false);
        SetGameObjectActive(statsScreen, "bankruptedImage", true);
        SetGameObjectActive(statsScreen, "greedExhibitionImage", false);
        SetGameObjectActive(statsScreen, "bankruptedText", true);
        SetGameObjectActive(statsScreen, "bankruptedNotice", true);
        SetGameObjectActive(statsScreen, "greedExhibitionText", false);
        SetGameObjectActive(statsScreen, "environmentalDisasterNotice", false);
    }

    /// <summary>
    /// Reads a non-public field by name and toggles it only when it holds a GameObject; private
    /// fields declared on base classes are not found by this lookup.
    /// </summary>
    private static void SetGameObjectActive(object instance, string fieldName, bool value)
    {
        FieldInfo field = instance.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
        if (field != null)
        {
            GameObject go = field.GetValue(instance) as GameObject;
            if (go != null)
            {
                go.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Destroys the whole GameObjects of the tutorial manager and of the first MissionSystem found;
    /// either one missing is skipped.
    /// </summary>
    public static void DestroyMissionsAndTutorials()
    {
        ScaleTutorialManager tutorialManager = ScaleTutorialManager.Instance;
        if (tutorialManager != null) UnityEngine.Object.Destroy(tutorialManager.gameObject);

        MissionSystem missionSystem = UnityEngine.Object.FindObjectOfType<MissionSystem>();
        if (missionSystem != null) UnityEngine.Object.Destroy(missionSystem.gameObject);
    }
}
