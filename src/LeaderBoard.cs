/*
 * Shows a ranked player list, a fallback row for the local player and two team totals, and
 * rebuilds all of it each time the lobby room raises RoomUpdated. Awake gathers the row slots into
 * one array. Refresh uses every entry except the last three as player rows, the third-last as the
 * local player's own row, and the last two as team rows. Refresh also writes back into each
 * player's stats: rank, best rank, leader flag and time spent among the visible rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderBoard : MonoBehaviour {
	
	public Color BlueColor;
	public Color RedColor;
	public LeaderBoardSlot[] Teams;
	
	private LeaderBoardSlot[] mSlots;
	
	private void Awake ()
	{
		// Child slots come first and the Teams slots after them, so the three special slots
		// Refresh reads are always the last three entries of this combined array.
		mSlots = new LeaderBoardSlot[transform.childCount + Teams.Length];
		for (int i = 0; i < transform.childCount; i++) {
			mSlots[i] = transform.GetChild(i).GetComponent<LeaderBoardSlot>();
		}
		for (int i = 0; i < Teams.Length; i++) {
			mSlots[transform.childCount + i] = Teams[i];
		}
		
		// Refresh runs only from this event, so the board stays blank until the room first
		// updates; OnDestroy removes the handler again.
		LobbyRoom.Get.RoomUpdated += LobbyRoom_RoomUpdated;
	}
	
	private void OnDestroy ()
	{
		LobbyRoom.Get.RoomUpdated -= LobbyRoom_RoomUpdated;
	}
	
	private void LobbyRoom_RoomUpdated()
	{
		Refresh();
	}
	
	private void Refresh()
	{
		bool teamMode = MenuManager.Get.TeamMode;
		
		int players = LobbyRoom.Get.Players.Count;
		// Rows past the player count are hidden. The third-last slot is left out here and set
		// further down, depending on whether the local player got a row.
		for (int i = 0; i < mSlots.Length - 3; i++) {
			mSlots[i].gameObject.SetActive(i < players);
		}
		for (int i = mSlots.Length - 2; i < mSlots.Length; i++) {
			mSlots[i].gameObject.SetActive(teamMode);
		}
		List<LobbyPlayer> list = LobbyRoom.Get.Players;

		bool leader = false;
		for (int i = 0; i < list.Count; i++) {
			LobbyPlayer player = list[i];
			// List order is taken as the ranking, so the first player is rank 1.
			int rank = i + 1;
			
			player.Stats.Rank = rank;
			// A TopPosition of 0 means not yet set; after that it keeps the best (lowest) rank
			// seen, so ranks 3, 1, 2 leave it at 1.
			if (player.Stats.TopPosition == 0 || rank < player.Stats.TopPosition) {
				player.Stats.TopPosition = rank;
			}

			PlayerController playerController = player.Player;
			// Only the first player in list order whose score reaches LeaderScore is marked
			// leader. Once leader is true, every later player is marked not leader, even if their
			// score also qualifies.
			bool isLeader = !leader && player.Stats.Score >= TitleData.Get.ScoreXP.LeaderScore;
			leader |= isLeader;
			player.IsLeader = isLeader;
			
			if (playerController != null) {
				playerController.SetLeader(isLeader, true);
			}
		}
		
		bool myPlayerInList = false;

		for (int i = 0; i < mSlots.Length - 3; i++) {
			if (i < list.Count) {
				LobbyPlayer player = list[i];
				mSlots[i].Name.text = player.Nickname;
				mSlots[i].Score.text = player.Stats.Score.ToString();
				mSlots[i].Position.SetActive(!player.IsLeader);
				mSlots[i].Crown.SetActive(player.IsLeader);
				
				// The entry time is recorded only on the change from outside to inside the rows,
				// so repeated refreshes keep the first entry time.
				if (!myPlayerInList && player == LobbyRoom.Get.MyPlayer) {
					myPlayerInList = true;
					mSlots[i].PlayerBackground.enabled = true;
					if (!player.Stats.InLeaderboard) {
						player.Stats.LastTimeInLeaderboard = Time.timeSinceLevelLoad;
						player.Stats.InLeaderboard = true;
					}
				} else {
					mSlots[i].PlayerBackground.enabled = false;
				}
				
				// In team mode, teammates get sPlayerColors[0] and opponents sPlayerColors[3]; the
				// local player, and everyone outside team mode, stays white.
				if (player != LobbyRoom.Get.MyPlayer && teamMode) {
					if (player.Team == LobbyRoom.Get.MyPlayer.Team) {
						mSlots[i].Name.color = PlayerController.sPlayerColors[0];
					} else {
						mSlots[i].Name.color = PlayerController.sPlayerColors[3];
					}
				} else {
					mSlots[i].Name.color = Color.white;
				}
			}
		}
		
		// The local player has no row here. Any open stretch in the rows is added to
		// TimeInLeaderboard, and the third-last slot shows them with rank IndexOf + 1, which is 0
		// if they are not in the list.
		if (!myPlayerInList && LobbyRoom.Get.MyPlayer != null) {
			LobbyPlayer player = LobbyRoom.Get.MyPlayer;
			if (player.Stats.InLeaderboard) {
				player.Stats.TimeInLeaderboard += Time.timeSinceLevelLoad - player.Stats.LastTimeInLeaderboard;
				player.Stats.InLeaderboard = false;
			}
			LeaderBoardSlot slot = mSlots[mSlots.Length - 3];
			slot.Name.text = player.Nickname;
			slot.Score.text = player.Stats.Score.ToString();
			slot.gameObject.SetActive(true);
			slot.Rank.text = (list.IndexOf(player) + 1).ToString();
		} else {
			mSlots[mSlots.Length - 3].gameObject.SetActive(false);
		}
		
		if (teamMode) {
			int team1Score = 0;
			int team2Score = 0;
			
			// Team 1 is summed apart, and every other team value counts toward the second total.
			for (int i = 0; i < list.Count; i++) {
				LobbyPlayer player = list[i];
				if (player.Team == 1) {
					team1Score += player.Stats.Score;
				} else {
					team2Score += player.Stats.Score;
				}
			}
			
			// Slot Length-2 always holds the higher score, and the local player's team is always
			// the one labelled Blue. If that team leads, it sits on top; if it trails or ties, the
			// top row is labelled Red.
			if ((LobbyRoom.Get.MyPlayer.Team == 1 && team1Score > team2Score) || (LobbyRoom.Get.MyPlayer.Team != 1 && team2Score > team1Score)) {
				mSlots[mSlots.Length - 2].PlayerBackground.color = BlueColor;
				mSlots[mSlots.Length - 1].PlayerBackground.color = RedColor;
				mSlots[mSlots.Length - 2].Name.text = "Blue Team";
				mSlots[mSlots.Length - 1].Name.text = "Red Team";
			} else {
				mSlots[mSlots.Length - 2].PlayerBackground.color = RedColor;
				mSlots[mSlots.Length - 1].PlayerBackground.color = BlueColor;
				mSlots[mSlots.Length - 2].Name.text = "Red Team";
				mSlots[mSlots.Length - 1].Name.text = "Blue Team";
			}
			
			// On a tie, team2's score goes in the top slot; both values are equal then.
			if (team1Score > team2Score) {
				mSlots[mSlots.Length - 2].Score.text = team1Score.ToString();
				mSlots[mSlots.Length - 1].Score.text = team2Score.ToString();
			} else {
				mSlots[mSlots.Length - 2].Score.text = team2Score.ToString();
				mSlots[mSlots.Length - 1].Score.text = team1Score.ToString();
			}
		}
	}
}
