using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A toggle of the leaderboard screen choosing the statistic shown, with the text id of its
/// label.
/// </summary>
public class UIToggleArena : MonoBehaviour
{
    public string StatName;
    public string TextId;

    public Toggle ComponentToggle
    {
        get { return GetComponent<Toggle>(); }
    }
}
