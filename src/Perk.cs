/*
 * Base for perks; Init does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class Perk : MonoBehaviour
{
    public bool IsLocal { get; set; }
    public virtual void Init(PlayerController player, Vector3 startPos, Vector3 endPos) { }
}
