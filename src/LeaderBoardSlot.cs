/*
 * Holds one leaderboard row's text, background, crown and position objects, which LeaderBoard
 * fills in.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderBoardSlot : MonoBehaviour {

	public TextMeshProUGUI Name;
	public TextMeshProUGUI Score;
	public Image PlayerBackground;
	public TextMeshProUGUI Rank;
	public GameObject Crown;
	public GameObject Position;
}
