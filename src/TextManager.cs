using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the game's texts by id, from the text table Resources/Texts: one "ID=Text" a line, "\n"
/// for a line break. An id that the table lacks is logged and given back as it is.
/// </summary>
public class TextManager
{
    private static TextManager sInstance;
    public static TextManager Get
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new TextManager();
            }
            return sInstance;
        }
    }

    Dictionary<string, string> mTexts = new Dictionary<string, string>();

    TextManager()
    {
        TextAsset table = Resources.Load<TextAsset>("Texts");
        if (table == null)
        {
            Debug.LogError("Text table Resources/Texts not found");
            return;
        }

        foreach (string line in table.text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator > 0 && !line.StartsWith("#"))
            {
                mTexts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
    }

    public string RequestText(string id)
    {
        string text;
        if (mTexts.TryGetValue(id, out text))
        {
            return text;
        }

        Debug.LogWarning("No text for " + id);
        return id;
    }
}
