/*
 * Draws one achievement: title, description, tier icons, progress bar, reward and claim button.
 * Init runs SetProgress before SetText because the description is formatted with
 * mCurrentValueGoal, which SetProgress sets. The claim button forwards to AchievementManager,
 * which then calls Init on this slot again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementSlot : MonoBehaviour
{
    public Text Name;
    public Text Desc;
    public GameObject ClaimButton;
    public List<UILevelIcon> LevelIcons;
    public UIAchievementBar ProgressBar;
    public UIAchievementReward Reward;
    public GameObject RewardTitle;
    public GameObject RewardCompleted;

    public int AcvId { get; set; }

    private int mCurrentGoal;
    private int mCurrentValueGoal;

    public void Init(AchievementManager.AchievementData acv)
    {
        AcvId = acv.AcvId;
        SetProgress(acv.Rewards, acv.Count, acv.Claimed);

        SetText(acv.TitleId, acv.Type);
    }

    public void ClaimReward()
    {
        AchievementManager.Get.ClaimReward(this);
    }

    private void SetText(string titleId, AchievementManager.AcvType type)
    {
        Name.text = TextManager.Get.RequestText(titleId);
        if (type == AchievementManager.AcvType.ACV_NOT_IMPLEMENTED)
        {
            Name.text = Name.text + "(NOT_IMPLEMENTED)";
        }

        Desc.text = string.Format(TextManager.Get.RequestText(titleId + "_DESC"), mCurrentValueGoal);
    }

    /// <summary>
    /// Counts tiers up to the first Goal of -1, then shows either the completed state or the next
    /// tier. Goals 10,50 with Claimed 1 and Count 12 light icon 0, leave the rest plain and show
    /// 12/50.
    /// </summary>
    private void SetProgress(AchievementManager.AchievementReward[] rewards, int count, int claimed)
    {
        int last = 0;
        foreach (AchievementManager.AchievementReward r in rewards)
        {
            if (r.Goal == -1)
            {
                break;
            }
            last++;
        }

        if (claimed >= last)
        {
            SetCompleted(rewards[last - 1]);
            return;
        }

        // Runs over all LevelIcons, whatever the number of tiers.
        for (int i = 0; i < LevelIcons.Count; ++i)
        {
            if (claimed > i)
            {
                LevelIcons[i].SetIcon(true);
            }
            else
            {
                LevelIcons[i].SetIcon(false);
            }
        }
        mCurrentGoal = claimed;

        SetInProgress(rewards[mCurrentGoal], count);
    }

    /// <summary>
    /// Shows the last tier as full, with every icon lit and no claim button.
    /// </summary>
    private void SetCompleted(AchievementManager.AchievementReward reward)
    {
        foreach (UILevelIcon icon in LevelIcons)
        {
            icon.SetIcon(true);
        }

        RewardTitle.SetActive(false);
        RewardCompleted.SetActive(true);

        ClaimButton.SetActive(false);

        ProgressBar.Init(reward.Goal, reward.Goal);
        mCurrentValueGoal = reward.Goal;
    }

    private void SetInProgress(AchievementManager.AchievementReward reward, int count)
    {
        Reward.Clear();
        Reward.Init(UIAchievementReward.AcvRewardType.Gems, reward.Reward);
        Reward.Init(UIAchievementReward.AcvRewardType.Xp, reward.Xp);

        RewardTitle.SetActive(true);
        RewardCompleted.SetActive(false);

        ProgressBar.Init(count, reward.Goal);

        // Same test as CanClaim for a tier not yet taken.
        if (count >= reward.Goal)
        {
            ClaimButton.SetActive(true);
        }
        else
        {
            ClaimButton.SetActive(false);
        }

        mCurrentValueGoal = reward.Goal;
    }
}
