/*
 * Shows reward icons with their amounts: Clear hides them all, then each Init call reveals the
 * entry of one type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementReward : MonoBehaviour
{
    public enum AcvRewardType
    {
        Medals,
        Gems,
        Xp
    }
    [Serializable]
    public class AchievementReward
    {
        public AcvRewardType Type;
        public Image Icon;
        public Text Value;
    }

    public List<AchievementReward> Rewards;

    public void Init(AcvRewardType type, int value)
    {
        // A type with no configured entry is ignored.
        AchievementReward ar = Rewards.Find(x => x.Type == type);
        if (ar != null)
        {
            ar.Icon.gameObject.SetActive(true);
            ar.Value.text = value.ToString();
        }
    }

    public void Clear()
    {
        foreach (AchievementReward ar in Rewards)
        {
            ar.Icon.gameObject.SetActive(false);
        }
    }
}
