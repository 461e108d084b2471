/*
 * Waits for the first scene load whose name is not "MainMenu", then creates one persistent object
 * holding the two mod components and stops listening for scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace Doorstop
{
    public class Entrypoint
    {
        public static void Start()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != "MainMenu")
            {
                LoadPlugin();
                // Unsubscribing here makes the components get created once, not again on every
                // later scene load.
                SceneManager.sceneLoaded -= OnSceneLoaded;
            }
        }

        static void LoadPlugin()
        {
            GameObject gameObject = new GameObject("Mod Menu");
            gameObject.AddComponent<SupermarketSimulatorTikTok>();
            gameObject.AddComponent<PlayerUtilitiesBehaviour>();
            // The object survives later scene loads, so the components added above keep running.
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }
    }
}
