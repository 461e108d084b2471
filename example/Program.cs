// The host's part: what Unity Doorstop and the game do around the mod. Loads the mod, then "MainMenu" and
// "Street", runs about 60 frames a second until Ctrl+C, then quits.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

Doorstop.Entrypoint.Start();
SceneManager.LoadScene("MainMenu");
SceneManager.LoadScene("Street");

bool quitting = false;
Console.CancelKeyPress += (sender, e) =>
{
    e.Cancel = true;
    quitting = true;
};

Stopwatch clock = Stopwatch.StartNew();
double last = 0;
while (!quitting)
{
    Thread.Sleep(16);
    double now = clock.Elapsed.TotalSeconds;
    Engine.Frame((float)(now - last));
    last = now;
}
Engine.Quit();
Console.WriteLine("[host] quit");
