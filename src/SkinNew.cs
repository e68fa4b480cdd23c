/*
 * Component holding one reference: the object that marks a skin as new.
 */
using UnityEngine;

public class SkinNew : MonoBehaviour
{
	public GameObject IsNew;
}
