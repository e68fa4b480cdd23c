using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton holding the weapon prefabs, by place and by name, and the upgrade steps of
/// each rarity: step L - 1 gives the cards and medals that level L asks to reach level L + 1, and
/// a step asking for no cards is the top level.
/// </summary>
public class WeaponsManager : MonoBehaviour
{
    public List<GameObject> Weapons = new List<GameObject>();
    public List<WeaponUpgrade> CommonUpgrades = new List<WeaponUpgrade>();
    public List<WeaponUpgrade> RareUpgrades = new List<WeaponUpgrade>();
    public List<WeaponUpgrade> EpicUpgrades = new List<WeaponUpgrade>();
    public List<WeaponUpgrade> LegendaryUpgrades = new List<WeaponUpgrade>();

    public Dictionary<string, GameObject> WeaponsDict { get; private set; }

    private static WeaponsManager sInstance;
    public static WeaponsManager Get
    {
        get { return sInstance; }
    }

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);

        WeaponsDict = new Dictionary<string, GameObject>();
        for (int i = 0; i < Weapons.Count; i++)
        {
            Weapons[i].GetComponent<Weapon>().Index = i;
            WeaponsDict.Add(Weapons[i].name, Weapons[i]);
        }
    }

    /// <summary>
    /// The player's level of the weapon at this place.
    /// </summary>
    public int GetWeaponLevel(int index)
    {
        return PlayerData.Get.GetWeaponLevel(Weapons[index].name);
    }

    public List<WeaponUpgrade> GetWeaponsUpgrade(RewardRarity rarity)
    {
        switch (rarity)
        {
            case RewardRarity.Rare:
                return RareUpgrades;
            case RewardRarity.Epic:
                return EpicUpgrades;
            case RewardRarity.Legendary:
                return LegendaryUpgrades;
            default:
                return CommonUpgrades;
        }
    }

    /// <summary>
    /// The next upgrade of the weapon at the player's level.
    /// </summary>
    public WeaponUpgrade GetWeaponUpgrade(Weapon weapon)
    {
        List<WeaponUpgrade> upgrades = GetWeaponsUpgrade(weapon.Rarity);
        int level = PlayerData.Get.GetWeaponLevel(weapon.name);
        return upgrades[Mathf.Clamp(level - 1, 0, upgrades.Count - 1)];
    }

    /// <summary>
    /// The cards that the upgrades up to this level took: 0 for level 0.
    /// </summary>
    public int GetFragmentsToLevel(RewardRarity rarity, int level)
    {
        List<WeaponUpgrade> upgrades = GetWeaponsUpgrade(rarity);
        int cards = 0;
        for (int i = 0; i < level && i < upgrades.Count; i++)
        {
            cards += upgrades[i].CardsRequired;
        }
        return cards;
    }
}
