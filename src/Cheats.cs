using UnityEngine;

/// <summary>
/// Debug options. It exists only when a debug object holding it is in the scene; Get is null
/// otherwise.
/// </summary>
public class Cheats : MonoBehaviour
{
    private static Cheats sInstance;
    public static Cheats Get
    {
        get { return sInstance; }
    }

    /// <summary>
    /// Keeps the master client from being switched to the player with the best ping.
    /// </summary>
    public bool blockNormalSwitchMC;

    private void Awake()
    {
        sInstance = this;
    }

    private void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }
}
