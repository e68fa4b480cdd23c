using UnityEngine;

/// <summary>
/// The glow of an energy projectile: shown while it flies, hidden once it is gone.
/// </summary>
public class EnergyBall : MonoBehaviour
{
    public GameObject Glow;

    public void Init()
    {
        if (Glow != null)
        {
            Glow.SetActive(true);
        }
    }

    public void Clean()
    {
        if (Glow != null)
        {
            Glow.SetActive(false);
        }
    }
}
