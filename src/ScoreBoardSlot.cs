/*
 * Holds the four text fields that ScoreBoard fills for one player row.
 */
using UnityEngine;
using TMPro;
public class ScoreBoardSlot : MonoBehaviour
{
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Score;
    public TextMeshProUGUI Kills;
    public TextMeshProUGUI Deaths;

}
