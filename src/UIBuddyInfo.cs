/*
 * Buddy XP bar for a player. Register subscribes to the player's OnBuddyXp event, each event sets
 * the fill to the level's progress and the label to a rank text, and Unregister detaches. Init
 * shows or hides the background through its alpha and resets the bar to rank 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBuddyInfo : MonoBehaviour
{
    public Image BackgroundImage;
    public Image FillImage;
    public TextMeshProUGUI ProgressText;

    private Color mBarColor;

    void Awake()
    {
        // The Inspector colour is kept so that Init changes only its alpha.
        mBarColor = BackgroundImage.color;
    }

    public void Register(PlayerController player)
    {
        player.OnBuddyXp += Player_OnBuddyXp;
    }

    public void Unregister(PlayerController player)
    {
        player.OnBuddyXp -= Player_OnBuddyXp;
    }

    void Player_OnBuddyXp(float currentXp, float nextLevelXp, int level)
    {
        UpdateInfo(currentXp, nextLevelXp, level);
    }

    public void Init(bool enable)
    {
        if (enable)
        {
            mBarColor.a = 1;
        }
        else
        {
            mBarColor.a = 0;
        }

        BackgroundImage.color = mBarColor;

        ProgressText.text = TextManager.Get.RequestText("TEXT_RANK" + 1);
        FillImage.fillAmount = 0;
    }

    public void UpdateInfo(float currentXp, float xpToNextLevel, int level)
    {
        // Level 14 and above counts as the last rank, so the bar stays full and shows rank 15's
        // text.
        if (level >= 14) // Last level
        {
            FillImage.fillAmount = 1;
            ProgressText.text = TextManager.Get.RequestText("TEXT_RANK" + 15);
        }
        else
        {
            FillImage.fillAmount = currentXp / xpToNextLevel;
            // The rank text is one above the level: level 3 at 50 of 200 XP shows TEXT_RANK4 with
            // a quarter fill.
            ProgressText.text = TextManager.Get.RequestText("TEXT_RANK" + (level + 1));
        }
    }
}
