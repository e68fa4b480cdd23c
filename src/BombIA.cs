/*
 * Drives an enemy that lobs bombs at its target. Out of firing range it runs toward the target; in
 * range it backs away when the target is too close, and otherwise stands still facing it. Fire
 * throws a pooled projectile upward and forward. While the weapon reloads, a coroutine hides the
 * bomb held in hand.
 */
using UnityEngine;
using System.Collections;


public class BombIA : FiringIA
{
	#region Members
	public float GoBackwardsDistance;
	public float ProjectileRightOffset;
	public float ProjectileForwardOffset;
	public GameObject BombInHand;
	#endregion


	#region MonoBehaviour callbacks
	protected override void Update()
    {
		base.Update();
    }
	#endregion


	#region Coroutines

	private IEnumerator ReactivateBomb()
	{
		BombInHand.SetActive(false);
		// The hand bomb stays hidden for two thirds of the fire period; a 1.5 s period hides it
		// for 1 s.
		yield return new WaitForSeconds(2.0f * mWeapon.GetFirePeriod() / 3.0f);
		BombInHand.SetActive(true);
	}

	#endregion


	#region Movements

	protected override void UpdatePosition()
	{
        if (!IsInFiringRange)
		{
			Move(GetDirection(this.mTarget.position, !this.CanSeeTarget), true);
			this.Run(true);
		}
		else
		{
			float xPos = transform.position.x - mTarget.position.x, zPos = transform.position.z - mTarget.position.z;
			// Together the two tests mean |dx| + |dz| < GoBackwardsDistance, a diamond around the
			// target. With distance 10, dx 6 and dz 3 give 9 and back away; dx 6 and dz 5 give 11
			// and stand.
			var goBack = Mathf.Abs(xPos + zPos) < GoBackwardsDistance && Mathf.Abs(xPos - zPos) < GoBackwardsDistance;

			if (goBack)
			{
				Move(-GetDirection(this.mTarget.position, !this.CanSeeTarget), false);
				this.Run(true);
				mTargetRotation = Quaternion.LookRotation(this.mTarget.position - transform.position);
			}
			else
			{
				mTargetRotation = Quaternion.LookRotation(this.mTarget.position - transform.position);
				Move(Vector3.zero, false);
				this.Run(false);
			}
		}
	}

	protected override void Fire(Transform target = null)
	{
		LaunchBomb();
	}


    protected void LaunchBomb()
    {
        // An inactive object cannot start the coroutine below, so the throw is skipped.
        if (!gameObject.activeSelf)
            return;

        mWeapon.SetFireTime();
		StartCoroutine(ReactivateBomb());
		Vector3 fireDirection = transform.forward;
		fireDirection.Normalize();
		// With a level forward vector, adding up and normalizing aims the throw 45 degrees upward.
		fireDirection = (fireDirection + Vector3.up).normalized;
	    var p = PoolManager.Get.GetObject(mWeapon.Projectile);
        // The spawn point starts 10 units along the throw direction, then adds the starting height
        // and the forward and right offsets.
        p.transform.localPosition = transform.position + 10.0f * fireDirection + ProjectileStartingHeight * Vector3.up + ProjectileForwardOffset * transform.forward + ProjectileRightOffset * transform.right;
        p.GetComponent<Rigidbody>().velocity = mWeapon.Config.Speed * fireDirection;
    }

	#endregion
}
