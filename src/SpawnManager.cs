/*
 * Singleton holding the player spawn root and a tutorial reference; SquadInfo pairs a prefab with
 * a count for inspector serialization.
 */
using UnityEngine;

[System.Serializable]
public class SquadInfo
{
    public GameObject Prefab;
    public int Count;
}

public class SpawnManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and null until then.
    /// </summary>
    private static SpawnManager sInstance;

    public static SpawnManager Get
    {
        get { return sInstance; }
    }

    public Transform PlayerSpawnPositions;
    public GameTutorial GameTutorial;

    private void Awake()
    {
        sInstance = this;
    }
}
