/*
 * Fills one leaderboard row: the name up to the first '#', or "guest" when empty, a rank icon or
 * number, and the value, shown as mm:ss for statistics whose name contains "Time".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class UILeaderboardSlot : MonoBehaviour
{
    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public LeaderBoardType Type { get; set; }

    public TextMeshProUGUI Rank;
    public List<GameObject> RankIcon;
    public TextMeshProUGUI PlayerName;
    public TextMeshProUGUI PlayerStatValue;

    private string mUserIdForPic;

    public void Init(PlayerLeaderboardEntry data)
    {
        if (String.IsNullOrEmpty(data.DisplayName))
        {
            PlayerName.text = "guest";
        }
        else
        {
            // "A#B" shows as "A".
            PlayerName.text = data.DisplayName.Split('#')[0];
        }

        SetRankIcon(data.Position + 1);
        if (LeaderboardManager.Get.CurrentStat.Contains("Time"))
        {
            int minutes = Mathf.FloorToInt(data.StatValue / 60F);
            int seconds = Mathf.FloorToInt(data.StatValue - minutes * 60);
            PlayerStatValue.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
        else
        {
            PlayerStatValue.text = data.StatValue.ToString();
        }
    }

    /// <summary>
    /// Ranks from 1 up to the number of icons show an icon and hide the text. With three icons,
    /// rank 2 uses RankIcon[1] and rank 4 shows "4".
    /// </summary>
    private void SetRankIcon(int rank)
    {
        foreach (GameObject go in RankIcon)
        {
            go.SetActive(false);
        }

        if (rank <= RankIcon.Count)
        {
            RankIcon[rank - 1].SetActive(true);
            Rank.enabled = false;
        }
        else
        {
            Rank.enabled = true;
            Rank.text = rank.ToString();
        }
    }
}
