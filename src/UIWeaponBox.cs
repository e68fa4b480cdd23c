using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The weapons screen's box: the primary weapon, chosen among the weapons the player holds, and
/// the upgrades of those weapons with the progress bars of their cards, which use its colours.
/// </summary>
public class UIWeaponBox : MonoBehaviour
{
    public Color DefaultProgressBarColor = Color.white;
    public Color FullProgressBarColor = Color.green;
    public Text WeaponName;
    /// <summary>
    /// One a weapon, in the order of WeaponsManager.Weapons.
    /// </summary>
    public List<UIProgressBar> ProgressBars;

    private void OnEnable()
    {
        Refresh();
    }

    private void Start()
    {
        PlayerData.Get.PlayerLogged += Refresh;
        PlayerData.Get.WeaponsUpdated += OnWeaponsUpdated;
    }

    private void OnDestroy()
    {
        PlayerData.Get.PlayerLogged -= Refresh;
        PlayerData.Get.WeaponsUpdated -= OnWeaponsUpdated;
    }

    void OnWeaponsUpdated(bool refresh)
    {
        Refresh();
    }

    public void SelectWeapon(int index)
    {
        GameObject weapon = WeaponsManager.Get.Weapons[index];
        if (!PlayerData.Get.HasWeapon(weapon.name))
        {
            Sound.Get.Play(SoundNames.UI_ERROR);
            return;
        }

        Sound.Get.Play(SoundNames.UI_CONFIRM);
        PlayerData.Get.MyUserData.PrimaryWeapon = index;
        PlayFabServer.Get.UpdateUserData(new Dictionary<string, string> { { "PrimaryWeapon", index.ToString() } });
        Refresh();
    }

    /// <summary>
    /// With the cards and medals of the weapon's next level, spends them for that level; without,
    /// it is refused with the error sound.
    /// </summary>
    public void UpgradeWeapon(int index)
    {
        Weapon weapon = WeaponsManager.Get.Weapons[index].GetComponent<Weapon>();
        WeaponInfo info = PlayerData.Get.GetWeaponInfo(weapon.name);
        WeaponUpgrade upgrade = WeaponsManager.Get.GetWeaponUpgrade(weapon);
        if (info == null || upgrade.CardsRequired == 0 || info.Count < upgrade.CardsRequired || PlayerData.Get.Currencies.Medals < upgrade.MedalsRequired)
        {
            Sound.Get.Play(SoundNames.UI_ERROR);
            return;
        }

        Sound.Get.Play(SoundNames.UI_CONFIRM);
        PlayerData.Get.UpgradeWeapon(info, upgrade);
        AnalyticsEvents.Get.LogWeaponUpgradeEvent("WeaponUpgrade", weapon.name, weapon.name, info.Level, upgrade.MedalsRequired, 0, 0f, 0, 0);
    }

    void Refresh()
    {
        if (WeaponsManager.Get != null && PlayerData.Get != null)
        {
            WeaponName.text = TextManager.Get.RequestText(WeaponsManager.Get.Weapons[PlayerData.Get.MyUserData.PrimaryWeapon].name.ToUpper());
            for (int i = 0; i < ProgressBars.Count; i++)
            {
                Weapon weapon = WeaponsManager.Get.Weapons[i].GetComponent<Weapon>();
                ProgressBars[i].gameObject.SetActive(PlayerData.Get.HasWeapon(weapon.name));
                if (PlayerData.Get.HasWeapon(weapon.name))
                {
                    ProgressBars[i].UpdateValue(weapon);
                }
            }
        }
    }
}
