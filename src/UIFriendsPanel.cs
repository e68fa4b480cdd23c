using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The friends panel: with FriendsToggle on, the friends and the players recently played with;
/// off, the friend requests. Each row's button invites a friend to the party, accepts a request
/// or asks a recent player to be a friend. A friend is also asked by name with tag.
/// </summary>
public class UIFriendsPanel : MonoBehaviour
{
    public Toggle FriendsToggle;
    public InputField NewFriendName;
    public Transform Rows;
    public GameObject RowPrefab;

    public bool Initialized { get; private set; }

    private void OnEnable()
    {
        Refresh();
        Initialized = true;
    }

    public void Refresh()
    {
        for (int i = Rows.childCount - 1; i >= 0; i--)
        {
            Destroy(Rows.GetChild(i).gameObject);
        }

        if (FriendsToggle.isOn)
        {
            foreach (Friend friend in PlayerData.Get.Friends)
            {
                AddRow(friend, "Invite", () => SocialManager.Get.InviteFriends(friend));
            }
            foreach (Friend friend in PlayerData.Get.RecentlyPlayed)
            {
                AddRow(friend, "Add", () => SocialManager.Get.RequestFriend(friend.UserId, false));
            }
        }
        else
        {
            foreach (Friend friend in PlayerData.Get.RequestFriends)
            {
                AddRow(friend, "Accept", () => SocialManager.Get.RequestFriend(friend.UserId, false));
            }
        }
    }

    void AddRow(Friend friend, string action, UnityEngine.Events.UnityAction onClick)
    {
        GameObject row = Instantiate(RowPrefab, Rows);
        row.name = friend.NameWithoutTag;
        row.GetComponentInChildren<Text>().text = friend.NameWithoutTag + " (" + friend.State + ")";
        Button button = row.GetComponentInChildren<Button>();
        button.name = action + " " + friend.NameWithoutTag;
        button.onClick.AddListener(onClick);
    }

    /// <summary>
    /// Asks the player of the name typed, with its tag, to be a friend.
    /// </summary>
    public void AddFriendByName()
    {
        if (string.IsNullOrEmpty(NewFriendName.text))
        {
            return;
        }
        SocialManager.Get.RequestFriend(NewFriendName.text, true);
        NewFriendName.text = string.Empty;
    }
}
