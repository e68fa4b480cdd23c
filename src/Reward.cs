/*
 * Holds one chest reward's kind, count, name, identifier and rarity; chest code fills fields
 * directly.
 */
using UnityEngine;

public class Reward
{
    public string Id;
    public RewardType Type;
    public int Count;

    public string Name;
    public RewardRarity Rarity;

    public Reward()
    {

    }

    public Reward(RewardType type)
    {
        this.Type = type;
    }
}
