/*
 * Holds two leaderboard result slots; Clear hides both by deactivating their game objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UILeaderboardResult : MonoBehaviour
{

    public UILeaderboardResultSlot FirstSlot;
    public UILeaderboardResultSlot SecondSlot;

    private int mRankPlayer;

    public void Clear()
    {
        FirstSlot.gameObject.SetActive(false);
        SecondSlot.gameObject.SetActive(false);
    }

    private void OnDataReceived(List<string> data)
    {
        if (data == null || data.Count == 0) return;
    }
}
