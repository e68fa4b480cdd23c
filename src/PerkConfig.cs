/*
 * Describes a perk's name, icon, prefab and cooldown, plus an optional passive bonus kind with its
 * numeric value.
 */
using UnityEngine;

[System.Serializable]
public enum PassivePerks{ None, DamageUp, BonusLife, SpeedUp }

[System.Serializable]
public struct PerkConfig 
{    
    public string Name;
    public Sprite Icon;    
    public GameObject Prefab;
    public float Cooldown;

    public PassivePerks Passive;
    public float Value;
}
