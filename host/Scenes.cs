// The scenes and prefabs that the editor would hold, built in code with the real components of src/
// and the values a designer would set, in their plainest working form.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("Main", BuildMain);
    }

    /// <summary>Makes a UI object under a parent, with the given component.</summary>
    public static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static void BuildMain()
    {
        new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)) { tag = "MainCamera" };
        new GameObject("EventSystem", typeof(EventSystem));
        Sound sound = new GameObject("Sound").AddComponent<Sound>();
        sound.Music = UI<AudioSource>("Music", sound.transform);
        new GameObject("PadInput", typeof(PadInputUnity));

        Canvas debug = new GameObject("DebugCanvas").AddComponent<Canvas>();
        UIConsole console = UI<UIConsole>("Console", debug.transform);
        console.ClearedConsole = UI<Text>("ClearedConsole", console.transform);
        console.PermanentConsole = UI<Text>("PermanentConsole", console.transform);
        console.LogLevel = LogType.Log;
    }
}
