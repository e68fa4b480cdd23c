/*
 * Shows a kill banner for the local player. While the component is enabled it listens to the lobby
 * room's join and leave events and, for the local player only, hooks that player's kill event.
 * Each kill fills every text field with a message chosen by the streak count, sets the score line
 * and plays the kill animation.
 */
using UnityEngine;
using TMPro;

public class UIKillStreak : MonoBehaviour
{
	public TextMeshProUGUI[] TextFields;
	public TextMeshProUGUI Score;
	public Animator KillAnimator;

	void OnEnable()
	{
		LobbyRoom.Get.PlayerJoined += new LobbyRoom.PlayerEventHandler (LobbyRoom_PlayerJoined);
		LobbyRoom.Get.PlayerLeft += new LobbyRoom.PlayerEventHandler (LobbyRoom_PlayerLeft);
		// A local player already in the room gets the kill handler back.
		if (LobbyRoom.Get.MyPlayer != null)
		{
			LobbyRoom_PlayerJoined(LobbyRoom.Get.MyPlayer);
		}
	}

	void OnDisable()
	{
		// Removing with a new delegate works because delegate removal matches on target and
		// method, not on the delegate instance.
		LobbyRoom.Get.PlayerJoined -= new LobbyRoom.PlayerEventHandler (LobbyRoom_PlayerJoined);
		LobbyRoom.Get.PlayerLeft -= new LobbyRoom.PlayerEventHandler (LobbyRoom_PlayerLeft);
		if (LobbyRoom.Get.MyPlayer != null)
		{
			LobbyRoom_PlayerLeft(LobbyRoom.Get.MyPlayer);
		}
	}
	void LobbyRoom_PlayerJoined (LobbyPlayer player)
	{
		if (player == LobbyRoom.Get.MyPlayer)
		{
			// Removing before adding keeps the handler from being attached twice when both
			// OnEnable and the join event report the same player.
			LobbyRoom.Get.MyPlayer.PlayerKilled -= new LobbyPlayer.scoreEventHandler (MyPlayer_PlayerKilled);
			LobbyRoom.Get.MyPlayer.PlayerKilled += new LobbyPlayer.scoreEventHandler (MyPlayer_PlayerKilled);
		}
	}

	void LobbyRoom_PlayerLeft (LobbyPlayer player)
	{
		if (player == LobbyRoom.Get.MyPlayer)
		{
			LobbyRoom.Get.MyPlayer.PlayerKilled -= new LobbyPlayer.scoreEventHandler (MyPlayer_PlayerKilled);
		}
	}

	void MyPlayer_PlayerKilled (int score, int killStreak)
	{
		string text = string.Empty;
		// Streaks 1, 2 and 3 each get their own text; any other value, e.g. 7, or 0, falls to the
		// monster-kill text.
		switch (killStreak)
		{
		case 1:
			text = TextManager.Get.RequestText("TEXT_INGAME_ENEMYKILLED");
			break;
		case 2:
			text = TextManager.Get.RequestText("TEXT_INGAME_DOUBLEKILL");
			break;
		case 3:
			text = TextManager.Get.RequestText("TEXT_INGAME_TRIPLEKILL");
			break;
		default:
			text = TextManager.Get.RequestText("TEXT_INGAME_MONSTERKILL");
			break;
		}

		for(int t = 0; t < TextFields.Length; t++)
		{
			TextFields[t].text = text;	
		}
		Score.text = string.Format(TextManager.Get.RequestText("TEXT_INGAME_SCORE"), score);

		KillAnimator.Play ("EnemyKilled");
	}
}
