/*
 * Flies a thrown object on a parabolic arc from the start point to the end point, then spawns a
 * pooled bomb there. Init fixes the distance, arc height and speed, and Update advances along the
 * line while adding the height from GetHeight. A collision mirrors both endpoints so the flight
 * bounces, and Explode hands off to a Bomb or a chained Perk.
 */
using UnityEngine;

public class PerkGrenade : Perk
{
    public float MinDistanceSpeed;
    public float HeightFactor;
    public float Speed;
    public GameObject ExplosionFX;
    public GameObject Bomb;
    public string Sfx;

    private Vector3 mDirection;
    private float mDistance;
    private float mCurrentDistance;
    private Transform mTransform;
    private Vector3 mStartPos;
    private Vector3 mEndPos;
    private float mHeight;
    private PlayerController mPlayer;
    private float mSpeed;

    private void Update()
    {
        mCurrentDistance += Time.deltaTime * mSpeed;
        if (mCurrentDistance > mDistance)
        {
            Explode();
        }
        var currentHeight = GetHeight() * Vector3.up + mCurrentDistance * mDirection;
        mTransform.position = mStartPos + currentHeight;
    }

    private void OnCollisionEnter(Collision collision)
    {
        var contact = collision.contacts[0];
        var normal = contact.normal;
        var contactStart = contact.point - mStartPos;
        float startDist = Vector3.Dot(contactStart, -normal);
        // Mirrors the start point across the plane through the contact point with this normal; the
        // end point is mirrored the same way below, and progress along the path is kept.
        mStartPos = mStartPos - 2 * startDist * normal;

        var contactEnd = contact.point - mEndPos;
        float endDist = Vector3.Dot(contactEnd, normal);
        mEndPos = mEndPos + 2 * endDist * normal;

        mDirection = (mEndPos - mStartPos).normalized;
    }

    public override void Init(PlayerController player, Vector3 startPos, Vector3 endPos)
    {
        mPlayer = player;
        mDirection = (endPos - startPos).normalized;
        mStartPos = startPos;
        mEndPos = endPos;
        mTransform = this.transform;
        mDistance = (endPos - startPos).magnitude;
        mHeight = mDistance * HeightFactor;
        // Speed scales with distance, so throws longer than MinDistanceSpeed take about 1 / Speed
        // seconds; with Speed 2 and MinDistanceSpeed 50, a 100-unit throw flies 0.5 s and a
        // 20-unit throw 0.2 s.
        mSpeed = Speed * Mathf.Max(MinDistanceSpeed, mDistance);
        mCurrentDistance = 0.0f;
        if (!string.IsNullOrEmpty(Sfx))
        {
            Sound.Get.Play3D(Sfx, startPos);
        }
    }

    // f(x) = -4 * h * (x/d)^2 + 4 * h * x/d
    // h = height, d = distance traveled, x = current distance traveld
    private float GetHeight()
    {
        // With x = d/2 the two terms give −h + 2h = h, the peak; at x = 0 and x = d the height is
        // 0.
        return -4.0f * mHeight * mCurrentDistance * mCurrentDistance / (mDistance * mDistance) + 4.0f * mHeight * mCurrentDistance / mDistance;
    }

    private void Explode()
    {
        if (ExplosionFX != null)
        {
            var explosionObj = PoolManager.Get.GetObject(ExplosionFX);
            explosionObj.transform.position = transform.position;
        }
        var bombObj = PoolManager.Get.GetObject(Bomb);
        bombObj.transform.position = transform.position;
        var bomb = bombObj.GetComponent<Bomb>();
        if (bomb)
        {
            bomb.Owner = mPlayer;
            bomb.enabled = true;
        }
        else
        {
            Perk perk = bombObj.GetComponent<Perk>();
            if (perk)
            {
                perk.IsLocal = IsLocal;
                // A chained perk receives the endpoints as left by any bounce, plus the grenade's
                // IsLocal.
                perk.Init(mPlayer, mStartPos, mEndPos);
            }
        }
        PoolManager.Get.Release(gameObject);
    }
}
