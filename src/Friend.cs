using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Another player as the social screens show them: a friend, a request, a party member or someone
/// recently played with. Nickname carries a "#1234" tag; State follows their chat status.
/// </summary>
public class Friend
{
    /// <summary>
    /// Profile pictures already fetched, by user id.
    /// </summary>
    public static Dictionary<string, Sprite> sFriendPictures = new Dictionary<string, Sprite>();

    public string UserId;
    public string FacebookId;
    public string ImageURL;
    public string Nickname;
    public int Level;
    public FriendState State;

    public bool IsGrouped;
    public bool IsReady;
    public bool Leader;

    public string RoomName;
    public CloudRegionCode Region;
    public int SceneIndex;
    public int Mode;
    public int Team;

    public Friend(string userId, string facebookId, string imageUrl, string nickname)
    {
        UserId = userId;
        FacebookId = facebookId;
        ImageURL = imageUrl;
        Nickname = nickname;
    }

    public string NameWithoutTag
    {
        get { return string.IsNullOrEmpty(Nickname) ? string.Empty : Nickname.Split('#')[0]; }
    }

    /// <summary>
    /// Shows the picture at url in image, once it has come, and keeps it for the user.
    /// </summary>
    public static void DownloadProfilePicture(Image image, string userId, string url)
    {
        if (string.IsNullOrEmpty(url) || SocialManager.Get == null)
        {
            return;
        }
        SocialManager.Get.StartCoroutine(Download(image, userId, url));
    }

    static IEnumerator Download(Image image, string userId, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = new Texture2D(50, 50);
            Show(image, userId, texture);
        }
    }

    /// <summary>
    /// Asks Facebook for the user's picture and shows it in image.
    /// </summary>
    public static void RequestFacebookProfilePicture(Image image, string userId, string facebookId)
    {
        if (string.IsNullOrEmpty(facebookId) || !FB.IsLoggedIn)
        {
            return;
        }
        FB.API(string.Format("/{0}/picture", facebookId), HttpMethod.GET, delegate (IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
            {
                Show(image, userId, result.Texture);
            }
        });
    }

    static void Show(Image image, string userId, Texture2D texture)
    {
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        sFriendPictures[userId] = sprite;
        if (image != null)
        {
            image.sprite = sprite;
        }
    }
}
