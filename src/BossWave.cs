/*
 * Holds scene references for a boss wave's chest, icon, medals and gems.
 */
using UnityEngine;
using UnityEngine.UI;


public class BossWave : MonoBehaviour {
	public GameObject Chest;
    public Image ChestIcon;
	public GameObject Medals;
	public GameObject Gems;
}
