using UnityEngine;

/// <summary>
/// A touch area of the in-game controls.
/// </summary>
public class TouchInput : MonoBehaviour
{
}
