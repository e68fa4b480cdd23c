/*
 * Drives the shop screen. Init splits the server's store catalogue by item class and fills the
 * medal, chest and little-bundle panels. Once player and title data are loaded, RefreshUserOffers
 * sets a daily window from server-time midnight, regenerates the three fragment offers and the big
 * bundle when they are missing or stale, shows them and marks the menu ready. From then on, Update
 * counts down while the shop is open and rolls the offers over when the window ends. New offers
 * are written into PlayerData and pushed to the server as string user data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopMenu : Menu
{
	private static ShopMenu sInstance;

	public static ShopMenu Get
	{
		get
		{
			return ShopMenu.sInstance;
		}
	}

	/// <summary>
	/// Static so gem packs can be read without a ShopMenu reference; it stays null until
	/// LoadStoreItems runs.
	/// </summary>
	public static List<StoreItemInfo> GemsList { get; private set; }

	private void Awake()
	{
		ShopMenu.sInstance = this;
		// This is a placeholder window only; Update ignores it until RefreshUserOffers replaces it
		// and sets mReady.
		this.mOfferStartTime = DateTime.UtcNow;
		this.mOfferEndTime = this.mOfferStartTime.AddDays(1.0);
		this.mShopOfferText = TextManager.Get.RequestText("TEXT_SHOP_OFFER");
	}

	private void Update()
	{
		if (this.mReady && MenuManager.Get.CurrentMenu == MenuManager.MenuType.Shop)
		{
			TimeSpan timeSpan = this.mOfferEndTime.Subtract(PlayerData.Get.ServerTime);
			// Clamped so the label shows 00:00:00 instead of a negative span.
			if (timeSpan.Ticks < 0L)
			{
				timeSpan = TimeSpan.Zero;
			}
			// The span is turned into a DateTime to reuse time-of-day formatting, so 3 h 25 min
			// left becomes "03:25:00" inside the localized template.
			this.DailyOffer.text = string.Format(this.mShopOfferText, new DateTime(timeSpan.Ticks).ToString("HH:mm:ss"));
			// Once server time passes the window end, a new window starts at the current server
			// day's midnight, and fresh offers are generated and shown.
			if (PlayerData.Get.ServerTime > this.mOfferEndTime)
			{
				DateTime serverTime = PlayerData.Get.ServerTime;
				this.mOfferStartTime = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day);
				this.mOfferEndTime = this.mOfferStartTime.AddDays(1.0);
				this.UpdateDailyOffers();
				this.DisplayDailyOffers();
			}
		}
	}

	public void OnClickBronzeChest()
	{
		Sound.Get.Play(SoundNames.UI_BUY_CHESTS);
	}

	public void OnClickFeaturedWeapon()
	{
		Sound.Get.Play(SoundNames.UI_BUY_CHESTS);
	}

	public void OnClickFeaturedItem()
	{
		Sound.Get.Play(SoundNames.UI_BUY_CHESTS);
	}

	public void OnClickBundle()
	{
		Sound.Get.Play(SoundNames.UI_BUY_CHESTS);
	}

	/// <summary>
	/// Picks a random weapon index for one offer slot. Candidates are unlocked primary weapons of
	/// the given rarity that still need cards, excluding the slot's previous offer. With previous
	/// offer 4 and candidates {2, 7} it returns 2 or 7; with no candidates it returns the previous
	/// value unchanged.
	/// </summary>
	public static int GetOffer(int previousOffer, RewardRarity rarity)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < WeaponsManager.Get.Weapons.Count; i++)
		{
			Weapon weapon = WeaponsManager.Get.Weapons[i].GetComponent<Weapon>();
			if (!weapon.Config.Locked)
			{
				if (i != previousOffer)
				{
					if (weapon.Type == Weapon.WeaponType.Primary)
					{
						if (weapon.Rarity == rarity)
						{
							if (WeaponsManager.Get.GetWeaponUpgrade(weapon).CardsRequired != 0)
							{
								list.Add(i);
							}
						}
					}
				}
			}
		}
		if (list.Count > 0)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		return previousOffer;
	}

	public void Init()
	{
		this.LoadStoreItems();
	}

	public void RefreshUserOffers()
	{
		// Without loaded player and title data nothing is shown and mReady stays false.
		if (!PlayerData.Get.DataLoaded || !TitleData.Get.TitleDataLoaded)
		{
			return;
		}
		// Every fragment card is hidden first; DisplayDailyOffers then re-enables one card per
		// offer slot.
		for (int i = 0; i < this.FragmentsGrid.childCount; i++)
		{
			this.FragmentsGrid.GetChild(i).gameObject.SetActive(false);
		}
		DateTime serverTime = PlayerData.Get.ServerTime;
		this.mOfferStartTime = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day);
		this.mOfferEndTime = this.mOfferStartTime.AddDays(1.0);
		// A negative first offer means offers were never generated; a last update before today's
		// midnight means they are stale.
		if (PlayerData.Get.MyUserData.Offers[0] < 0 || PlayerData.Get.MyUserData.LastUpdate < this.mOfferStartTime)
		{
			this.UpdateDailyOffers();
		}
		this.DisplayDailyOffers();
		this.mReady = true;
	}

	public void DisplayDailyOffers()
	{
		// FragmentsGrid needs at least one child per offer slot, with child i showing offer i.
		for (int i = 0; i < PlayerData.Get.MyUserData.Offers.Length; i++)
		{
			this.FragmentsGrid.GetChild(i).gameObject.SetActive(true);
			this.FragmentsGrid.GetChild(i).GetComponent<UIFragmentShop>().Init(i);
		}
		this.BigBundleShop.Init(PlayerData.Get.MyUserData.ShopBundle);
	}

	public void UpdateLittleBundle()
	{
		bool bundleShown = false;
		// Expiry is checked against device UTC time, not server time. Only the first little bundle
		// whose name matches the promo, whose name is absent from UniquePurchases and whose first
		// item resolves to a weapon is shown.
		if (DateTime.UtcNow < TitleData.Get.Promo.ExpirationDate)
		{
			for (int i = 0; i < this.mLittleBundles.Count; i++)
			{
				if (this.mLittleBundles[i].Name == TitleData.Get.Promo.LittleBundleName)
				{
					if (string.IsNullOrEmpty(PlayerData.Get.MyUserData.UniquePurchases) || (!PlayerData.Get.MyUserData.UniquePurchases.Contains(TitleData.Get.Promo.LittleBundleName) && this.mLittleBundles[i].Items.Count > 0))
					{
						GameObject weaponObject;
						if (WeaponsManager.Get.WeaponsDict.TryGetValue(this.mLittleBundles[i].Items[0], out weaponObject))
						{
							bundleShown = true;
							this.LittleBundleShop.Init(this.mLittleBundles[i], weaponObject.GetComponent<Weapon>());
							break;
						}
					}
				}
			}
		}
		// The video gem offer takes the slot whenever no little bundle is shown.
		this.LittleBundleShop.gameObject.SetActive(bundleShown);
		this.VideoGem.gameObject.SetActive(!bundleShown);
	}

	private void LoadStoreItems()
	{
		// The lists are rebuilt on every call, so a repeated Init does not duplicate entries;
		// items of any other class are ignored.
		this.mMedals = new List<StoreItemInfo>();
		ShopMenu.GemsList = new List<StoreItemInfo>();
		this.mChests = new List<StoreItemInfo>();
		this.mLittleBundles = new List<StoreItemInfo>();
		foreach (StoreItemInfo storeItemInfo in PlayFabServer.Get.StoreItems)
		{
			switch (storeItemInfo.ItemClass)
			{
			case "ShopGemsBundle":
				ShopMenu.GemsList.Add(storeItemInfo);
				break;
			case "ShopMedalsBundle":
				this.mMedals.Add(storeItemInfo);
				break;
			case "Chest":
				this.mChests.Add(storeItemInfo);
				break;
			case "LittleBundle":
				this.mLittleBundles.Add(storeItemInfo);
				break;
			}
		}
		this.UpdateUI();
	}

	private void UpdateUI()
	{
		this.UpdateMedals();
		this.UpdateChests();
		this.UpdateLittleBundle();
	}

	private void UpdateMedals()
	{
		// Medal packs are sorted by Id. Grid children beyond the pack count are hidden, and packs
		// beyond the child count are not shown.
		this.mMedals = this.mMedals.OrderBy((StoreItemInfo x) => x.Id).ToList<StoreItemInfo>();
		UIMedalShop bestValueShop = null;
		float bestRatio = 0f;
		for (int i = 0; i < this.MedalsGrid.childCount; i++)
		{
			Transform child = this.MedalsGrid.GetChild(i);
			UIMedalShop medalShop = child.GetComponent<UIMedalShop>();
			if (i < this.mMedals.Count)
			{
				child.gameObject.SetActive(true);
				medalShop.Init(this.mMedals[i]);
				medalShop.BestValue.SetActive(false);
				// Best value is the highest medals-per-gem ratio, skipping packs with no gem
				// price, and the strict comparison keeps the first of equal ratios. For example,
				// 100 medals for 10 gems (10) loses to 250 for 20 (12.5).
				if (medalShop.GemPrice > 0)
				{
					float ratio = (float)medalShop.Medals / medalShop.GemPrice;
					if (ratio > bestRatio)
					{
						bestRatio = ratio;
						bestValueShop = medalShop;
					}
				}
			}
			else
			{
				child.gameObject.SetActive(false);
			}
		}
		if (bestValueShop != null)
		{
			bestValueShop.BestValue.SetActive(true);
		}
	}

	private void UpdateChests()
	{
		// Chests are laid out cheapest first.
		this.mChests = this.mChests.OrderBy((StoreItemInfo x) => x.GemPrice).ToList<StoreItemInfo>();
		for (int i = 0; i < this.ChestsGrid.childCount; i++)
		{
			Transform child = this.ChestsGrid.GetChild(i);
			UIChestShop chestShop = child.GetComponent<UIChestShop>();
			if (i < this.mChests.Count)
			{
				child.gameObject.SetActive(true);
				chestShop.Init(this.mChests[i]);
			}
			else
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	private void UpdateDailyOffers()
	{
		MenuManager.Get.ShopNotification.SetActive(true);
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// The third slot is Epic with probability RatioEpicOnLegendary (0.75), and always Epic
		// below MinLevelForLegendary (20).
		bool epicOffer = UnityEngine.Random.value < ShopMenu.RatioEpicOnLegendary;
		if (PlayerData.Get.StatsData.Level < ShopMenu.MinLevelForLegendary)
		{
			epicOffer = true;
		}
		// Each slot's previous offer is passed in, so GetOffer avoids repeating it whenever
		// another weapon qualifies.
		PlayerData.Get.MyUserData.Offers[0] = ShopMenu.GetOffer(PlayerData.Get.MyUserData.Offers[0], RewardRarity.Common);
		PlayerData.Get.MyUserData.Offers[1] = ShopMenu.GetOffer(PlayerData.Get.MyUserData.Offers[1], RewardRarity.Rare);
		PlayerData.Get.MyUserData.Offers[2] = ShopMenu.GetOffer(PlayerData.Get.MyUserData.Offers[2], (!epicOffer) ? RewardRarity.Legendary : RewardRarity.Epic);
		PlayerData.Get.MyUserData.OffersBought[0] = 0;
		PlayerData.Get.MyUserData.OffersBought[1] = 0;
		PlayerData.Get.MyUserData.OffersBought[2] = 0;
		PlayerData.Get.MyUserData.LastUpdate = PlayerData.Get.ServerTime;
		PlayerData.Get.MyUserData.BundleBought = false;
		PlayerData.Get.MyUserData.ShopBundle = UIBigBundleShop.GenerateShopBundle();
		dictionary.Add("FirstOffer", PlayerData.Get.MyUserData.Offers[0].ToString());
		dictionary.Add("SecondOffer", PlayerData.Get.MyUserData.Offers[1].ToString());
		dictionary.Add("ThirdOffer", PlayerData.Get.MyUserData.Offers[2].ToString());
		dictionary.Add("FirstOfferCount", PlayerData.Get.MyUserData.OffersBought[0].ToString());
		dictionary.Add("SecondOfferCount", PlayerData.Get.MyUserData.OffersBought[1].ToString());
		dictionary.Add("ThirdOfferCount", PlayerData.Get.MyUserData.OffersBought[2].ToString());
		// Values are sent as strings; Achievements is included only when it is non-empty.
		dictionary.Add("ShopBundle", Serialization.ObjectToString<ShopBundle>(PlayerData.Get.MyUserData.ShopBundle));
		dictionary.Add("BundleBought", PlayerData.Get.MyUserData.BundleBought.ToString());
		if (!string.IsNullOrEmpty(PlayerData.Get.MyUserData.Achievements))
		{
			dictionary.Add("Achievements", PlayerData.Get.MyUserData.Achievements);
		}
		PlayFabServer.Get.UpdateUserData(dictionary);
	}

	/// <summary>
	/// Probability that the third daily slot is Epic rather than Legendary.
	/// </summary>
	public static float RatioEpicOnLegendary = 0.75f;

	public static int MinLevelForLegendary = 20;

	public RectTransform GemsGrid;

	public RectTransform MedalsGrid;

	public RectTransform ChestsGrid;

	public RectTransform FragmentsGrid;

	public TextMeshProUGUI DailyOffer;

	public UILittleBundleShop LittleBundleShop;

	public UIBigBundleShop BigBundleShop;

	public UIGemShop VideoGem;

	private List<StoreItemInfo> mMedals;

	private List<StoreItemInfo> mChests;

	private List<StoreItemInfo> mLittleBundles;

	/// <summary>
	/// The daily offer window runs from the current server day's midnight to 24 hours later.
	/// </summary>
	private DateTime mOfferStartTime;

	private DateTime mOfferEndTime;

	private string mShopOfferText;

	/// <summary>
	/// Set by RefreshUserOffers; it gates the countdown in Update.
	/// </summary>
	private bool mReady;
}
