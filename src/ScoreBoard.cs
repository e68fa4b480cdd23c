/*
 * Fills a lobby scoreboard from LobbyRoom's player list, using one ScoreBoardSlot per child
 * transform. Start collects the slots, subscribes to RoomUpdated and runs the handler once. Each
 * room update shows as many slots as there are players, resets the name colours, then calls
 * Refresh to write nickname, score, kills and deaths. The name colour marks teammates versus
 * opponents in team mode, or the local player otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreBoard : MonoBehaviour
{
    ScoreBoardSlot[] mSlots;

    public GameObject RowFriend;
    public Color MyColor;

    void Start()
    {
        // Slots are gathered once in Start, so children added later are not tracked.
        mSlots = new ScoreBoardSlot[transform.childCount];
        for (int i = 0; i < transform.childCount; ++i)
        {
            mSlots[i] = transform.GetChild(i).GetComponent<ScoreBoardSlot>();
        }

        LobbyRoom.Get.RoomUpdated += LobbyRoom_RoomUpdated;
        LobbyRoom_RoomUpdated();
    }

    private void OnDestroy()
    {
        LobbyRoom.Get.RoomUpdated -= LobbyRoom_RoomUpdated;
    }

    private void LobbyRoom_RoomUpdated()
    {
        int countPlayer = LobbyRoom.Get.Players.Count;
        for (int i = 0; i < mSlots.Length; ++i)
        {
            // Slots beyond the player count are hidden, and players beyond the slot count get no
            // row.
            mSlots[i].gameObject.SetActive(i < countPlayer);
            mSlots[i].Name.color = Color.white;
        }
        Refresh();
    }

    public void Refresh()
    {
        List<LobbyPlayer> players = LobbyRoom.Get.Players;
    
        for (int i = 0; i < mSlots.Length; ++i)
        {
            if (i < players.Count)
            {
                LobbyPlayer player = players[i];
    
                mSlots[i].Name.text = player.Nickname;
                mSlots[i].Score.text = player.Stats.Score.ToString();
                mSlots[i].Kills.text = player.Stats.TotalKills.ToString();
                mSlots[i].Deaths.text = player.Stats.Deaths.ToString();
    
                if (MenuManager.Get.TeamMode)
                {
                    if (player.Team == LobbyRoom.Get.MyPlayer.Team)
                    {
                        // Teammates, including the local player, use the first player colour and
                        // opponents use the fourth.
                        mSlots[i].Name.color = PlayerController.sPlayerColors[0];
                    }
                    else
                    {
                        mSlots[i].Name.color = PlayerController.sPlayerColors[3];
                    }
                }
                else
                {
                    if (player == LobbyRoom.Get.MyPlayer)
                    {                    
                        mSlots[i].Name.color = MyColor;
                    }
                    else
                    {
                        mSlots[i].Name.color = Color.white;
                    }
                }
                // RowFriend is hidden whenever at least one slot is filled.
                RowFriend.SetActive(false);
            }
        }
    }
}
