/*
 * Sets the assigned label's font style to one of four styles, with one public method per style.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFontSwitcher : MonoBehaviour 
{
	public Text Label;
    
    public void SwitchToNormal()
    {
        Label.fontStyle = FontStyle.Normal;
    }

	public void SwitchToItalic()
	{
		Label.fontStyle = FontStyle.Italic;
	}

	public void SwitchToBold()
	{
        Label.fontStyle = FontStyle.Bold;
	}

	public void SwitchToBoldItalic()
	{
        Label.fontStyle = FontStyle.BoldAndItalic;
	}
}
