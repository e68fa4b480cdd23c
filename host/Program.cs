// The start: does Unity's part. It builds the scene Main, as Unity loads the first scene, runs the
// frames, and reads the player's commands from standard input, one a line (see Commands).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        UnityEngine.Analytics.AnalyticsServer.Start();
        Scenes.Register();
        SceneManager.LoadScene("Main");
        Engine.Step();
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Commands.Run(line)) break;
        }
    }
}
