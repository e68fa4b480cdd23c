/*
 * Runs one networked enemy: it reads its spawner and spawn slot from the Photon instantiation
 * data, reparents itself under that spawner, and copies that are not owned ask the master client
 * for state through AskForSync and Sync. Each frame, Update counts down the spawn and sleep
 * phases, picks the closest player and tests line of sight on every client. It sets mLateUpdate
 * only for the owner, so only the owner moves the body in LateUpdate. LateUpdate either chases
 * through GetDirection and Pathfind or wanders around the spawn slot. UpdateConstraints freezes
 * the rigidbody while the enemy sleeps, spawns or is not owned.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAController : Character
{
	/// <summary>
	/// Backing values run 0 (Low) to 4 (Boss); here the rank is only stored in Rank.
	/// </summary>
	public enum NMIRank: int
	{
		Low,
		Med,
		Heavy,
		Elite,
		Boss
	}

	/// <summary>
	/// Serves as the sphere-cast radius in CheckIfCanSeeTarget and as the distance limit given to
	/// the obstruction test in GetFarthestTarget.
	/// </summary>
	protected const float SPHERE_RADIUS = 3;
	/// <summary>
	/// Seconds Flee keeps a direction before it searches for a new one.
	/// </summary>
	protected const float FLEE_TIMER = 0.5f;

	public int Score;

	public Animator Animator;
	public GameObject SleepingFx;
	public Vector3 SleepingFxOffset;
	public GameObject SpawnFX;

	public IABehavior IA;

	public bool Log;
	public NMIRank Rank;

	public bool CanSeeTarget { get; private set; }
	public bool IsGoingToNexus { get; private set; }
	
	protected static int SEARCH_DEPTH = 2;
	protected static float STEP = 30f;
	/// <summary>
	/// STEP / √2 ≈ 21.21, so a diagonal step (21.21, 21.21) is also 30 units long, the same as a
	/// straight step.
	/// </summary>
	protected static float DIAGONAL_STEP = STEP / Mathf.Sqrt(2);
	/// <summary>
	/// After a player is found, UpdateTarget skips new selections for this many seconds.
	/// </summary>
	protected static float MIN_TARGET_CHANGE_TIME = 0.5f;
	protected static float SPAWN_TIME = 3f;

	/// <summary>
	/// While this is positive, Update only counts down, hits and collisions are ignored, and the
	/// position stays frozen; it is set remotely by Sync.
	/// </summary>
	protected float mSpawnTimer;

	protected PlayerController mPlayer;
	/// <summary>
	/// Squared distances let the code compare against squared thresholds without a square root;
	/// they are refreshed only when UpdateTarget reselects.
	/// </summary>
	protected float mDistanceToPlayerSq;
	protected float mDistanceToTargetSq;
	protected float mDistanceToPortalSq;
	protected bool mRunning;
	protected bool mIsMine;
	protected float mTargetChangedTimer;
	/// <summary>
	/// True at once on the owner; on other clients it becomes true in Sync, and until then Update
	/// and collisions do nothing.
	/// </summary>
	protected bool mSynced;
	protected float mFleeTimer;
	protected Vector3 mFleeDirection;
	protected Vector3 mLastPos;
	protected Transform mTarget;
	protected GameObject mSleepingFX;
	/// <summary>
	/// Held in PhotonNetwork.time, so every client ends the sleep at the same network moment.
	/// </summary>
	protected double mSleepEndTime;
	protected bool mSleeping;
	protected float mLastHitTime;

	protected Vector3 mStartWanderPos;

	protected int mSpawnerIndex;
	protected int mSpawnPosIndex;

	public float IdleMoveSpeed = 10f;
	public float RotationSpeed = 10f;
	public float IdleChangeDirectionPeriod = 1f;
	/// <summary>
	/// Waypoints are read from index mCurrentIndex, which each rebuild resets to 1, so entry 0 is
	/// never steered to.
	/// </summary>
	private List<Vector3> mPath = new List<Vector3>();

	private int mCurrentIndex = 0;
	private Vector3 mPreviousTargetPos;
	private Vector3 mPreviousDirection;
	private float mIdleTimer = 0;
	/// <summary>
	/// Set when visibility flips or after a direct-mode call, so the next pathfinding call rebuilds
	/// the path.
	/// </summary>
	private bool mNeedToRecomputePath = false;
	public int DetectionDistance = 240;

	public float CollisionDamage = 1;
	/// <summary>
	/// Cleared at the start of each Update and set only when every gate passes and this client owns
	/// the view.
	/// </summary>
	protected bool mLateUpdate;

	protected override void Awake()
	{
		base.Awake();

		mPreviousDirection = transform.forward;
		// SpawnSquad passes { spawner sibling index, spawn position index } as instantiation data,
		// so both casts read ints.
		mSpawnerIndex = (int)MyPhotonView.instantiationData[0];
		mSpawnPosIndex = (int)MyPhotonView.instantiationData[1];
		IASpawner spawner = IASpawner.GetSpawner(mSpawnerIndex);
		spawner.Register(this);
		mStartWanderPos = spawner.SpawnPositions.GetChild(mSpawnPosIndex).position;

		// A remote copy can't know the spawn timer or run state, so it asks the master client; the
		// owner already holds them.
		if (MyPhotonView.isMine == false)
		{
			MyPhotonView.RPC("AskForSync", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
		}
		else
		{
			mSynced = true;
		}

		UpdateConstraints();
		mTargetRotation = transform.rotation;

		transform.GetChild(0).gameObject.SetActive(true);

		// The health bar stays hidden until the first hit, when Hit turns it on.
		if (LifeIngame != null)
		{
			LifeIngame.gameObject.SetActive(false);
		}
	}

	protected override void Update()
	{
		base.Update();

		// Every client checks this against network time, so sleep ends everywhere without another
		// RPC.
		if (mSleeping && PhotonNetwork.time > mSleepEndTime)
		{
			EndSleep();
		}

		mLateUpdate = false;
		if (Game.Get.State == Game.GameState.GameOver)
		{
			mRigidBody.velocity = Vector3.zero;
			// Disabling the component stops both Update and LateUpdate for good.
			enabled = false;
			return;
		}

		// Ownership of the view can change at runtime; the constraints follow it.
		if (MyPhotonView.isMine != mIsMine)
		{
			UpdateConstraints();
		}

		if (mSpawnTimer > 0)
		{
			mSpawnTimer -= Time.deltaTime;
			if (mSpawnTimer <= 0)
			{
				// On the frame the countdown crosses zero, colliders are switched back, the
				// constraints are refreshed so the owner can move, and subclasses get
				// SpawnFinished; movement starts on the next frame.
				DisableColliders(false);

				UpdateConstraints();
				SpawnFinished();
			}
			return;
		}

		if (Stunned || !mSynced)
		{
			return;
		}

		// Targeting and visibility run on every client, so CanSeeTarget is current everywhere,
		// even where the enemy is not driven.
		UpdateTarget();
		CheckIfCanSeeTarget();

		if (!MyPhotonView.isMine)
		{
			return;
		}

		mLateUpdate = true;
	}

	protected virtual void SpawnFinished()
	{

	}

	protected virtual void LateUpdate()
	{
		if (mSleeping)
		{
			if (mSleepingFX != null)
			{
				mSleepingFX.transform.position = transform.position + SleepingFxOffset;
			}
			return;
		}

		if (!mLateUpdate)
		{
			return;
		}

		transform.rotation = Quaternion.Lerp(transform.rotation, mTargetRotation, RotationSpeed * Time.deltaTime);
		// A target is chased while within √2 × DetectionDistance, since the squared limit is 2·D²;
		// with D = 240 that is about 339 units. Beyond that, or with no target, the enemy wanders.
		if (mTarget == null || mDistanceToTargetSq > 2 * DetectionDistance * DetectionDistance)
		{
			Wander();
		}
		else
		{
			UpdatePosition();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected virtual void OnCollisionEnter(Collision collision)
	{
		if (!mSynced || mSpawnTimer > 0)
		{
			return;
		}

		// The timestamp is stamped before the player check, so any collision, even with a wall,
		// starts the cooldown.
		if (Time.timeSinceLevelLoad - mLastHitTime < COLLISION_PERIOD)
		{
			return;
		}
		mLastHitTime = Time.timeSinceLevelLoad;

		PlayerController player = collision.gameObject.GetComponent<PlayerController>();
		// Only the client that owns the player applies the exchange, so one contact counts once:
		// the enemy takes 1 damage and the player takes CollisionDamage.
		if (player != null && !player.IsInvincible && player.MyPhotonView.isMine)
		{
			if (HP > 0)
			{
				Hit(null, 1, Vector3.zero);
			}
			if (player.HP > 0)
			{
				player.Hit(this, CollisionDamage, Vector3.zero);
			}
		}
	}

	public override void Sleep(float sleepDuration)
	{
		// The end time goes out as an absolute network time, and StartSleep runs on all clients,
		// the sender included.
		MyPhotonView.RPC ("StartSleep", PhotonTargets.All, PhotonNetwork.time + sleepDuration);
	}

	public virtual Vector3 GetRaycastStartPos()
	{
		return transform.position;
	}

	private void UpdateTarget()
	{
		if (mTargetChangedTimer > 0)
		{
			mTargetChangedTimer -= Time.deltaTime;
			return;
		}

		// mTarget and mPlayer are cleared on every reselection and set again only if the checks
		// below pass.
		Transform previousTarget = mTarget;

		PlayerController playerTarget = Game.Get.GetClosestPlayer(transform.position);
		mPlayer = null;
		mTarget = null;

		Transform target = null;
		if (playerTarget != null)
		{
			target = playerTarget.transform;
			mPlayer = playerTarget;
			mDistanceToPlayerSq = (transform.position - mPlayer.transform.position).sqrMagnitude;
			mDistanceToTargetSq = mDistanceToPlayerSq;
			mTargetChangedTimer = MIN_TARGET_CHANGE_TIME;
		}


		if (target != null && IA == default(IABehavior))
		{
			// A player already targeted is kept up to √2·D, while a new one must come within D.
			// With D = 240, a player 300 units away gives 90000 against 115200, so a current
			// target is kept and a new one is not taken.
			if ((previousTarget == target && mDistanceToPlayerSq < 2 * DetectionDistance * DetectionDistance) || mDistanceToPlayerSq < DetectionDistance * DetectionDistance)
			{
				mTarget = target;
			}
		}
	}

	public static Vector3 GetRandomDirection()
	{
		// Gives a unit vector in the XZ plane with y = 0.
		Vector3 result = Vector3.zero;
		float angle = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
		result.x = Mathf.Cos(angle);
		result.z = Mathf.Sin(angle);
		return result;
	}

	public override void Hit(Character attacker, float damage, Vector3 bump, float stun = 0f)
	{
		// Damage is ignored once the enemy is dead and during the spawn phase.
		if (HP <= 0)
		{
			return;
		}

		if (mSpawnTimer > 0)
		{
			return;
		}

		// Adds the raw damage argument to the global counter before base.Hit applies it.
		GameData.Get.DamageCount += damage;

		base.Hit(attacker, damage, bump, stun);

		if (LifeIngame != null)
		{
			if (LifeIngame.gameObject.activeSelf == false)
			{
				LifeIngame.gameObject.SetActive(true);
			}

			LifeIngame.SetHP(HP, mCurrentMaxHp);
		}

		// Kill statistics are recorded only when the local player deals the killing hit; names
		// drop the "(Clone)" suffix Unity adds to instantiated objects.
		if (attacker != null && Game.Get.MyPlayer == attacker)
		{
			if (HP <= 0)
			{
				string enemyName = gameObject.name.Replace("(Clone)", string.Empty);
				GameData.Get.AddValueSpecificEnemy(enemyName);
				GameData.Get.AddValueSpecificWeapon(enemyName, Game.Get.MyPlayer.Weapon.name.Replace("(Clone)", string.Empty));
				GameData.Get.AddValueSpecificSkin(enemyName, SkinsManager.Get.Skins[PlayerData.Get.MyUserData.Skin].Name);
			}
		}
	}

	[PunRPC]
	public void AskForSync(int playerId)
	{
		// Only the owner answers, and the reply goes to the requesting player alone, carrying its
		// run state and remaining spawn timer.
		if (!MyPhotonView.isMine)
		{
			return;
		}

		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			PhotonPlayer p = PhotonNetwork.playerList[i];
			if (p.ID == playerId)
			{
				MyPhotonView.RPC("Sync", p, mRunning, mSpawnTimer);
			}
		}
	}

	[PunRPC]
	public void Sync(bool run, float spawnTimer)
	{
		// The remaining spawn time then counts down locally on this client.
		mSpawnTimer = spawnTimer;
		transform.GetChild(0).gameObject.SetActive(true);

		mSynced = true;
		Run(run);
	}

	public override void Kill(string powerUpToDrop)
	{
		// Ending sleep first releases the sleep effect and restores the constraints before
		// base.Kill.
		if (mSleeping)
		{
			EndSleep();
		}

		base.Kill(powerUpToDrop);
	}

	public override void Stop()
	{
		base.Stop();

		// updateRotation is false, so the enemy halts but keeps facing the same way.
		Move(Vector3.zero, false);
		Run(false);
	}

	protected override void PlayDeathSound()
	{
		Sound.Get.Play3D(SoundNames.DEATH_ORGANIC_ENEMIES, transform.position);
	}

	protected override void PlayHitSound()
	{
		Sound.Get.Play3D(SoundNames.ENEMY_HIT_ORGANIC, transform.position);
	}

	[PunRPC]
	protected void StartSleep(double sleepEndTime)
	{
		if (mRunning)
		{
			mRunning = false;
			Animator.SetBool("Run", false);
		}
		
		mRigidBody.velocity = Vector3.zero;

		// A sleep effect is taken from the pool only when the enemy is not already asleep, so a
		// second Sleep just moves the end time.
		if (mSleeping == false && SleepingFx != null)
		{
			mSleepingFX = PoolManager.Get.GetObject(SleepingFx, transform.position + SleepingFxOffset, Quaternion.identity, string.Empty);
		}

		mSleepEndTime = sleepEndTime;
		mSleeping = true;

		// While mSleeping is set, UpdateConstraints freezes the position.
		UpdateConstraints();
	}

	protected virtual void EndSleep()
	{
		mSleeping = false;
		UpdateConstraints();

		PoolManager.Get.Release(mSleepingFX);
	}

	/// <summary>
	/// Depth-limited search over 8 neighbours, skipping the step back to prevPoint and obstructed
	/// steps. It returns the largest squared distance to mPlayer reached at depth 0, and result is
	/// the first step toward it. Depth 2 explores up to 8³ = 512 leaves. If every step is blocked
	/// it returns 0 and result is the point itself. mPlayer must be set.
	/// </summary>
	protected float GetFarthestTarget(Vector3 point, Vector3 prevPoint, int depth, out Vector3 result)
	{
		List <Vector3> steps = new List <Vector3>();
		steps.Add(new Vector3(point.x + STEP, point.y, point.z));
		steps.Add(new Vector3(point.x - STEP, point.y, point.z));
		steps.Add(new Vector3(point.x, point.y, point.z + STEP));
		steps.Add(new Vector3(point.x, point.y, point.z - STEP));
		steps.Add(new Vector3(point.x + DIAGONAL_STEP, point.y, point.z + DIAGONAL_STEP));
		steps.Add(new Vector3(point.x - DIAGONAL_STEP, point.y, point.z + DIAGONAL_STEP));
		steps.Add(new Vector3(point.x + DIAGONAL_STEP, point.y, point.z - DIAGONAL_STEP));
		steps.Add(new Vector3(point.x - DIAGONAL_STEP, point.y, point.z - DIAGONAL_STEP));

		float playerDistanceLimit = SPHERE_RADIUS;
		float distance = 0;
		float bestDistance = 0;
		Vector3 player = mPlayer.transform.position;
		// With every step obstructed the point itself is kept, so a cornered enemy stays put.
		result = point;
		for (int i = 0; i < steps.Count; i++)
		{
			Vector3 next = steps[i];
			if (next == prevPoint)
			{
				continue;
			}

			if (Pathfind.Get.IsPointAnObstruction(next, point, playerDistanceLimit))
			{
				continue;
			}

			if (depth == 0)
			{
				distance = (player - next).sqrMagnitude;
			}
			else
			{
				Vector3 _;
				distance = GetFarthestTarget(next, point, depth - 1, out _);
			}

			if (distance > bestDistance)
			{
				bestDistance = distance;
				result = next;
			}
		}

		return bestDistance;
	}

	protected virtual void CheckIfCanSeeTarget()
	{
		if (mTarget == null)
		{
			CanSeeTarget = false;
			return;
		}

		// The target point is lowered or raised to the ray's start height, so only horizontal line
		// of sight is tested.
		Vector3 startPos = GetRaycastStartPos();
		var target = mTarget.position;
		target.y = startPos.y;
		Ray ray = new Ray(startPos, (target - startPos).normalized);

		bool previousState = CanSeeTarget;
		// The target counts as visible when a sphere of radius 3 swept against the EnemyPathfind
		// layers hits nothing.
		CanSeeTarget = Physics.SphereCast(ray, SPHERE_RADIUS, Vector3.Distance(target, startPos),
							(int)Layers.EnemyPathfind) == false;

		// GetDirection uses pathfinding only when the target is out of sight, so each flip forces
		// a fresh path.
		if (CanSeeTarget != previousState)
		{
			mNeedToRecomputePath = true;
		}
	}
	
	protected virtual void Wander()
	{
		Run(true);
		// More than √500 ≈ 22.4 units from the spawn slot, the enemy pathfinds back to a point
		// within 1 unit of it.
		if ((transform.position - mStartWanderPos).sqrMagnitude > 500f)
		{
			mPreviousDirection = GetDirection(mStartWanderPos + GetRandomDirection(), true);
		}
		else if (mIdleTimer <= 0)
		{
			mPreviousDirection = GetRandomDirection();
			mIdleTimer = IdleChangeDirectionPeriod;
			Vector3 towardSpawn = mStartWanderPos - transform.position;
			// The pull toward the spawn slot grows as distance cubed: at 3 units it adds 27
			// against the random 100, and at 20 units it adds 8000 and wins.
			mPreviousDirection = 100 *  mPreviousDirection + towardSpawn.sqrMagnitude * towardSpawn;
			mPreviousDirection.Normalize();
		}
		
		Vector3 idleMove = mPreviousDirection * IdleMoveSpeed;
		// Keeping the current vertical velocity leaves gravity and the Y constraint to the
		// physics.
		idleMove.y = mRigidBody.velocity.y;
		mRigidBody.velocity = idleMove;
		mTargetRotation = Quaternion.LookRotation(mPreviousDirection);
		mIdleTimer -= Time.deltaTime;
	}

	protected virtual Vector3 GetDirection(Vector3 targetPosition, bool usePathfinding)
	{
		if (mCurrentIndex < mPath.Count)
		{
			// A waypoint counts as reached within 10 units (squared 100), and steering moves on to
			// the next one.
			if ((mPath[mCurrentIndex] - transform.position).sqrMagnitude < 100)
			{
				++mCurrentIndex;
			}
		}
		//path is not needed, keep it simple
		if (!usePathfinding)
		{
			mPreviousTargetPos = targetPosition;
			mPath.Clear();
			mCurrentIndex = 1;
			mPath.Add(targetPosition);
			mPath.Add(targetPosition);
			mNeedToRecomputePath = true; //we will need path recompute when changing to pathfinding mode
		}
		else if (mNeedToRecomputePath || mCurrentIndex >= mPath.Count || ((targetPosition - mPreviousTargetPos).sqrMagnitude > 500f))
		{
			mNeedToRecomputePath = false;
			mPath.Clear();
			mCurrentIndex = 1;
			List<Vector3> path = Pathfind.Get.FindPath(transform.position, targetPosition);
			// Without a usable path the enemy heads straight at the target. mPath stays empty with
			// index 1, so the next call tries again.
			if (path == null || path.Count < 2)
			{
				if (targetPosition != transform.position)
					return (targetPosition - transform.position).normalized;
				else
					return transform.forward;
			}
			mPath = path;
			mPreviousTargetPos = targetPosition;
		}

		return (mPath[mCurrentIndex] - transform.position).normalized;
	}

	protected virtual void UpdatePosition()
	{
		Run(true);
		// The enemy steers straight while the target is visible and pathfinds only when it is
		// hidden.
		Move(GetDirection(mTarget.position, !CanSeeTarget));
	}

	[PunRPC]
	protected void Run(bool run)
	{
		// Acts only on a real change. The master rebroadcasts to the others, and they don't
		// rebroadcast because they aren't master, so the RPC doesn't echo.
		if (gameObject.activeSelf && run != mRunning)
		{
			mRunning = run;
			Animator.SetBool("Run", run);
			if (PhotonNetwork.isMasterClient)
			{
				MyPhotonView.RPC("Run", PhotonTargets.Others, run);
			}
		}
	}

	protected virtual void UpdateConstraints()
	{
		mIsMine = MyPhotonView.isMine;

		// All position axes are frozen while sleeping, spawning or not owned; an owner that can
		// move is free on X and Z and frozen on Y.
		if (mSleeping || mSpawnTimer > 0 || !mIsMine)
		{
			mRigidBody.constraints |= RigidbodyConstraints.FreezePosition;
		}
		else
		{
			mRigidBody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
			mRigidBody.constraints |= RigidbodyConstraints.FreezePositionY;
		}
	}

	protected virtual void Move(Vector3 move, bool updateRotation = true)
	{
		// y is dropped before scaling, so MoveSpeed applies to horizontal speed only, while the
		// vertical velocity is kept.
		move.y = 0;
		Vector3 final = move * MoveSpeed;
		final.y = mRigidBody.velocity.y;
		mRigidBody.velocity = final;
		// The zero check keeps LookRotation away from a zero vector, for example after Stop.
		if (updateRotation && move.sqrMagnitude > 0)
		{
			mTargetRotation = Quaternion.LookRotation(move.normalized);
		}
	}

	protected virtual void Flee()
	{
		// Without a player to flee from, the enemy falls back to wandering.
		if (mPlayer == null)
		{
			Wander();
			return;
		}
		
		mFleeTimer -= Time.deltaTime;
		if (mFleeTimer <= 0)
		{
			Vector3 point;
			// prevPoint equals the start point, and no step lands on it, so all 8 first steps are
			// tried at the top level.
			GetFarthestTarget(transform.position, transform.position, SEARCH_DEPTH, out point);

			Vector3 direction = (point - transform.position).normalized;
			direction.Normalize();
			mFleeDirection = direction;
			mFleeTimer = FLEE_TIMER;
		}

		Move(mFleeDirection, false);
		mTargetRotation = Quaternion.LookRotation(mFleeDirection);
		if (Animator != null)
		{
			Run(true);
		}
	}
}
