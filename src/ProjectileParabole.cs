/*
 * Flies a fixed arc computed from the start point each frame, so the base class's terrain distance
 * limit is never checked.
 */
using UnityEngine;

public class ProjectileParabole : Projectile
{
    public float Height;
    private float mHeight;
    private float mDistance;
    private Vector3 mStartPos;

    public override void Init(Vector3 direction)
    {
        base.Init(direction);
        mStartPos = transform.position;
    }

    protected override void UpdatePosition(float addTime)
    {
        transform.localPosition = mStartPos + (addTime + mLifeTimer) * Speed * mDirection + GetHeight() * Vector3.up;
    }

    protected override float GetHeight()
    {
        // Equals 4H(t/L)(1 − t/L): zero at launch and at LifeTime, with a peak of Height halfway.
        // Example: Height 5, LifeTime 2 and t 1 give 5.
        return - 4.0f * Height * mLifeTimer * mLifeTimer / (LifeTime * LifeTime) + 4.0f * Height * mLifeTimer / LifeTime;
    }
}
