/*
 * Enemy variant that kills itself with a 100-damage hit once its target is within ExplodeDistance
 * and, when that distance is positive, plays a looping scream picked from 6 variants. HitPortal
 * rate-limits hits to once every 1 / HitRate seconds; with HitRate 2, that is 0.5 s.
 */
using UnityEngine;

public class KamikazeIA : IAController
{
	public float ExplodeDistance;
	public float HitRate;
	public float HitDamage = 1;
	private float mHitTimer;
	private int mScreamIndex;
	
	private void Start ()
	{
		if (ExplodeDistance > 0)
		{
			// The integer Range excludes its maximum, so the index is 1 to 6.
			mScreamIndex = UnityEngine.Random.Range(1, 7);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		if (mTarget != null && mDistanceToTargetSq < ExplodeDistance * ExplodeDistance)
		{
			// The self-hit goes through Hit, which ignores it while spawning or already dead.
			Hit(null, 100, Vector3.zero);
		}

		if (mHitTimer > 0)
		{
			mHitTimer -= Time.deltaTime;
		}
	}

	protected override void OnDestroy()
	{
		if (ExplodeDistance > 0)
		{
			Sound.Get.StopSound(transform, SoundNames.KAMIKAZE_SCREAM + mScreamIndex + "_loop");
		}
	}

	public bool HitPortal()
	{
		if (mHitTimer > 0)
		{
			return false;
		}
		
		mHitTimer = 1 / HitRate;
		return true;
	}

	protected override void PlayDeathSound()
	{
		if (ExplodeDistance > 0)
		{
			Sound.Get.StopSound(transform, SoundNames.KAMIKAZE_SCREAM + mScreamIndex + "_loop");
			Sound.Get.Play3D(SoundNames.KAMIKAZE_SCREAM + mScreamIndex + "_end", transform.position);
		}
	}

	protected override void SpawnFinished()
	{
		if (ExplodeDistance > 0)
		{
			StartCoroutine(StartScreaming());
		}
	}

	private System.Collections.IEnumerator StartScreaming()
	{
		float wait = UnityEngine.Random.Range(0f, 0.1f);
		yield return new WaitForSeconds(wait);
		Sound.Get.Play3DAndReturnSoundResult (SoundNames.KAMIKAZE_SCREAM + mScreamIndex + "_start", transform, true);
	}
}
