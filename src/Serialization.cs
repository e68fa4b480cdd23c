using UnityEngine;

/// <summary>
/// Objects kept as text in the player's user data.
/// </summary>
public static class Serialization
{
    public static string ObjectToString<T>(T obj)
    {
        return obj == null ? string.Empty : JsonUtility.ToJson(obj);
    }

    public static T StringToObject<T>(string text)
    {
        return JsonUtility.FromJson<T>(text);
    }
}
