/*
 * Defines reward kinds and rarity tiers, and the card and medal costs of one weapon upgrade.
 */
using UnityEngine;

public enum RewardType { Medals, Gems, Weapon, Skin }
public enum RewardRarity { Common, Rare, Epic, Legendary }

[System.Serializable]
public struct WeaponUpgrade
{
    public int CardsRequired;
    public int MedalsRequired;
}
