/*
 * Shows the chest badge count on the main menu and pulses the chest button, refreshing on each
 * PlayerData chest change while the menu is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public Text ChestCount;

    public Animator ChestButtonAnimator;

    private void OnEnable()
    {
        PlayerData.Get.ChestsUpdated += PlayerData_ChestsUpdated;
        // Refreshes at once so the badge is correct before the next ChestsUpdated event; OnDisable
        // removes the handler again.
        PlayerData_ChestsUpdated();
    }

    private void OnDisable()
    {
        PlayerData.Get.ChestsUpdated -= PlayerData_ChestsUpdated;
    }

    private void UpdateAnimator()
    {
        //pulse anim en fonction des chests
        if ((PlayerData.Get.Inventory.Chests != null && PlayerData.Get.Inventory.Chests.Count > 0)
            || PlayerData.Get.DailyChestAvailable)
            ChestButtonAnimator.SetBool("ChestAvailable", true);
        else
            ChestButtonAnimator.SetBool("ChestAvailable", false);
    }

    /// <summary>
    /// Counts inventory chests plus one for an available daily chest, so two chests and a daily
    /// chest show 3. At 0 the badge's parent object is hidden.
    /// </summary>
    private void UpdateChestCount()
    {
        int lCount = 0;

        if (PlayerData.Get.Inventory.Chests != null)
            lCount = PlayerData.Get.Inventory.Chests.Count;

        if (PlayerData.Get.DailyChestAvailable)
            lCount++;

        ChestCount.text = lCount.ToString();
        ChestCount.transform.parent.gameObject.SetActive(lCount > 0);
    }

    private void PlayerData_ChestsUpdated()
    {
        UpdateChestCount();
        UpdateAnimator();
    }
}
