/*
 * Serializable description of a character skin: display sprite and meshes, perk, death effect, win
 * and defeat sounds, lock flag, rarity, and settable gem and medal prices.
 */
using System;
using UnityEngine;

[Serializable]
public class Skin
{
	public int GemsPrice
	{
		get;
		set;
	}

	public int MedalsPrice
	{
		get;
		set;
	}

	public string Name;

	public Sprite Sprite;

	public Mesh TorsoMenu;

	public Mesh Torso;

	public Mesh Legs;

	public Mesh LegsRunning1;

	public Mesh LegsRunning2;

	public bool Female;

	public PerkConfig Perk;

	public GameObject DeathFx;

	public string WinSound;

	public string DefeatSound;

	public bool Locked;

	public RewardRarity Rarity;
}
