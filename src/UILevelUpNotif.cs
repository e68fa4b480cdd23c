/*
 * Level-up popup: when it is enabled, it shows the new level, picks a chest sprite by level
 * milestones and takes gamepad input. Any pad face button closes it, but only after AnimTime
 * seconds have passed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Script attached on the GameObject LevelUpNotification
/// </summary>
public class UILevelUpNotif : MonoBehaviour
{
    public Image Chest;

    public TextMeshProUGUI LevelText;

    float mOpenTime;

    public float AnimTime = 2.0f;

    public UILevelUpNotif(){}

    private void OnEnable()
    {
		// Input priority is released while the popup is open and restored in OnDisable.
		PadInputUnity.Get.HaveThePriority = false;
        LevelText.text = PlayerData.Get.StatsData.Level.ToString();
        PlayerSlot.Get.UpdateVisualLevel();
        mOpenTime = Time.timeSinceLevelLoad;

        ChestRarity chestRarity = ChestRarity.Bronze;
        if (PlayerData.Get.StatsData.Level % TitleData.Get.Economy.SilverChestLevel == 0)
            chestRarity = ChestRarity.Silver;

        // Gold is checked after Silver, so it wins when both divide the level. With Silver 5 and
        // Gold 10, level 10 gives Gold, 15 gives Silver and 7 gives Bronze.
        if (PlayerData.Get.StatsData.Level % TitleData.Get.Economy.GoldChestLevel == 0)
            chestRarity = ChestRarity.Gold;

        Chest.sprite = RewardsManager.Get.ChestsSprites[(int)chestRarity];

        // Handlers are added on every enable and removed in OnDisable, so they never stack.
        PadInputUnity.Get.ButtonBotPressed += ClosePopup;
        PadInputUnity.Get.ButtonRightPressed += ClosePopup;
        PadInputUnity.Get.ButtonLeftPressed += ClosePopup;
        PadInputUnity.Get.ButtonTopPressed += ClosePopup;
    }

    private void OnDisable()
    {
        PadInputUnity.Get.ButtonBotPressed -= ClosePopup;
        PadInputUnity.Get.ButtonRightPressed -= ClosePopup;
        PadInputUnity.Get.ButtonLeftPressed -= ClosePopup;
        PadInputUnity.Get.ButtonTopPressed -= ClosePopup;
        PadInputUnity.Get.HaveThePriority = true;
    }

    public void ClosePopup()
    {
        // Presses during the opening animation are ignored; with AnimTime 2, a press at 1.5
        // seconds does nothing.
        if(Time.timeSinceLevelLoad - mOpenTime > AnimTime)
            gameObject.SetActive(false);
    }

	public void GoToChest()
	{
		// Unlike ClosePopup, this closes immediately without waiting for AnimTime.
		MenuManager.Get.GoToChest();
		gameObject.SetActive(false);
	}

	private void SetPriorityTrue()
	{
		PadInputUnity.Get.HaveThePriority = true;
	}

}
