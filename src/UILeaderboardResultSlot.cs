/*
 * Fills one leaderboard row from a semicolon-separated record whose first three fields are name,
 * user id and level. Init splits the record, starts a Graph API request for the user's profile
 * picture, and shows the rank either as one of the top-three icons or as plain text. The picture
 * arrives later through the request's callback, which sets the sprite only if the image component
 * still exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;

public class UILeaderboardResultSlot : MonoBehaviour
{
    public Text PlayerName;
    public Text Rank;
    public List<GameObject> IconRank;
    public Text Level;
    public Image ProfilePic;
    public Text WaveReached;
    public Text TimeReached;
    public Text Trophies;
    public GameObject UpArrow;
    public GameObject DownArrow;
    
    private long mUserIdForPic;

    public void Init(string data, int rank, bool newRank, bool PVP)
    {
        // At least three fields are needed, or the indexing throws. A second field that isn't a
        // whole number makes long.Parse throw before any picture is requested.
        List<string> splitData = SplitData(data);
        PlayerName.text = splitData[0];
        mUserIdForPic = long.Parse(splitData[1]);
        RequestProfilePicture();
        Level.text = splitData[2];

        // The icons are reset first, as the arrows are below, so an earlier Init does not leave one
        // showing.
        foreach (GameObject icon in IconRank)
        {
            icon.SetActive(false);
        }
        // Ranks 1 to 3 pick IconRank entries 0 to 2, e.g. rank 2 shows IconRank[1], and the number
        // text hides; higher ranks show the number instead.
        if (rank <= 3)
        {
            Rank.gameObject.SetActive(false);
            IconRank[rank - 1].SetActive(true);
        }
        else
        {
            Rank.gameObject.SetActive(true);
            Rank.text = rank.ToString();
        }

        // Both arrows are cleared, then only the up arrow comes back when newRank is set; this
        // method does not show the down arrow.
        DownArrow.SetActive(false);
        UpArrow.SetActive(false);
        if (newRank) UpArrow.SetActive(true);
    }

    private List<string> SplitData(string data)
    {
        List<string> splitData = new List<string>();
        string[] parts = data.Split(new char[] { ';' });

        for (int t = 0; t < parts.Length; t++)
        {
            splitData.Add(parts[t]);
        }

        return splitData;
    }    

    void RequestProfilePicture()
    {
        // The user id goes into the Graph API path for the picture edge.
        FB.API(string.Format("/{0}/picture", mUserIdForPic), HttpMethod.GET, delegate (IGraphResult graphResult)
        {
            if (!string.IsNullOrEmpty(graphResult.Error))
            {
                Debug.Log("could not get photo: " + graphResult.Error);
            }
            else if (graphResult.Texture != null)
            {
                Sprite newSprite = Sprite.Create(graphResult.Texture, new Rect(0, 0, graphResult.Texture.width, graphResult.Texture.height), new Vector2(0, 0));
                // This check covers the image being destroyed before the reply comes back.
                if (ProfilePic) ProfilePic.sprite = newSprite;
            }
        });
    }
}
