/*
 * Shows a player's name and picture; the picture comes from Friend's cache, else a download, else
 * a Facebook request.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Who a notice is from: their name and picture.
/// </summary>
public class UIInfo : MonoBehaviour
{
    public Text PlayerName;
    public Image Picture;

    public void Refresh(string playerName, string userId, string facebookId, string imageUrl)
    {
        PlayerName.text = playerName;
        // A cached sprite wins over any imageUrl; Facebook is asked only when imageUrl is null or
        // empty.
        if (Friend.sFriendPictures.ContainsKey(userId))
        {
            Picture.sprite = Friend.sFriendPictures[userId];
        }
        else if (!string.IsNullOrEmpty(imageUrl))
        {
            Friend.DownloadProfilePicture(Picture, userId, imageUrl);
        }
        else
        {
            Friend.RequestFacebookProfilePicture(Picture, userId, facebookId);
        }
    }
}
