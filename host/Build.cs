// Small helpers for the scene and prefab builders: what the editor would do by hand.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Helpers that the scene builders import with "using static Build". Each helper makes one named
/// GameObject, can parent it, and returns the component the caller goes on to wire up.
/// </summary>
public static class Build
{
    public static GameObject Go(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        // SetParent with worldPositionStays false keeps the new object's local position, rotation
        // and scale at their defaults under the parent. A null parent leaves the object at the
        // scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        // An empty text leaves the label out of Commands.Show, which lists only texts with at
        // least one character.
        t.text = text;
        return t;
    }

    public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
    {
        var t = Add<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick)
    {
        Button b = Add<Button>(name, parent);
        b.onClick.AddListener(onClick);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, ToggleGroup group, UnityAction<bool> onChange, bool isOn = false)
    {
        Toggle t = Add<Toggle>(name, parent);
        // isOn is set before onChange is added as a listener, so the starting state does not call
        // onChange while the toggle is built.
        t.isOn = isOn;
        t.group = group;
        t.onValueChanged.AddListener(onChange);
        return t;
    }

    /// <summary>A screen or popup: a canvas that shows or hides it.</summary>
    public static GameObject Screen(string name, Transform parent, bool shown = true)
    {
        GameObject go = Go(name, parent);
        // The Canvas's enabled flag is the show switch. With shown false the screen starts hidden,
        // and Commands.OnScreen skips everything under a disabled canvas.
        go.AddComponent<Canvas>().enabled = shown;
        return go;
    }

    /// <summary>A prefab asset: it never wakes, and Instantiate clones it.</summary>
    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        // The object is created by name and passed to build only when Engine.BuildPrefab calls
        // this delegate. Whatever BuildPrefab returns is handed back to the caller.
        return Engine.BuildPrefab(() =>
        {
            var go = new GameObject(name);
            build(go);
            return go;
        });
    }
}
