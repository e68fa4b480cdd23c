using System;
using UnityEngine;

/// <summary>
/// One daily quest: reach Value of a kind of deed over the day's games, for Reward gems. CurrentValue
/// is the progress stored so far; GetGameValue is what the current game adds.
/// </summary>
[Serializable]
public class DailyObjective
{
    public enum ObjectiveType
    {
        KillEnemies,
        KillWithWeapon,
        KillWithSkin,
    }

    public ObjectiveType Type;
    /// <summary>
    /// The weapon or skin that the quest names; unused for KillEnemies.
    /// </summary>
    public string Target;
    public DailyDifficulty Difficulty;
    public int Value;
    public int CurrentValue;
    public int Reward;

    /// <summary>
    /// A new quest: easy ones ask for kills, medium ones kills with a weapon the player holds, hard
    /// ones kills in a skin the player holds.
    /// </summary>
    public static DailyObjective Create(DailyDifficulty difficulty)
    {
        DailyObjective daily = new DailyObjective { Difficulty = difficulty };
        PlayerData.InventoryData inventory = PlayerData.Get.Inventory;
        if (difficulty == DailyDifficulty.Medium && inventory.Weapons.Count > 0)
        {
            daily.Type = ObjectiveType.KillWithWeapon;
            daily.Target = inventory.Weapons[UnityEngine.Random.Range(0, inventory.Weapons.Count)].Name;
            daily.Value = 15;
            daily.Reward = 10;
        }
        else if (difficulty == DailyDifficulty.Hard && inventory.Skins.Count > 0)
        {
            daily.Type = ObjectiveType.KillWithSkin;
            daily.Target = inventory.Skins[UnityEngine.Random.Range(0, inventory.Skins.Count)].Name;
            daily.Value = 40;
            daily.Reward = 20;
        }
        else
        {
            daily.Type = ObjectiveType.KillEnemies;
            daily.Value = 10;
            daily.Reward = 5;
        }
        return daily;
    }

    /// <summary>
    /// The current game's gain for this quest.
    /// </summary>
    public int GetGameValue()
    {
        switch (Type)
        {
            case ObjectiveType.KillWithWeapon:
                return GameData.Get.GetValueSpecificWeapon(Target);
            case ObjectiveType.KillWithSkin:
                return GameData.Get.GetValueSpecificSkin(Target);
            default:
                return GameData.Get.GetEnemiesKilled();
        }
    }

    /// <summary>
    /// Adds the current game's gain to the stored progress, up to the goal.
    /// </summary>
    public void AddCurrentValue()
    {
        CurrentValue = Mathf.Min(CurrentValue + GetGameValue(), Value);
    }

    public bool IsCompleted()
    {
        return CurrentValue >= Value;
    }

    public float GetFillProgression()
    {
        return Value <= 0 ? 1f : Mathf.Clamp01((float)CurrentValue / Value);
    }

    /// <summary>
    /// The quest's text, with the progress "(3/10)" after it when asked.
    /// </summary>
    public string GetCaption(bool withProgress)
    {
        string caption = string.Format(TextManager.Get.RequestText("DAILY_" + Type.ToString().ToUpperInvariant()), Value, Target);
        return withProgress ? caption + " (" + CurrentValue + "/" + Value + ")" : caption;
    }
}
