using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's level and experience bar in the menu. XpNeeded[i] is the XP that level i + 2 asks
/// for beyond level i + 1; past the end of the list the last step repeats.
/// </summary>
public class PlayerSlot : MonoBehaviour
{
    public Text Level;
    public Image ExperienceBar;
    public List<int> XpNeeded = new List<int>();

    private static PlayerSlot sInstance;
    public static PlayerSlot Get
    {
        get { return sInstance; }
    }

    private void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// The XP from the level below to this one. Level 1 needs none.
    /// </summary>
    public float GetExperienceForLevel(int level)
    {
        if (level <= 1 || XpNeeded.Count == 0)
        {
            return 0;
        }
        return XpNeeded[Mathf.Min(level - 2, XpNeeded.Count - 1)];
    }

    /// <summary>
    /// The XP from level 1 to this level.
    /// </summary>
    public float GetTotalExperienceForLevel(int level)
    {
        float total = 0;
        for (int l = 2; l <= level; l++)
        {
            total += GetExperienceForLevel(l);
        }
        return total;
    }

    public void UpdateVisualLevel()
    {
        Level.text = PlayerData.Get.StatsData.Level.ToString();
        UpdateXp();
    }

    /// <summary>
    /// Fills the bar with the share of the current level's step already earned.
    /// </summary>
    public void UpdateXp()
    {
        int level = PlayerData.Get.StatsData.Level;
        float start = GetTotalExperienceForLevel(level);
        ExperienceBar.fillAmount = (PlayerData.Get.StatsData.XP - start) / GetExperienceForLevel(level + 1);
    }
}
