/*
 * Keeps the top bar's badge counters for new skins, new weapons and upgradable weapons in step
 * with the player inventory. It recounts at Awake and on PlayerData's SkinsUpdated and
 * WeaponsUpdated events while the bar is enabled.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
	private void Awake()
	{
		this.UpdateSkins(true);
		this.UpdateWeapons(true);
	}

	private void OnEnable()
	{
		// Subscriptions are paired with OnDisable, so a disabled bar does not recount.
		PlayerData.Get.SkinsUpdated += this.UpdateSkins;
		PlayerData.Get.WeaponsUpdated += this.UpdateWeapons;
	}

	private void OnDisable()
	{
		PlayerData.Get.SkinsUpdated -= this.UpdateSkins;
		PlayerData.Get.WeaponsUpdated -= this.UpdateWeapons;
	}

	public void UpdateSkins(bool refresh)
	{
		int newSkins = 0;
		for (int i = 0; i < PlayerData.Get.Inventory.Skins.Count; i++)
		{
			SkinInfo skinInfo = PlayerData.Get.Inventory.Skins[i];
			if (skinInfo.New)
			{
				newSkins++;
			}
		}
		this.SkinsNotificationsText.text = newSkins.ToString();
		// Each badge is hidden when its count is zero.
		this.SkinsNotifications.SetActive(newSkins != 0);
	}

	public void UpdateWeapons(bool refresh)
	{
		int newWeapons = 0;
		int upgradableWeapons = 0;
		for (int i = 0; i < PlayerData.Get.Inventory.Weapons.Count; i++)
		{
			WeaponInfo weaponInfo = PlayerData.Get.Inventory.Weapons[i];
			if (weaponInfo.New)
			{
				newWeapons++;
			}
			// weaponInfo.Index must be a valid position in WeaponsManager.Weapons.
			Weapon weapon = WeaponsManager.Get.Weapons[weaponInfo.Index].GetComponent<Weapon>();
			WeaponUpgrade weaponUpgrade = WeaponsManager.Get.GetWeaponUpgrade(weapon);
			// A weapon counts as upgradable only when it needs cards and enough are owned: 12
			// owned against 10 required counts, while a required count of 0 never does.
			if (weaponUpgrade.CardsRequired > 0 && weaponInfo.Count >= weaponUpgrade.CardsRequired)
			{
				upgradableWeapons++;
			}
		}
		this.WeaponsNotificationsText.text = newWeapons.ToString();
		this.WeaponsNotifications.SetActive(newWeapons > 0);
		this.WeaponsUpgradeNotificationsText.text = upgradableWeapons.ToString();
		this.WeaponsUpgradeNotifications.SetActive(upgradableWeapons > 0);
	}

	public GameObject SkinsNotifications;

	public Text SkinsNotificationsText;

	public GameObject WeaponsNotifications;

	public Text WeaponsNotificationsText;

	public GameObject WeaponsUpgradeNotifications;

	public Text WeaponsUpgradeNotificationsText;

	public GameObject SocialNotifications;

	public Text SocialNotificationsText;

	public GameObject ShopNotifications;

	public Text ShopNotificationsText;
}
