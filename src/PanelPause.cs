/*
 * Plays the pause panel's opening animation each time it is enabled.
 */
using UnityEngine;

public class PanelPause : MonoBehaviour {
	
	public Animator PausePanelAnimator;

	private void OnEnable ()
	{
        PausePanelAnimator.Play("A_UI_OpenPause");
    }
	
	private void Update ()
	{
	}
}
