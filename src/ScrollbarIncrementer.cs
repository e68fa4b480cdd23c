/*
 * Button handlers that move a Scrollbar's value by Step within 0 to 1. Each disables its own
 * button when the value reaches its end and re-enables the paired button for the other direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
    
[RequireComponent(typeof(Button))]
public class ScrollbarIncrementer : MonoBehaviour 
{
    public Scrollbar Target;
    public Button TheOtherButton;
    public float Step = 0.1f;

    
    public void Increment()
    {
        if (Target == null || TheOtherButton == null)
            throw new Exception("Setup ScrollbarIncrementer first!");

        Target.value = Mathf.Clamp(Target.value + Step, 0.0f, 1.0f);

        // From 0.95 with Step 0.1, the value clamps to 1 and this button is disabled until
        // Decrement re-enables it.
        GetComponent<Button>().interactable = Target.value != 1.0f;
        TheOtherButton.interactable = true;
    }

    public void Decrement()
    {
        if (Target == null || TheOtherButton == null)
            throw new Exception("Setup ScrollbarIncrementer first!");

        Target.value = Mathf.Clamp(Target.value - Step, 0.0f, 1.0f);

        GetComponent<Button>().interactable = Target.value != 0.0f;
        TheOtherButton.interactable = true;
    }
}
