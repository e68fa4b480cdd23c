using UnityEngine;

/// <summary>
/// The local save: the cookie kept in PlayerPrefs, and the hash that signs room links.
/// </summary>
public static class DataAccess
{
    const string COOKIE_KEY = "Cookie";

    /// <summary>
    /// Appended to what a room link hashes, so that a link cannot be forged without it.
    /// </summary>
    public static string PrivateKey = "5E1D-arena-link";

    public static PlayerData.CookieData LoadCookie()
    {
        PlayerData.CookieData cookie = JsonUtility.FromJson<PlayerData.CookieData>(PlayerPrefs.GetString(COOKIE_KEY));
        return cookie ?? new PlayerData.CookieData();
    }

    public static void SaveCookie(PlayerData.CookieData cookie)
    {
        PlayerPrefs.SetString(COOKIE_KEY, JsonUtility.ToJson(cookie));
        PlayerPrefs.Save();
    }

    public static string Md5Sum(string text)
    {
        return Utils.Md5Sum(text);
    }
}
