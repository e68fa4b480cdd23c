using UnityEngine;

/// <summary>
/// An enemy with a weapon: once its target is in sight and within FiringRange, it stops and
/// fires whenever the weapon is ready; otherwise it chases like any enemy.
/// </summary>
public class FiringIA : IAController
{
    public float FiringRange = 120f;
    public float ProjectileStartingHeight = 10f;

    public bool IsInFiringRange
    {
        get { return mTarget != null && CanSeeTarget && mDistanceToTargetSq < FiringRange * FiringRange; }
    }

    protected override void Awake()
    {
        base.Awake();
        mWeapon = GetComponentInChildren<Weapon>();
        mWeapon.SetOwner(this, true, false);
    }

    protected override void Update()
    {
        base.Update();

        if (mLateUpdate && IsInFiringRange && mWeapon.IsReady)
        {
            Fire(mTarget);
        }
    }

    protected virtual void Fire(Transform target = null)
    {
        Vector3 direction = target.position - transform.position;
        direction.y = 0;
        mWeapon.FireRPC(transform.position + ProjectileStartingHeight * Vector3.up, direction.normalized, PhotonNetwork.ServerTimestamp);
    }

    protected override void UpdatePosition()
    {
        if (!IsInFiringRange)
        {
            base.UpdatePosition();
            return;
        }

        mTargetRotation = Quaternion.LookRotation(mTarget.position - transform.position);
        Move(Vector3.zero, false);
        Run(false);
    }
}
