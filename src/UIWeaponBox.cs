using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The weapons screen's box: the primary weapon, chosen among the weapons the player holds. The
/// progress bars of weapon cards use its colours.
/// </summary>
public class UIWeaponBox : MonoBehaviour
{
    public Color DefaultProgressBarColor = Color.white;
    public Color FullProgressBarColor = Color.green;
    public Text WeaponName;

    private void OnEnable()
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

    void Refresh()
    {
        if (WeaponsManager.Get != null && PlayerData.Get != null)
        {
            WeaponName.text = TextManager.Get.RequestText(WeaponsManager.Get.Weapons[PlayerData.Get.MyUserData.PrimaryWeapon].name.ToUpper());
        }
    }
}
