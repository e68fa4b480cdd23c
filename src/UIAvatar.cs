/*
 * Fills one avatar slot for a friend or party member. The picture comes from the shared
 * Friend.sFriendPictures cache, else is downloaded from the image URL, else is requested from
 * Facebook by id, and the tooltip shows the name without tag. UpdateState then sets the ready
 * check mark, waiting dots and leader badge from the member's flags; a Ready-type slot shows ready
 * state only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIAvatar : MonoBehaviour
{
    public Image Avatar;
    public GameObject WaitingAnim;
    public AvatarType Type;
    public GameObject CheckYes;
    public Sprite DefaultAvatar;
    public Text Tooltip;
    public GameObject LeaderSprite;

    private Friend mFriend;
    public string UserId
    {
        get
        {
            return mFriend.UserId;
        }
    }

    public string FacebookId
    {
        get
        {
            return mFriend.FacebookId;
        }
    }

    /// <summary>
    /// Calling Init again for the same user only copies the IsReady, IsGrouped and Leader flags and
    /// redraws, so the picture is not fetched again.
    /// </summary>
    public void Init(Friend friend)
    {
        if (mFriend != null && friend.UserId == UserId)
        {
            mFriend.IsReady = friend.IsReady;
            mFriend.IsGrouped = friend.IsGrouped;
            mFriend.Leader = friend.Leader;
            UpdateState();
            return;
        }
        mFriend = friend;
        if (Friend.sFriendPictures.ContainsKey(mFriend.UserId))
        {
            Avatar.sprite = Friend.sFriendPictures[mFriend.UserId];
        }
        else if (!string.IsNullOrEmpty(friend.ImageURL))
        {
            Friend.DownloadProfilePicture(Avatar, mFriend.UserId, friend.ImageURL);
        }
        else
        {
            Friend.RequestFacebookProfilePicture(Avatar, mFriend.UserId, mFriend.FacebookId);
        }
        if (Tooltip)
        {
            Tooltip.text = mFriend.NameWithoutTag;
        }
        UpdateState();
    }

    /// <summary>
    /// Init must run again before UserId, FacebookId or UpdateState are used, since they all read
    /// mFriend.
    /// </summary>
    public void Clear()
    {
        mFriend = null;
        if (Type == AvatarType.Ready)
        {
            CheckYes.SetActive(false);
        }
        WaitingAnim.SetActive(false);
    }

    /// <summary>
    /// Returns true only for a Ready-type slot whose member is ready; other slots return false,
    /// show the dots while the member is ungrouped, and show the leader badge when that flag is
    /// set.
    /// </summary>
    public bool UpdateState()
    {
        if (Type == AvatarType.Ready)
        {
            if (mFriend.IsReady)
            {
                CheckYes.SetActive(true);
                WaitingAnim.SetActive(false);
                return true;
            }
            CheckYes.SetActive(false);
            WaitingAnim.SetActive(true);
            return false;
        }

        if (mFriend.IsGrouped)
        {
            WaitingAnim.SetActive(false);
        }
        else
        {
            StartAnimWaiting();
        }
        if (LeaderSprite)
        {
            LeaderSprite.SetActive(mFriend.Leader);
        }
        return false;
    }

    private void StartAnimWaiting()
    {
        WaitingAnim.SetActive(true);
        Animator anim = WaitingAnim.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.Play("A_UI_Dots");
        }

    }
}
