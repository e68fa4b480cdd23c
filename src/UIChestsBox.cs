/*
 * Shows how many chests the player holds in each slot of the menu chest box and a countdown to the
 * next free daily chest, all read from PlayerData. Slot 0 takes the daily chest when one is
 * available, and every inventory chest adds its count to the slot matching its rarity value. The
 * box rebuilds on Start, on every enable, on each ChestsUpdated event while enabled, and from
 * Update once the daily chest becomes available after chest data has arrived.
 */
using System;
using UnityEngine;
using TMPro;

public class UIChestsBox : MonoBehaviour
{
	public ChestOnClick[] Chests;

	public TextMeshProUGUI FreeChestTimerTxt;

	public GameObject FreeChestTimerObject;

    bool mChestsReceived;
    bool mDailyChestReceived;

    // Use this for initialization
    void Start()
    {
        UpdateChests();
    }

    private void OnEnable()
    {
        PlayerData.Get.ChestsUpdated += PlayerData_ChestsUpdated;

        PlayerData_ChestsUpdated();
    }

    private void OnDisable()
    {
        PlayerData.Get.ChestsUpdated -= PlayerData_ChestsUpdated;
    }

    private void Update()
    {
        if (PlayerData.Get.IsGuest)
            return;

        if (!PlayerData.Get.DailyChestAvailable)
        {
            if (PlayerData.Get.DailyChestTimeLeft > 0)
            {
                // Adding the remaining seconds to a zero DateTime lets it format as a clock; 3725
                // seconds becomes "01:02:05". A day or more shows only the leftover hours.
                string timerText = new DateTime().AddSeconds(PlayerData.Get.DailyChestTimeLeft).ToString("HH\\:mm\\:ss");
                FreeChestTimerTxt.text = string.Format(TextManager.Get.RequestText("TEXT_CHEST_NEXTFREECHEST"), timerText);
            }
        }
        else if (mChestsReceived && !mDailyChestReceived && PlayerData.Get.DailyChestTimeLeft <= 0)
        {
            UpdateChests();
        }
    }

    private void PlayerData_ChestsUpdated()
    {
        mChestsReceived = true;

        UpdateChests();
    }

    void UpdateChests()
    {
        for (int i = 0; i < Chests.Length; i++)
        {
            // Counts are cleared first because the loop below adds to them.
            Chests[i].Count = 0;
        }

        if (PlayerData.Get.DailyChestAvailable && PlayerData.Get.Inventory.DailyChests.Count > 0)
        {
            Chests[0].Count = 1;
            Chests[0].CurrentChest = PlayerData.Get.Inventory.DailyChests[0];
            FreeChestTimerObject.SetActive(false);
            mDailyChestReceived = true;
        }
        else
        {
            FreeChestTimerObject.SetActive(!PlayerData.Get.IsGuest);
            mDailyChestReceived = false;
        }

        for (int i = 0; i < PlayerData.Get.Inventory.Chests.Count; i++)
        {
            Chest chest = PlayerData.Get.Inventory.Chests[i];

            // Only rarity values 0 to 3 map to slots, so Chests needs at least four entries.
            // CurrentChest ends up as the last matching chest.
            if ((int)chest.Rarity < 4)
            {
                Chests[(int)chest.Rarity].Count += chest.Count;
                Chests[(int)chest.Rarity].CurrentChest = chest;
            }
        }
        for (int i = 0; i < Chests.Length; i++)
        {
            Chests[i].Refresh();
        }
    }
}
