using UnityEngine;

/// <summary>
/// The options screen. Controls are the in-game control schemes that the player can choose.
/// </summary>
public class OptionMenu : MonoBehaviour
{
    public enum Controls
    {
        TwinSticks,
        AimPad,
    }
}
