/*
 * Shows the daily big bundle and builds new ones. GenerateShopBundle copies a random TitleData
 * template and adds skin, chest, fragment and soft-currency items in that order, because a missing
 * skin is made up for by changing the chest or fragment amounts that the later steps read. Init
 * lays out the content slot by slot and locks the button once the bundle is bought. DoPurchase
 * records the purchase, deducts gems and notifies the server, or in popup mode only hides the
 * results-screen bundle.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIBigBundleShop : MonoBehaviour
{
	private void OnEnable()
	{
	}

	public void Init(ShopBundle bundle)
	{
		// Slot i of Images and Quantities shows content item i, so both arrays need at least as
		// many entries as the bundle has items; an item type without a case leaves its slot
		// unchanged.
		this.mBundle = bundle;
		this.Price.text = bundle.Price.ToString();
		for (int i = 0; i < this.mBundle.Content.Count; i++)
		{
			switch (this.mBundle.Content[i].Type)
			{
			case BundleItemType.Skin:
				this.DisplaySkin(this.mBundle.Content[i], i);
				break;
			case BundleItemType.Chest:
				this.DisplayChest(this.mBundle.Content[i], i);
				break;
			case BundleItemType.Weapon:
				this.DisplayWeapon(this.mBundle.Content[i], i);
				break;
			case BundleItemType.SoftCurrency:
				this.DisplaySoft(this.mBundle.Content[i], i);
				break;
			}
		}
		bool bundleBought = PlayerData.Get.MyUserData.BundleBought;
		this.Button.interactable = !bundleBought;
		this.Disabled.gameObject.SetActive(bundleBought);
	}

	public void PurchaseItem()
	{
		if (PlayerData.Get.IsGuest)
		{
			MenuManager.Get.ShowLoginPopup();
		}
		else if (PlayerData.Get.Currencies.Gems >= this.mBundle.Price)
		{
			Sound.Get.Play(SoundNames.UI_CONFIRM);
			AnalyticsEvents.Get.LogUIEvent("BuyBundle2", this.mBundle.Price.ToString());
			NotificationManager.Get.ShopPopup.Show(this.mBundle.Price);
		}
	}

	public static ShopBundle GenerateShopBundle()
	{
		// Random.Range with ints excludes the upper bound, so every template index can be picked.
		BigBundleConfig template = TitleData.Get.BigBundleConfigs[UnityEngine.Random.Range(0, TitleData.Get.BigBundleConfigs.Length)];
		// Copying keeps AddSkinToBundle's changes to Chest and Fragments out of the shared
		// TitleData template.
		BigBundleConfig config = new BigBundleConfig();
		config.Chest = template.Chest;
		config.Fragments = template.Fragments;
		config.HardCurrency = template.HardCurrency;
		config.Name = template.Name;
		config.Skin = template.Skin;
		config.SoftCurrency = template.SoftCurrency;
		ShopBundle shopBundle = new ShopBundle();
		shopBundle.Content = new List<BundleItem>();
		shopBundle.Price = config.HardCurrency;
		UIBigBundleShop.AddSkinToBundle(ref config, ref shopBundle);
		UIBigBundleShop.AddChestsToBundle(config, ref shopBundle);
		UIBigBundleShop.AddWeaponsToBundle(config, ref shopBundle);
		UIBigBundleShop.AddSoftToBundle(config, ref shopBundle);
		shopBundle.Name = config.Name;
		return shopBundle;
	}

	public void DoPurchase()
	{
		this.Disabled.gameObject.SetActive(true);
		this.Button.interactable = false;
		if (this.IsPopup)
		{
			MenuManager.Get.ResultsScreen.ResultBundle.SetActive(false);
		}
		else
		{
			// Outside popup mode, the local flag and gem balance change before the server call.
			PlayerData.Get.MyUserData.BundleBought = true;
			PlayerData.Get.AddGems(-this.mBundle.Price);
			PlayFabServer.Get.BuyBundle(this.mBundle);
		}
	}

	private void DisplaySkin(BundleItem item, int index)
	{
		// item.Index is a position in SkinsManager.Skins, and quantities render as "x" plus the
		// count, for example "x5".
		this.Images[index].sprite = SkinsManager.Get.Skins[item.Index].Sprite;
		this.Quantities[index].text = "x" + item.Quantity;
	}

	private void DisplayChest(BundleItem item, int index)
	{
		this.Images[index].sprite = RewardsManager.Get.ChestsSprites[item.Index];
		this.Quantities[index].text = "x" + item.Quantity;
	}

	private void DisplayWeapon(BundleItem item, int index)
	{
		this.Images[index].sprite = WeaponsManager.Get.Weapons[item.Index].GetComponent<Weapon>().WeaponISOSprite;
		this.Quantities[index].text = "x" + item.Quantity;
	}

	private void DisplaySoft(BundleItem item, int index)
	{
		this.Images[index].sprite = this.SoftSprite;
		this.Quantities[index].text = "x" + item.Quantity;
	}

	private static void AddSkinToBundle(ref BigBundleConfig config, ref ShopBundle bundle)
	{
		// A Common skin rarity means the bundle gets no skin. Otherwise a random unlocked, unowned
		// skin of that rarity is added. If none is left, an existing fragment grant sets the chest
		// amount to 5 for Rare or 10 for other rarities, and a zero grant becomes 1 fragment for
		// Rare or 3 otherwise. For example, with every Rare skin owned and 0 fragments, Fragments
		// becomes 1 and AddWeaponsToBundle adds a weapon.
		if (config.Skin != RewardRarity.Common)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < SkinsManager.Get.Skins.Count; i++)
			{
				Skin skin = SkinsManager.Get.Skins[i];
				if (skin.Rarity == config.Skin)
				{
					if (!skin.Locked)
					{
						if (!PlayerData.Get.HasSkin(skin.Name))
						{
							list.Add(i);
						}
					}
				}
			}
			if (list.Count == 0)
			{
				if (config.Fragments != 0)
				{
					if (config.Skin == RewardRarity.Rare)
					{
						config.Chest = UIBigBundleShop.SILVER_CHEST_MULTIPLIER;
					}
					else
					{
						config.Chest = UIBigBundleShop.GOLD_CHEST_MULTIPLIER;
					}
				}
				else if (config.Skin == RewardRarity.Rare)
				{
					config.Fragments = UIBigBundleShop.RARE_SKIN_TO_EPIC_WEAPON;
				}
				else
				{
					config.Fragments = UIBigBundleShop.EPIC_SKIN_TO_EPIC_WEAPON;
				}
			}
			else
			{
				BundleItem bundleItem = new BundleItem();
				bundleItem.Type = BundleItemType.Skin;
				bundleItem.Quantity = 1;
				bundleItem.Index = list[UnityEngine.Random.Range(0, list.Count)];
				bundle.Content.Add(bundleItem);
			}
		}
	}

	private static void AddChestsToBundle(BigBundleConfig config, ref ShopBundle bundle)
	{
		if (config.Chest > 0)
		{
			BundleItem bundleItem = new BundleItem();
			bundleItem.Type = BundleItemType.Chest;
			// Below 10 chests the index is 1 or 2; otherwise it is 1 to 3. The amount is divided
			// by 10 for index 3 and by 5 for index 2 with integer division: 10 gives 1, 2 or 10
			// chests for indices 3, 2 and 1, and 7 at index 2 gives 1.
			if (config.Chest < UIBigBundleShop.GOLD_CHEST_MULTIPLIER)
			{
				bundleItem.Index = UnityEngine.Random.Range(1, 3);
			}
			else
			{
				bundleItem.Index = UnityEngine.Random.Range(1, 4);
			}
			bundleItem.Quantity = config.Chest;
			if (bundleItem.Index == 3)
			{
				bundleItem.Quantity /= UIBigBundleShop.GOLD_CHEST_MULTIPLIER;
			}
			else if (bundleItem.Index == 2)
			{
				bundleItem.Quantity /= UIBigBundleShop.SILVER_CHEST_MULTIPLIER;
			}
			bundle.Content.Add(bundleItem);
		}
	}

	private static void AddWeaponsToBundle(BigBundleConfig config, ref ShopBundle bundle)
	{
		if (config.Fragments > 0)
		{
			BundleItem bundleItem = new BundleItem();
			bundleItem.Type = BundleItemType.Weapon;
			// The rarity is cast from 0, 1 or 2. Fragments are multiplied by 50 for Common and by
			// 5 for Rare and left unchanged otherwise, so 3 becomes 150 for Common.
			RewardRarity rewardRarity = (RewardRarity)UnityEngine.Random.Range(0, 3);
			bundleItem.Quantity = config.Fragments;
			if (rewardRarity == RewardRarity.Common)
			{
				bundleItem.Quantity *= UIBigBundleShop.COMMON_WEAPON_MULTIPLIER;
			}
			else if (rewardRarity == RewardRarity.Rare)
			{
				bundleItem.Quantity *= UIBigBundleShop.RARE_WEAPON_MULTIPLIER;
			}
			List<int> list = new List<int>();
			// The loop starts at 1, so weapon 0 is never offered; candidates are unlocked,
			// non-secondary weapons of the drawn rarity.
			for (int i = 1; i < WeaponsManager.Get.Weapons.Count; i++)
			{
				Weapon weapon = WeaponsManager.Get.Weapons[i].GetComponent<Weapon>();
				if (weapon.Rarity == rewardRarity)
				{
					if (weapon.Type != Weapon.WeaponType.Secondary)
					{
						if (!weapon.Config.Locked)
						{
							list.Add(i);
						}
					}
				}
			}
			bundleItem.Index = list[UnityEngine.Random.Range(0, list.Count)];
			bundle.Content.Add(bundleItem);
		}
	}

	private static void AddSoftToBundle(BigBundleConfig config, ref ShopBundle bundle)
	{
		if (config.SoftCurrency > 0)
		{
			BundleItem bundleItem = new BundleItem();
			bundleItem.Type = BundleItemType.SoftCurrency;
			// Soft currency items carry only a quantity, and Index stays 0.
			bundleItem.Quantity = config.SoftCurrency;
			bundle.Content.Add(bundleItem);
		}
	}

	/// <summary>
	/// When true, DoPurchase only hides the results-screen bundle instead of charging gems.
	/// </summary>
	public bool IsPopup;

	public Sprite SoftSprite;

	public Image Disabled;

	public Button Button;

	public TextMeshProUGUI Price;

	/// <summary>
	/// Per-slot arrays indexed by content position, paired with Quantities.
	/// </summary>
	public Image[] Images;

	public TextMeshProUGUI[] Quantities;

	/// <summary>
	/// These amounts drive the skin compensation, the chest division and the fragment
	/// multiplication in the Add methods.
	/// </summary>
	public static int RARE_SKIN_TO_EPIC_WEAPON = 1;

	public static int EPIC_SKIN_TO_EPIC_WEAPON = 3;

	public static int GOLD_CHEST_MULTIPLIER = 10;

	public static int SILVER_CHEST_MULTIPLIER = 5;

	public static int COMMON_WEAPON_MULTIPLIER = 50;

	public static int RARE_WEAPON_MULTIPLIER = 5;

	private ShopBundle mBundle;

	private bool mGuestOfferInit;
}
