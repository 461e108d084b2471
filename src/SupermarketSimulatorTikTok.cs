/*
 * Runs a local HTTP endpoint that turns POST requests into game commands. Start launches a
 * coroutine that creates the listener, hands the blocking accept loop to a thread-pool thread, and
 * makes sure a UnityMainThreadDispatcher exists. Each POST body is read on that worker thread, and
 * RequestHandler.HandleRequest is queued to run on the main thread. The client gets a fixed
 * success reply that does not wait for the command. OnApplicationQuit stops the listener, and
 * isStopping ends the loop and mutes the errors this causes.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;

public class SupermarketSimulatorTikTok : MonoBehaviour
{
    private HttpListener httpListener;
    /// <summary>
    /// Set before Stop so the worker loop exits and the exception from the interrupted GetContext
    /// is not logged.
    /// </summary>
    private bool isStopping = false;

    void Start()
    {
        UnityEngine.Debug.Log("TikTok Supermarket Simulator Mod");
        StartCoroutine(StartHttpServer());
    }

    private IEnumerator StartHttpServer()
    {
        InitializeHttpServer();
        yield return null;
    }

    private void InitializeHttpServer()
    {
        try
        {
            httpListener = new HttpListener();
            httpListener.Prefixes.Add("http://localhost:21213/");
            httpListener.Start();
            
            // GetContext blocks, so the loop runs on a pool thread to keep frames flowing.
            ThreadPool.QueueUserWorkItem(ProcessRequests);
            
            // The queue is static, so requests accepted before this object exists wait for its
            // first Update; DontDestroyOnLoad keeps commands running across scene loads.
            if (FindObjectOfType<UnityMainThreadDispatcher>() == null)
            {
                GameObject dispatcherObject = new GameObject("UnityMainThreadDispatcher");
                dispatcherObject.AddComponent<UnityMainThreadDispatcher>();
                DontDestroyOnLoad(dispatcherObject);
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("Error: " + ex.ToString());
        }
    }

    private void StopHttpServer()
    {
        try
        {
            if (httpListener != null && httpListener.IsListening)
            {
                isStopping = true;
                httpListener.Stop();
                httpListener.Close();
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("Error: " + ex.ToString());
        }
    }

    private void OnApplicationQuit()
    {
        StopHttpServer();
    }

    private void ProcessRequests(object state)
    {
        while (httpListener.IsListening && !isStopping)
        {
            HttpListenerContext context = null;
            try
            {
                context = httpListener.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;

                response.Headers.Add("Access-Control-Allow-Origin", "*");
                response.Headers.Add("Access-Control-Allow-Methods", "POST, OPTIONS");
                response.Headers.Add("Access-Control-Allow-Headers", "Content-Type");

                // Preflight requests get the CORS headers above and an empty 200, which lets
                // browser pages then POST JSON.
                if (request.HttpMethod == "OPTIONS")
                {
                    response.StatusCode = 200;
                    response.Close();
                    continue;
                }

                if (request.HttpMethod == "POST")
                {
                    using (var reader = new System.IO.StreamReader(request.InputStream, request.ContentEncoding))
                    {
                        string requestBody = reader.ReadToEnd();
                        
                        UnityMainThreadDispatcher.Enqueue(() =>
                        {
                            RequestHandler.HandleRequest(request.Url.AbsolutePath, requestBody);
                        });

                        string responseString = "{\"success\": true}";
                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                        response.ContentLength64 = buffer.Length;
                        response.OutputStream.Write(buffer, 0, buffer.Length);
                    }
                }

                response.Close();
            }
            catch (Exception ex)
            {
                // Abort drops the connection after a failed read or write; context is still null
                // if GetContext itself threw.
                context?.Response.Abort();
                if (!isStopping)
                {
                    UnityEngine.Debug.LogError("Error: " + ex.ToString());
                }
            }
        }
    }
}
