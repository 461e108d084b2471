using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in and the server's port are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the mod as the host does (Entrypoint, "MainMenu", "Street", a frame) and quits after it.
/// </summary>
public abstract class ModTest : IDisposable
{
    protected const float FrameLength = 0.02f;
    protected static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://localhost:21213/") };
    private static readonly StringWriter log = new StringWriter();

    static ModTest()
    {
        Http.DefaultRequestHeaders.ConnectionClose = true;
        Console.SetOut(TextWriter.Synchronized(log));
    }

    protected ModTest(bool start = true)
    {
        foreach (UnityEngine.Object obj in Resources.FindObjectsOfTypeAll<UnityEngine.Object>())
        {
            UnityEngine.Object.Destroy(obj);
        }
        Engine.Frame(0f);
        log.GetStringBuilder().Clear();
        PlayerUtilities.ManualCustomers.Clear();
        PlayerUtilities.ManualNPCTraffic.Clear();
        if (start)
        {
            Doorstop.Entrypoint.Start();
            SceneManager.LoadScene("MainMenu");
            SceneManager.LoadScene("Street");
            Engine.Frame(FrameLength);
        }
    }

    protected static string Log => log.ToString();

    public void Dispose() => Engine.Quit();

    /// <summary>
    /// Posts the command to the mod's server, then runs the frame that carries it out.
    /// </summary>
    protected static void Send(string command, string body = "{}")
    {
        Http.PostAsync(command, new StringContent(body)).Result.EnsureSuccessStatusCode();
        Engine.Frame(FrameLength);
    }

    protected static void Frames(float seconds)
    {
        for (float t = 0f; t < seconds - FrameLength / 2f; t += FrameLength)
        {
            Engine.Frame(FrameLength);
        }
    }

    protected static T[] Active<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    protected static object Private(object target, string field) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    protected static TMPro.TextMeshPro Label(Component owner) => owner.transform.Find("NpcName3DText").GetComponent<TMPro.TextMeshPro>();

    protected static int ProductsOnDisplay => DisplayManager.Instance.DisplayedProducts.Values.SelectMany(s => s).Sum(s => s.Products.Count);
}
