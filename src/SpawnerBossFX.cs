/*
 * Switches on the lights group or the effects group when called.
 */
using UnityEngine;

public class SpawnerBossFX : MonoBehaviour
{
    public GameObject LightsGRP;
    public GameObject FXGRP;

	public void LightsAwake()
    {
        LightsGRP.SetActive(true);
    }

    public void FXAwake()
    {
        FXGRP.SetActive(true);
    }
}
