/*
 * Button handlers for the settings and social panel. Each link button logs a named analytics UI
 * event and opens an external page through Application.OpenURL. Other handlers toggle fullscreen,
 * alternate the version label, or route a "network,action" string into PlayerData and analytics.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SocialMediaLinks : MonoBehaviour
{
	public void OpenUrl(string url)
	{
		Application.OpenURL(url);
	}

	public void OnClickFeedback()
	{
		AnalyticsEvents.Get.LogUIEvent("GiveUSFeedBack", string.Empty);
		this.OpenUrl("https://forms.example/feedback");
	}

	public void OnClickMiniclip()
	{
		AnalyticsEvents.Get.LogUIEvent("MiniClip", string.Empty);
		this.OpenUrl("http://www.games-portal.example/games/");
	}

	public void OnClickTwitter()
	{
		AnalyticsEvents.Get.LogUIEvent("Twitter", string.Empty);
		this.OpenUrl("https://twitter.example/gamestudio");
	}

	public void OnClickFacebook()
	{
		AnalyticsEvents.Get.LogUIEvent("Facebook", string.Empty);
		this.OpenUrl("https://facebook.example/gamepage/");
	}

	public void OnClickYoutube()
	{
		AnalyticsEvents.Get.LogUIEvent("Youtube", string.Empty);
		this.OpenUrl("https://youtube.example/channel/gamestudio");
	}

	public void OnClickForumSquaddio()
	{
		AnalyticsEvents.Get.LogUIEvent("Forum", string.Empty);
		this.OpenUrl("http://forum.example/forums");
	}

	public void OnClickWikiSquaddio()
	{
		AnalyticsEvents.Get.LogUIEvent("Wiki", string.Empty);
		this.OpenUrl("http://wiki.example/wiki/Game_Wiki");
	}

	public void OnClickFullscreen()
	{
		Screen.fullScreen = !Screen.fullScreen;
		// The event label is chosen from Screen.fullScreen as read right after setting it.
		string eventLabel = (!Screen.fullScreen) ? "FullScreenOff" : "FullScreenOn";
		AnalyticsEvents.Get.LogUIEvent(eventLabel, string.Empty);
	}

	public void OnClickVersion()
	{
		// mBuild starts false, so the first click shows the build number and the next shows the
		// version, alternating after that.
		if (this.mBuild)
		{
			this.Version.text = PlayerData.Get.Version + " © Dorvovio";
		}
		else
		{
			this.Version.text = "Build " + PlayerData.Get.Build + " © Dorvovio";
		}
		this.mBuild = !this.mBuild;
	}

	/// <summary>
	/// Expects "network,action", e.g. "facebook,like". Input without a comma throws when parts[1]
	/// is read.
	/// </summary>
	public void OnClickSocialMediaLinks(string rawArrayString)
	{
		string[] parts = rawArrayString.Split(new char[]
		{
			','
		});
		string network = parts[0];
		string action = parts[1];
		// Debug logging happens only when a Cheats instance exists.
		if (Cheats.Get != null)
		{
			Debug.Log(network + " " + action);
		}
		// Only facebook like and unlike change player state. Every pair, recognised or not, is
		// logged as "SM_" plus the network with the action as label, and parts after the second
		// are ignored.
		if (network == "facebook")
		{
			if (action == "like")
			{
				PlayerData.Get.FacebookLike(true);
			}
			else if (action == "unlike")
			{
				PlayerData.Get.FacebookLike(false);
			}
		}
		AnalyticsEvents.Get.LogUIEvent("SM_" + network, action);
	}

	public Text Version;

	private bool mBuild;
}
