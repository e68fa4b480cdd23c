using UnityEngine;

/// <summary>
/// Moves the menu's 3D camera to the chest being opened, then to its rewards.
/// </summary>
public class CameraChestRewards : MonoBehaviour
{
    public Animator CameraAnimator;

    public void UI3DCameraSwitch()
    {
        CameraAnimator.Play("A_Camera_Chest");
    }

    public void UI3DCameraSwitchToReward()
    {
        CameraAnimator.Play("A_Camera_ChestRewards");
    }
}
