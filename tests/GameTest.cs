using System;
using System.IO;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, in a fresh world with a fresh data folder.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Reset();
        Application.persistentDataPath = DataPath;
    }

    static void Reset()
    {
        Engine.Reset();
        PhotonNetwork.Reset();
        ChatClient.DisconnectAll();
        PlayFabClientAPI.ForgetAllCredentials();
        Scenes.Register();
    }

    /// <summary>Loads a scene as the host loads Main, and runs its first frames.</summary>
    protected void Start(string scene = "Main", float seconds = 0.5f)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
        Engine.Run(seconds);
    }

    /// <summary>Quits and starts the game again on the same data folder.</summary>
    protected void Restart()
    {
        Reset();
        Start();
    }

    /// <summary>Runs the player's commands, one a line, as the host reads them.</summary>
    protected static void Play(string commands)
    {
        foreach (string line in commands.Split('\n')) Commands.Run(line);
    }

    /// <summary>Runs the commands while the page's Google sign-in has a user, bob@example.com.</summary>
    protected static void PlayAsGoogleUser(string commands)
    {
        Environment.SetEnvironmentVariable("GOOGLE_USER_ID", "g-42");
        Environment.SetEnvironmentVariable("GOOGLE_EMAIL", "bob@example.com");
        try
        {
            Play(commands);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GOOGLE_USER_ID", null);
            Environment.SetEnvironmentVariable("GOOGLE_EMAIL", null);
        }
    }

    /// <summary>A player who has done the tutorial, as the cookie of an earlier start records it.</summary>
    protected static void TutorialDone()
    {
        PlayerData.CookieData cookie = DataAccess.LoadCookie();
        cookie.TutorialCompleted = true;
        DataAccess.SaveCookie(cookie);
    }

    /// <summary>A player who has done the tutorial presses Play: the local player, spawned.</summary>
    protected PlayerController StartMatch()
    {
        TutorialDone();
        Start();
        Engine.Run(1);
        Play("click Play\nwait 2");
        return Game.Get.MyPlayer;
    }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    protected static string Screen() { return Commands.Show(); }

    public virtual void Dispose()
    {
        Reset();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
