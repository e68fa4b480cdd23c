/*
 * Shows the title's news once title data has loaded. Start subscribes to the data-loaded event,
 * whose handler requests up to 10 news items, and the callback joins every title and body into one
 * string before the background image is revealed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class News : MonoBehaviour
{
    public Text NewsText;
    public Image BackgroundImage;

    public class TitleNewsItem
    {
        public string Title;
        public string Body;
    }

    void Awake()
    {
        // Hidden until news arrives, so an empty panel never shows a backdrop.
        BackgroundImage.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        TitleData.Get.DataLoaded += Get_DataLoaded;
    }

    private void Get_DataLoaded()
    {
        PlayFabServer.Get.GetTitleNews(10, OnNewsReceived);
    }

    private void OnNewsReceived(List<TitleNewsItem> news)
    {
        string newsText = string.Empty;
        for (int i = 0; i < news.Count; ++i)
        {
            newsText += news[i].Title;
            newsText += "\n";
            newsText += news[i].Body;
            // A blank line separates items; an empty list leaves the text empty but still shows
            // the background.
            newsText += "\n\n";

        }
        NewsText.text = newsText;

        BackgroundImage.enabled = true;
    }
}
