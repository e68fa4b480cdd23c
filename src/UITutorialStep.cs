/*
 * Holds references to one tutorial step's number, description and check box image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UITutorialStep : MonoBehaviour
{
    public TextMeshProUGUI Number;
    public TextMeshProUGUI Description;

    public Image CheckBox;
}
