using System;
using UnityEngine;

/// <summary>
/// Persistent singleton that turns the gamepad's four face buttons into events: bottom (button 0),
/// right (1), left (2) and top (3). HaveThePriority tells whether the screen underneath may handle
/// the pad; a popup takes it while it is open.
/// </summary>
public class PadInputUnity : MonoBehaviour
{
    private static PadInputUnity sInstance;
    public static PadInputUnity Get
    {
        get { return sInstance; }
    }

    public event Action ButtonBotPressed;
    public event Action ButtonRightPressed;
    public event Action ButtonLeftPressed;
    public event Action ButtonTopPressed;

    public bool HaveThePriority { get; set; }

    /// <summary>
    /// True while a gamepad with a name is plugged in.
    /// </summary>
    public bool ValidPadIsConnected
    {
        get { return Array.Exists(Input.GetJoystickNames(), name => !string.IsNullOrEmpty(name)); }
    }

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        HaveThePriority = true;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        Raise(KeyCode.JoystickButton0, ButtonBotPressed);
        Raise(KeyCode.JoystickButton1, ButtonRightPressed);
        Raise(KeyCode.JoystickButton2, ButtonLeftPressed);
        Raise(KeyCode.JoystickButton3, ButtonTopPressed);
    }

    /// <summary>
    /// With a pad, the game is played without the mouse cursor.
    /// </summary>
    public void SetStateCursorInvisible()
    {
        Cursor.visible = false;
    }

    static void Raise(KeyCode button, Action pressed)
    {
        if (Input.GetKeyDown(button) && pressed != null)
        {
            pressed();
        }
    }
}
