using System;
using System.IO;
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
        Engine.Reset();
        Application.persistentDataPath = DataPath;
        Scenes.Register();
    }

    /// <summary>Loads a scene as the host loads Main, and runs its first frame.</summary>
    protected void Start(string scene = "Main")
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
