using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
	/// <summary>
	/// Counts are computed once here and then kept current through PlayerData events.
	/// </summary>
	private void Awake()
	{
		this.UpdateSkins(true);
		this.UpdateWeapons(true);
	}

	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable means a disabled or destroyed bar
	/// gets no callbacks.
	/// </summary>
	private void OnEnable()
	{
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
		int num = 0;
		for (int i = 0; i < PlayerData.Get.Inventory.Skins.Count; i++)
		{
			SkinInfo skinInfo = PlayerData.Get.Inventory.Skins[i];
			if (skinInfo.New)
			{
				num++;
			}
		}
		this.SkinsNotificationsText.text = num.ToString();
		bool active = num != 0;
		// The badge hides when no skin is flagged new.
		this.SkinsNotifications.SetActive(active);
	}

	public void UpdateWeapons(bool refresh)
	{
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < PlayerData.Get.Inventory.Weapons.Count; i++)
		{
			WeaponInfo weaponInfo = PlayerData.Get.Inventory.Weapons[i];
			if (weaponInfo.New)
			{
				num++;
			}
			// weaponInfo.Index indexes WeaponsManager.Weapons.
			Weapon component = WeaponsManager.Get.Weapons[weaponInfo.Index].GetComponent<Weapon>();
			WeaponUpgrade weaponUpgrade = WeaponsManager.Get.GetWeaponUpgrade(component);
			// Counts weapons holding enough cards for their next upgrade. A CardsRequired of 0
			// never counts.
			if (weaponUpgrade.CardsRequired > 0 && weaponInfo.Count >= weaponUpgrade.CardsRequired)
			{
				num2++;
			}
		}
		this.WeaponsNotificationsText.text = num.ToString();
		this.WeaponsNotifications.SetActive(num > 0);
		this.WeaponsUpgradeNotificationsText.text = num2.ToString();
		this.WeaponsUpgradeNotifications.SetActive(num2 > 0);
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
