/*
 * Keeps a text label showing the player's medal count, subscribing to PlayerData's update event in
 * Awake and unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MedalsCount : MonoBehaviour
{
    public Text Medals;

    private void Awake()
    {
        PlayerData.Get.MedalsUpdated += Player_MedalsUpdated;
        Player_MedalsUpdated(PlayerData.Get.Currencies.Medals, true);
    }

    private void OnDestroy()
    {
        PlayerData.Get.MedalsUpdated -= Player_MedalsUpdated;
    }

    private void Player_MedalsUpdated(int count, bool directSet)
    {
        if (Medals == null)
        {
            // Falls back to the first child's Text; the event's count argument is ignored in
            // favour of the stored value.
            Medals = transform.GetChild(0).GetComponent<Text>();
        }
        Medals.text = PlayerData.Get.Currencies.Medals.ToString();
    }
}
