/*
 * Requests up to 100 leaderboard rows, starting at 0, for the current statistic and fills the grid
 * with pooled slots when they arrive. The handler unsubscribes after one reply and builds nothing
 * if the leaderboard menu is no longer open. The layout components are switched on for one frame
 * to place the new rows, then switched off again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILeaderboardGrid : MonoBehaviour
{
    public Transform Grid;
    public GameObject WaitingMaskGrid;
    public GameObject PrefabSlotPVP;

    private bool mOnlyFriend;

    public void SetGrid(int arena, bool onlyFriend)
    {
        // Removing before adding leaves exactly one subscription, however often SetGrid is called.
        PlayFabServer.Get.LeaderboardUpdated -= OnDataReceived;
        PlayFabServer.Get.LeaderboardUpdated += OnDataReceived;
        // The last argument is 1 for friends only and 0 for everyone.
        PlayFabServer.Get.GetLeaderboard(PlayerData.Get.UserId, LeaderboardManager.Get.CurrentStat, 0, 100, onlyFriend ? 1 : 0);

        mOnlyFriend = onlyFriend;

        Clear();
        WaitingMaskGrid.SetActive(true);

    }
    public void Clear()
    {
        // Going backwards keeps the remaining indices valid if Release takes a child out of Grid.
        for (int i = Grid.childCount - 1; i >= 0; --i)
        {
            PoolManager.Get.Release(Grid.GetChild(i).gameObject);
        }
    }

    private void OnDataReceived(List<UILeaderboardSlot.PlayerLeaderboardEntry> datas)
    {
        Clear();
        PlayFabServer.Get.LeaderboardUpdated -= OnDataReceived;

        // If the player has left the menu, the grid stays empty.
        if (MenuManager.Get.CurrentMenu != MenuManager.MenuType.Leaderboards)
        {
            return;
        }

        Grid.GetComponent<VerticalLayoutGroup>().enabled = true;
        Grid.GetComponent<ContentSizeFitter>().enabled = true;




        int currentNumberChild = Grid.childCount;

        for (int i = 0; i < datas.Count; ++i)
        {
            GameObject go;

            go = PoolManager.Get.GetObject(PrefabSlotPVP);
            go.transform.SetParent(Grid);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

             UILeaderboardSlot slotPVP = go.GetComponent<UILeaderboardSlot>();
             slotPVP.Init(datas[i]);

        }

         LeaderboardManager.Get.Mask.SetActive(false);

        StartCoroutine(WaitForFrame());
    }

    /// <summary>
    /// One frame lets the layout place the new rows; it is then switched off so they are not laid
    /// out again.
    /// </summary>
    private IEnumerator WaitForFrame()
    {
        yield return null;

        Grid.GetComponent<VerticalLayoutGroup>().enabled = false;
        Grid.GetComponent<ContentSizeFitter>().enabled = false;
    }
}
