/*
 * Full-screen tutorial overlay that shows one step at a time. Each Show method hides every child,
 * then enables the background image and that step's object. The background's enabled state doubles
 * as the Active flag, and Awake starts new users on the go-to-chests step.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
	private static Tutorial sInstance;

	public static Tutorial Get
	{
		get
		{
			return Tutorial.sInstance;
		}
	}

	public bool Active
	{
		get
		{
			return this.mBackground.enabled;
		}
	}

	private void Awake()
	{
		// mBackground is fetched before Hide runs, because Hide uses it.
		this.mBackground = base.GetComponent<Image>();
		Tutorial.sInstance = this;
		this.Hide();
		if (PlayerData.Get.NewUser)
		{
			this.ShowGoToChests();
		}
	}

	public void Hide()
	{
		this.mBackground.enabled = false;
		// Disables every child, including any beyond the five step objects.
		for (int i = 0; i < base.transform.childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	public void ShowGoToChests()
	{
		this.Hide();
		this.mBackground.enabled = true;
		this.GoToChests.SetActive(true);
	}

	public void ShowOpenChest()
	{
		this.Hide();
		this.mBackground.enabled = true;
		this.OpenChest.SetActive(true);
	}

	public void ShowPlay()
	{
		this.Hide();
		this.mBackground.enabled = true;
		this.Play.SetActive(true);
	}

	public void ShowWeapons()
	{
		this.Hide();
		this.mBackground.enabled = true;
		this.Weapons.SetActive(true);
	}

	public void ShowUpgrade()
	{
		this.Hide();
		this.mBackground.enabled = true;
		this.Upgrade.SetActive(true);
	}

	public GameObject GoToChests;

	public GameObject OpenChest;

	public GameObject Play;

	public GameObject Weapons;

	public GameObject Upgrade;

	private Image mBackground;
}
