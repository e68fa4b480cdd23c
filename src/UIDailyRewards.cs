using UnityEngine;

/// <summary>
/// Script attached in the DailyRewards Popup
/// </summary>
public class UIDailyRewards : MonoBehaviour
{
    public UIDailyRewards() { }

    private void OnEnable()
    {

    }

    /// <summary>
    /// Hide the Popup
    /// </summary>
    public void ClosePopup()
    {
        // Only deactivates the popup; OnEnable runs again the next time it is shown.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hide the Popup and go to the Chest Menu
    /// </summary>
    public void GoToChest()
    {
        ClosePopup();

        MenuManager.Get.GoToChest();
    }

}
