/*
 * Drives an elevator spawn point through its Animator. MoveUp shows the elevator renderers and
 * plays the rise, MoveDown plays the descent, and Reset hides the renderers and sends a raised
 * elevator back down. Both moves switch the FX objects on and schedule DisableFX five seconds
 * later.
 */
using UnityEngine;

public class SpawnerElevator : MonoBehaviour
{
    public Transform ElevatorTransform;
    public GameObject[] FX;

    public MeshRenderer ElevatorMeshRenderer;
    public MeshRenderer BaseMeshRenderer;
    public MeshRenderer LeftDoorRenderer;
    public MeshRenderer RightDoorRenderer;
    public MeshRenderer BlackPitRenderer;

    private Animator mAnimator;
    /// <summary>
    /// Set by MoveUp and never cleared here, so Reset plays MoveDown whenever the elevator has
    /// risen at least once.
    /// </summary>
    private bool mIsUp;

    void Awake()
    {
        mAnimator = GetComponent<Animator>();
    }

    public void Reset()
    {
        ElevatorMeshRenderer.enabled = false;
        BaseMeshRenderer.enabled = false;
        LeftDoorRenderer.enabled = false;
        RightDoorRenderer.enabled = false;
        BlackPitRenderer.enabled = false;

        if (mIsUp)
        {
            mAnimator.Play("MoveDown", 0, 0);
        }
    }

    public bool IsAvailable()
    {
        // The elevator counts as free while nothing is parented under its transform.
        return (ElevatorTransform.childCount == 0);
    }

    public void MoveUp()
    {
        ElevatorMeshRenderer.enabled = true;
        BaseMeshRenderer.enabled = true;
        LeftDoorRenderer.enabled = true;
        RightDoorRenderer.enabled = true;
        BlackPitRenderer.enabled = true;

        mAnimator.Play("MoveUp", 0, 0);

        EnableFX();
        Invoke("DisableFX", 5f);
        mIsUp = true;
    }

    public void MoveDown()
    {
        mAnimator.Play("MoveDown", 0, 0);

        EnableFX();
        Invoke("DisableFX", 5);
    }

    private void DisableFX()
    {
        EnableFX(false);
    }

    private void EnableFX(bool enable = true)
    {
        // Cancelling any pending DisableFX first means a new move restarts the five-second window,
        // so an older timer cannot cut it short.
        CancelInvoke("DisableFX");
        
        for (int i = 0; i < FX.Length; i++)
        {
            FX[i].SetActive(enable);
        }
    }
}
