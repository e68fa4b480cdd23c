using System.Collections.Generic;
using System.Linq;

/// <summary>
/// What the player did in the current game: kills by enemy, by weapon and by skin, damage dealt and
/// fallen players revived. Daily objectives and achievements read their progress from it, and
/// ResetValue clears it for the next game. Dailies holds the player's daily objectives.
/// </summary>
public class GameData
{
    private static GameData sInstance;
    public static GameData Get
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new GameData();
            }
            return sInstance;
        }
    }

    public List<DailyObjective> Dailies = new List<DailyObjective>();

    public float DamageCount;
    public int RevivedFallenPlayersCount;

    Dictionary<string, int> mEnemies = new Dictionary<string, int>();
    Dictionary<string, int> mWeapons = new Dictionary<string, int>();
    Dictionary<string, int> mSkins = new Dictionary<string, int>();

    /// <summary>
    /// The daily objective at this index, or null past the end.
    /// </summary>
    public DailyObjective GetDaily(int index)
    {
        return Dailies != null && index < Dailies.Count ? Dailies[index] : null;
    }

    public void ResetValue()
    {
        DamageCount = 0;
        RevivedFallenPlayersCount = 0;
        mEnemies.Clear();
        mWeapons.Clear();
        mSkins.Clear();
    }

    public void AddValueSpecificEnemy(string enemyName)
    {
        Add(mEnemies, enemyName);
    }

    /// <summary>
    /// A kill of an enemy with a weapon, counted by weapon.
    /// </summary>
    public void AddValueSpecificWeapon(string enemyName, string weaponName)
    {
        Add(mWeapons, weaponName);
    }

    /// <summary>
    /// A kill of an enemy while wearing a skin, counted by skin.
    /// </summary>
    public void AddValueSpecificSkin(string enemyName, string skinName)
    {
        Add(mSkins, skinName);
    }

    public int GetEnemiesKilled()
    {
        return mEnemies.Values.Sum();
    }

    public int GetValueSpecificEnemy(string enemyName)
    {
        return Value(mEnemies, enemyName);
    }

    public int GetValueSpecificWeapon(string weaponName)
    {
        return Value(mWeapons, weaponName);
    }

    public int GetValueSpecificSkin(string skinName)
    {
        return Value(mSkins, skinName);
    }

    static void Add(Dictionary<string, int> counts, string key)
    {
        counts[key] = Value(counts, key) + 1;
    }

    static int Value(Dictionary<string, int> counts, string key)
    {
        int value;
        return counts.TryGetValue(key, out value) ? value : 0;
    }
}
