/*
 * Singleton component holding buddy XP rewards and the level curve. The total XP needed to reach a
 * level is Multiplier times level raised to Power, and the cost of a single level is the
 * difference between two consecutive totals.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuddyXp : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it stays null until an instance wakes.
    /// </summary>
    private static BuddyXp sInstance;
    public static BuddyXp Get
    {
        get { return sInstance; }
    }

    public bool Enabled { get; set; }

    public float XpByMedal;
    public float XpByPowerUp;
    public float XpByKill;

    public float Power = 1.5f;
    public float Multiplier = 100f;

    private void Awake()
    {
        sInstance = this;
    }

    public float GetTotalXpForLevel(int level)
    {
        return Multiplier * Mathf.Pow(level, Power);
    }

    public float GetXpForLevel(int level)
    {
        // With the defaults, level 2 costs 100·2^1.5 − 100·1^1.5 ≈ 282.8 − 100 = 182.8, and level
        // 1 costs the full 100 because level 0 totals 0.
        return GetTotalXpForLevel(level) - GetTotalXpForLevel(level - 1);
    }

    public List<int> GetBuddies(int level)
    {
        List<int> buddies = new List<int>();

        // Each of the four low bits of level selects one buddy index, so 5 (binary 0101) yields 0
        // and 2; higher bits are ignored.
        if ((level & 0x1) != 0)
            buddies.Add(0);

        if ((level & 0x2) != 0)
            buddies.Add(1);

        if ((level & 0x4) != 0)
            buddies.Add(2);

        if ((level & 0x8) != 0)
            buddies.Add(3);

        return buddies;
    }
}
