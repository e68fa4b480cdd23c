/*
 * Triggers a tank's visual effects. Pooled impact and charge-smoke effects are spawned at the tank
 * or on its tread anchors. Looping smoke and phase-switch objects are turned on and off in place.
 * The loop smoke's emission is dropped by playing an animator state.
 */
using UnityEngine;

public class TankFX : MonoBehaviour
{

    #region Members

    public GameObject BlackTireFX;
    public GameObject PhaseSwitchFX;
    public GameObject GroundImpactFX;
    public GameObject PrepChargeSmokeFX;
    public GameObject RightLoopChargeSmokeFX;
    public GameObject LeftLoopChargeSmokeFX;
    public Animator RightLoopChargeSmoke;
    public Animator LeftLoopChargeSmoke;
    public Transform LeftThreadAnchor;
    public Transform RightThreadAnchor;

    #endregion


    public void GroundImpact()
    {
        if (GroundImpactFX != null)
        {
            var fx = PoolManager.Get.GetObject(GroundImpactFX);
            fx.transform.position = transform.position;
        }
    }


    public void PrepChargeSmoke()
    {
        if (PrepChargeSmokeFX != null)
        {
            var fx = PoolManager.Get.GetObject(PrepChargeSmokeFX);
            // Each copy is parented to an anchor and its local transform is reset, so it sits on
            // the anchor and follows it; a second copy goes to the other anchor.
            fx.transform.parent = LeftThreadAnchor;
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localRotation = Quaternion.identity;
            // A local scale of one makes the effect take on the anchor's own scale.
            fx.transform.localScale = Vector3.one;
            fx = PoolManager.Get.GetObject(PrepChargeSmokeFX);
            fx.transform.parent = RightThreadAnchor;
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.localScale = Vector3.one;
        }
    }


    public void LoopChargeSmokeON()
    {
        RightLoopChargeSmokeFX.SetActive(true);
        LeftLoopChargeSmokeFX.SetActive(true);
    }

    public void LoopChargeSmokeEmissionto0()
    {
        // The state is played by name, so both animator controllers need a state with exactly this
        // name.
        RightLoopChargeSmoke.Play("A_FX_TankEmission000");
        LeftLoopChargeSmoke.Play("A_FX_TankEmission000");
    }

    public void LoopChargeSmokeOFF()
    {

        // Turning the loop objects off stops them at once, where the emission state above stops
        // their emission.
        RightLoopChargeSmokeFX.SetActive(false);
        LeftLoopChargeSmokeFX.SetActive(false);

    }


    public void PhaseSwitchON()
    {
        PhaseSwitchFX.SetActive(true);
    }

    public void PhaseSwitchOFF()
    {
        PhaseSwitchFX.SetActive(false);
    }
}
