using UnityEngine;

/// <summary>
/// The match camera rig, on the main camera: it follows Target from Offset and shakes while
/// shakeTime lasts. SwitchToGame turns the match camera on or off.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
    public Transform Target;
    public Vector3 Offset = new Vector3(0, 150, -100);
    public float FollowSpeed = 5f;
    public float ShakeAmount = 2f;
    public float shakeTime;

    private Camera mCamera;

    private static FollowPlayer sInstance;
    public static FollowPlayer Get
    {
        get { return sInstance; }
    }

    private void Awake()
    {
        sInstance = this;
        mCamera = GetComponent<Camera>();
    }

    public void SwitchToGame(bool game)
    {
        if (mCamera != null)
        {
            mCamera.enabled = game;
        }
        if (!game)
        {
            Target = null;
        }
    }

    private void LateUpdate()
    {
        Vector3 position = transform.position;
        if (Target != null)
        {
            position = Vector3.Lerp(position, Target.position + Offset, FollowSpeed * Time.deltaTime);
            transform.LookAt(Target.position);
        }

        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            position += ShakeAmount * Random.insideUnitSphere;
        }

        transform.position = position;
    }
}
