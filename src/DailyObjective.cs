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
        KillEnemy,
        KillWithWeapon,
        KillWithSkin,
        Damage,
    }

    public ObjectiveType Type;
    /// <summary>
    /// The enemy, weapon or skin that the quest names; unused for KillEnemies and Damage.
    /// </summary>
    public string Target;
    public DailyDifficulty Difficulty;
    public int Value;
    public int CurrentValue;
    public int Reward;

    /// <summary>
    /// The current game's gain for this quest.
    /// </summary>
    public int GetGameValue()
    {
        switch (Type)
        {
            case ObjectiveType.KillEnemy:
                return GameData.Get.GetValueSpecificEnemy(Target);
            case ObjectiveType.KillWithWeapon:
                return GameData.Get.GetValueSpecificWeapon(Target);
            case ObjectiveType.KillWithSkin:
                return GameData.Get.GetValueSpecificSkin(Target);
            case ObjectiveType.Damage:
                return (int)GameData.Get.DamageCount;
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
