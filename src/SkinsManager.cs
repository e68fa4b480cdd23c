/*
 * Skin registry reached through a static accessor set in Awake, which also indexes Skins by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinsManager : MonoBehaviour
{
	private static SkinsManager sInstance;

	public static SkinsManager Get
	{
		get
		{
			return SkinsManager.sInstance;
		}
	}

	private void Awake()
	{
		SkinsManager.sInstance = this;
		this.SkinsDict = new Dictionary<string, Skin>();
		for (int i = 0; i < this.Skins.Count; i++)
		{
			// Skin names must be unique, because Dictionary.Add throws on a repeated key.
			this.SkinsDict.Add(this.Skins[i].Name, this.Skins[i]);
		}
	}

	/// <summary>
	/// Linear search that returns the first list position with this name, or -1 after logging an
	/// error, so callers must check the result before indexing Skins.
	/// </summary>
	public int GetSkinIndex(string name)
	{
		for (int i = 0; i < this.Skins.Count; i++)
		{
			if (this.Skins[i].Name == name)
			{
				return i;
			}
		}
		Debug.LogError("The skin " + name + " doesn't exist in skinManager", this);
		return -1;
	}

	public List<Skin> Skins;

	public List<Sprite> PassiveAbilities;

	public Sprite DeadIcon;

	public Sprite FacebookIcon;

	public Dictionary<string, Skin> SkinsDict;
}
