/*
 * Runs a companion that stands beside a PlayerController at a sideways offset. It copies the
 * player's leg rotation and running state, and it fires its own weapon while the player fires.
 * Init must be called on each spawn, since it sets the player, the side and the weapon owner. Once
 * Die is called or the player is gone, it plays the jump animation, waits JumpAnimationLength,
 * then shows DeathFx and returns itself to the pool.
 */
using System.Collections;
using UnityEngine;

public class MRTIA : Character
{
	public float Offset;
	public Animator LegsAnimator;
	public Transform Legs;
	public GameObject SpawnFx;
	
	private PlayerController mPlayer;
	private bool mRunning;

	private bool mDead;
	private float mOffset;
	private float JumpAnimationLength = 0.5f;

	protected override void Awake()
	{
		mWeapon = GetComponent<Weapon>();
		// mOffset keeps the inspector value, so each Init can restore the sign even after an
		// earlier Init negated Offset.
		mOffset = Offset;
	}

	protected override void Update()
	{
	}

	private void LateUpdate()
	{
		// A missing player starts the teardown once; mDead stops further coroutines on later
		// frames.
		if (mPlayer == null) {
			if (!mDead) {
				StartCoroutine(DestroyGameObject());
				mDead = true;
			}
			return;
		}

		if (mRunning != mPlayer.IsRunning) {
			mRunning = mPlayer.IsRunning;
			LegsAnimator.SetBool("Run", mRunning);
		}

		Legs.rotation = mPlayer.Legs.rotation;

		Move();

		if (mWeapon.IsReady && mPlayer.IsFiring) {
			int timestamp = PhotonNetwork.ServerTimestamp;
			mWeapon.FireRPC(mWeapon.BulletAnchor.transform.position, transform.forward, timestamp);
		}
	}

	public void Init(int index, PlayerController player)
	{
		Offset = mOffset;
		// Index 0 places the companion on the player's left, since a negative Offset moves it
		// against transform.right.
		if (index == 0) {
			Offset = -Offset;
		}
		mPlayer = player;
		mDead = false;
		mWeapon.SetOwner(mPlayer, false, false);

		LegsAnimator.Play("A_All_Jump");
		
		if (SpawnFx != null) {
			GameObject go = PoolManager.Get.GetObject(SpawnFx);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
	}
	
	public void Die()
	{
		if (mDead) {
			return;
		}
		mDead = true;
		LegsAnimator.Play("A_All_Jump");
			StartCoroutine(DestroyGameObject());
	}

	private IEnumerator DestroyGameObject(){
		yield return new WaitForSeconds(JumpAnimationLength);
		if (DeathFx != null) {
			GameObject go = PoolManager.Get.GetObject(DeathFx);
			go.transform.position = transform.position + (DeathFxOffset * Vector3.up);
		}
		PoolManager.Get.Release(gameObject);
	}
	
	private void Move()
	{
		Vector3 pos = mPlayer.transform.position;
		Vector3 real = pos + Offset * mPlayer.transform.right;
		Vector3 dir = (real - pos).normalized;

		RaycastHit hit;
		// The sphere cast runs from the player toward the side slot. If it hits pathfinding
		// geometry, the companion stands 3 units short of the hit, back toward the player.
		if (Physics.SphereCast(pos, 1f, dir, out hit, Mathf.Abs(Offset), (int)Layers.EnemyPathfind)) {
			real = hit.point - 3 * dir;
		}

		transform.position = real;
		transform.forward = mPlayer.transform.forward;
	}
}
