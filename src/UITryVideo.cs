using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results screen's offer: watch a video to play the next match with a weapon the player
/// does not hold.
/// </summary>
public class UITryVideo : MonoBehaviour
{
    public Text WeaponName;
    public Image WeaponImage;

    int mWeapon = -1;

    /// <summary>
    /// Picks an unlocked primary weapon the player lacks; the first weapon is never offered.
    /// </summary>
    public void Init()
    {
        List<int> weapons = new List<int>();
        for (int i = 1; i < WeaponsManager.Get.Weapons.Count; i++)
        {
            Weapon weapon = WeaponsManager.Get.Weapons[i].GetComponent<Weapon>();
            if (!weapon.Config.Locked && weapon.Type == Weapon.WeaponType.Primary && !PlayerData.Get.HasWeapon(weapon.name))
            {
                weapons.Add(i);
            }
        }

        if (weapons.Count == 0)
        {
            mWeapon = -1;
            gameObject.SetActive(false);
            return;
        }

        mWeapon = weapons[UnityEngine.Random.Range(0, weapons.Count)];
        Weapon offer = WeaponsManager.Get.Weapons[mWeapon].GetComponent<Weapon>();
        WeaponName.text = TextManager.Get.RequestText(offer.name.ToUpper());
        WeaponImage.sprite = offer.WeaponISOSprite;
    }

    public void ShowVideo()
    {
        if (mWeapon < 0)
        {
            return;
        }

        AdsManager.Get.RewardedVideoCompleted += OnComplete;
        MenuManager.Get.ShowVideoAd("TryWeapon");
    }

    void OnComplete()
    {
        AdsManager.Get.RewardedVideoCompleted -= OnComplete;
        PlayerData.Get.MyUserData.TryWeapon = mWeapon;
        PlayerData.Get.MyUserData.LastTryWeapon = DateTime.UtcNow;
        PlayFabServer.Get.UpdateUserData(new Dictionary<string, string>
        {
            { "LastTryWeapon", PlayerData.Get.MyUserData.LastTryWeapon.ToString() },
        });
        gameObject.SetActive(false);
    }
}
