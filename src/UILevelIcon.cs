/*
 * Shows either the normal or the earned icon of one tier, never both at once.
 */
using UnityEngine;

public class UILevelIcon : MonoBehaviour
{
    public GameObject IconNormal;
    public GameObject IconEarned;

    public void SetIcon(bool earned)
    {
        if (earned)
        {
            IconNormal.SetActive(false);
            IconEarned.SetActive(true);
        }
        else
        {
            IconNormal.SetActive(true);
            IconEarned.SetActive(false);
        }
    }
}
