/*
 * On-screen log console. Awake subscribes to Unity log messages, and each accepted message is
 * coloured and queued, keeping the latest 32 lines. Update rebuilds the permanent text only after
 * the queue changes, toggles visibility with Tab and clears with Backspace. A second text is
 * emptied every frame, so lines from LogEachFrame must be written again each frame to stay
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIConsole : MonoBehaviour
{
    public Text ClearedConsole;
    public Text PermanentConsole;

    public LogType LogLevel;
    public bool ShowCallStack;

    /// <summary>
    /// The first instance to wake; later instances remove their component and leave this one in
    /// place.
    /// </summary>
    private static UIConsole sInstance;

    Queue<string> mLines = new Queue<string>();
    bool mDirty;
    bool mShown;

    void Awake()
    {
        // Destroy(this) removes only this component, not its GameObject.
        if (sInstance != null)
        {
            Destroy(this);
            return;
        }

        sInstance = this;

        Application.logMessageReceived += HandlelogMessageReceived;
        Show(false);
    }

    

    private void HandlelogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // LogType order is Error, Assert, Warning, Log, Exception. With LogLevel Warning, Log
        // messages are dropped; exceptions are always shown.
        if (type > LogLevel && type != LogType.Exception)
            return;

        // Log, Assert and Exception messages stay black.
        string color = "black";
        switch (type)
        {
            case LogType.Error:
                color = "red";
                break;

            case LogType.Warning:
                color = "yellow";
                break;

            default:
                break;
        }

        LogPermanent("<color=" + color + ">" + condition + "</color>");

        if (ShowCallStack)
            LogPermanent("<color=" + color + ">" + stackTrace + "</color>");
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= HandlelogMessageReceived;
    }

    void Update()
    {
        // Cleared every frame, so LogEachFrame text lasts only until this Update next runs.
        ClearedConsole.text = string.Empty;

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // mShown starts false, matching Show(false) in Awake, so the first Tab press shows the
            // console.
            mShown = !mShown;
            Show(mShown);
        }

        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            mLines.Clear();
            mDirty = true;
        }
        

        if (mDirty)
        {
            PermanentConsole.text = string.Empty;
            // Rebuilt from a snapshot of the queue, oldest line first, one line each.
            string[] all = mLines.ToArray();
            for (int i = 0; i < all.Length; ++i)
            {
                PermanentConsole.text += all[i] + "\n";
            }
            mDirty = false;
        }
    }

    /// <summary>
    /// This needs an instance that has already woken, or sInstance is null.
    /// </summary>
    public static void LogEachFrame(string text)
    {
        sInstance.ClearedConsole.text += text + "\n";
    }

    public static void Log(string text)
    {
        // Static entry point; like LogEachFrame, it needs a woken instance.
        sInstance.LogPermanent(text);
    }

    public void LogPermanent(string text)
    {
        mDirty = true;
        mLines.Enqueue(text);

        // Caps the queue at 32 lines: the 33rd line drops the oldest.
        if (mLines.Count > 32)
        {
            mLines.Dequeue();
        }
    }

    public void Show(bool show)
    {
        // Toggles the children rather than this object, so Update keeps running and Tab still
        // works while hidden.
        foreach (Transform t in transform)
        {
            t.gameObject.SetActive(show);
        }
    }
}
