/*
 * Fires a volley of homing rockets along the throw direction. Init flattens the throw into a
 * horizontal unit direction and starts SpawnRockets, which places pooled rockets one by one on a
 * shuffled half-arc behind the start point. Each rocket glides into place in GoToStartPos, then
 * flies in its own UpdateRocket coroutine. All rockets share one enemy list and check timer, and
 * DestroySelf releases the perk once DestroyRocket has counted every rocket down.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class PerkBrambo : Perk
{
    public float DetectionRadius = 250.0f;
    public GameObject Rocket;
    public GameObject Explosion;
    public int RocketCount = 10;
    public float RocketDamage = 10.0f;
    public float SpawnTime = 0.01f;
    public float TimeBetweenSpawn = 0.02f;
    public float RocketSpeed = 250.0f;
    public float MaxSpeed = 600.0f;
    public float TimeToMaxSpeed = 0.3f;
    public float RocketLifeTime = 3.0f;
    public float ExplodeDistance = 25.0f;
    public float DetectionRate = 0.1f;
    public float AngleSpeed = 5.0f;
    public float AngleForce = 0.4f;
    public float DistanceBehindPlayer = 10.0f;
    public float MaxStartingHeight = 10.0f;
    public float MaxStartingWidth = 20.0f;
    public float YStartOffset = 10.0f;

    /// <summary>
    /// Last enemy search result, shared by all rockets so one query serves the whole volley until
    /// DetectionRate elapses.
    /// </summary>
    private Collider[] mEnemies;
    private Vector3 mDirection;
    private int mRocketCount;
    private float mLastCheck;
    private PlayerController mPlayer;

    public override void Init(PlayerController player, Vector3 startPos, Vector3 endPos)
    {
        mPlayer = player;
        mDirection = endPos - startPos;
        mDirection.y = 0;
        mDirection.Normalize();
        StartCoroutine(SpawnRockets(startPos));
    }

    private IEnumerator SpawnRockets(Vector3 startPos)
    {
        Vector3 perpendicularDirection = new Vector3(-mDirection.z, 0, mDirection.x);
        GameObject[] rockets = new GameObject[RocketCount];
        mRocketCount = RocketCount;

        int[] indexes = new int[RocketCount];
        for (int i = 0; i < indexes.Length; i++)
        {
            indexes[i] = i;
        }
        System.Random rnd = new System.Random();
        // Shuffling the slot indexes makes rockets take their arc slots in random order.
        indexes = indexes.OrderBy(x => rnd.Next()).ToArray();
        for (int i = 0; i < indexes.Length; i++)
        {
            int index = indexes[i];
            var go = PoolManager.Get.GetObject(Rocket);
            rockets[i] = go;
            // Slots span angles from 0 to just under π. With RocketCount 10, slot 0 sits
            // MaxStartingWidth to one side at height YStartOffset, and slot 5 (angle π/2) sits
            // centred at YStartOffset + MaxStartingHeight; all sit DistanceBehindPlayer back along
            // mDirection.
            float angle = index * Mathf.PI / RocketCount;
            go.transform.position = startPos;
            Vector3 spawnPos = startPos - DistanceBehindPlayer * mDirection + (YStartOffset + Mathf.Sin(angle) * MaxStartingHeight) * Vector3.up + Mathf.Cos(angle) * MaxStartingWidth * perpendicularDirection;
            // Passes the spawn order i rather than the arc slot, so target choice in
            // GetTargetIndex follows spawn order.
            StartCoroutine(GoToStartPos(rockets[i], startPos, spawnPos, i));
            go.transform.LookAt(go.transform.position + mDirection);
            yield return new WaitForSeconds(TimeBetweenSpawn);
        }

        StartCoroutine(DestroySelf());
    }

    private IEnumerator GoToStartPos(GameObject rocket, Vector3 startPos, Vector3 endPos, int index)
    {
        float startTime = Time.timeSinceLevelLoad;
        float ratio = 0.0f;
        while (ratio < 1.0f)
        {
            ratio = (Time.timeSinceLevelLoad - startTime) / SpawnTime;
            rocket.transform.position = Vector3.Lerp(startPos, endPos, ratio);
            yield return null;
        }
        rocket.transform.position = endPos;
        StartCoroutine(UpdateRocket(rocket, index));
    }

    private IEnumerator DestroySelf()
    {
        while (true)
        {
            // Polls every frame; mRocketCount reaches zero only after every rocket has passed
            // through DestroyRocket.
            if (mRocketCount == 0)
            {
                PoolManager.Get.Release(gameObject);
            }
            yield return null;
        }
    }

    private IEnumerator UpdateRocket(GameObject rocket, int index)
    {
        float speed = RocketSpeed;
        float angleOffset = Random.Range(0.0f, 2.0f * Mathf.PI);
        Collider targetCollider = null;
        Transform target = null;
        Vector3 direction = mDirection;
        Vector3 heading = mDirection;
        float lifeTime = 0.0f;
        float startTime = Time.timeSinceLevelLoad;
        while (true)
        {
            lifeTime += Time.deltaTime;
            if (lifeTime > RocketLifeTime)
            {
                DestroyRocket(rocket);
                yield break;
            }
            // Speed rises with the square of elapsed time over TimeToMaxSpeed; halfway, with the
            // defaults, it is 250 + 350 × 0.25 = 337.5.
            float ratio = (Time.timeSinceLevelLoad - startTime) / TimeToMaxSpeed;
            if (ratio < 1.0f)
            {
                speed = Mathf.Lerp(RocketSpeed, MaxSpeed, ratio * ratio);
            }
            else
            {
                speed = MaxSpeed;
            }
            if (targetCollider)
            {
                Debug.DrawLine(rocket.transform.position, target.position, Color.green);
                // Height is ignored, so the rocket explodes within ExplodeDistance of the target
                // horizontally; only the local copy deals damage, while every copy shows the
                // explosion.
                var yPos = rocket.transform.position;
                yPos.y = target.position.y;
                if ((target.position - yPos).sqrMagnitude < ExplodeDistance * ExplodeDistance)
                {
                    if (IsLocal)
                    {
                        Character enemy = target.GetComponent<Character>();
                        if (enemy != null)
                        {
                            enemy.Hit(mPlayer, RocketDamage, Vector3.zero, 0.0f);
                        }
                    }
                    DestroyRocket(rocket);
                    yield break;
                }
                // Each rocket homes on its own heading; the others keep theirs.
                heading = target.position + Projectile.TargetHeight * Vector3.up - rocket.transform.position;
                heading.Normalize();
            }
            else
            {
                // The sphere is centred DetectionRadius ahead along the current direction, so it
                // reaches twice that distance in front of the rocket.
                if (Time.timeSinceLevelLoad - mLastCheck > DetectionRate)
                {
                    mEnemies = Physics.OverlapSphere(rocket.transform.position + DetectionRadius * direction, DetectionRadius, (int)Layers.Enemies, QueryTriggerInteraction.Ignore);
                    Character.SortByDistance(rocket.transform.position, mEnemies);
                }
                if (mEnemies.Length > 0)
                {
                    // The timer advances only when enemies were found, so while none are found
                    // each rocket queries on every frame.
                    mLastCheck = Time.timeSinceLevelLoad;
                    int targetIndex = GetTargetIndex(index);
                    if (targetIndex >= 0)
                    {
                        targetCollider = mEnemies[targetIndex];
                        target = targetCollider.transform;
                    }
                }
            }
            // Sideways wobble from a sine of a per-rocket random phase; the sum is not normalised,
            // so the wobble also changes speed slightly.
            direction = heading + AngleForce * Mathf.Sin(angleOffset) * rocket.transform.right;
            angleOffset += AngleSpeed * Time.deltaTime;

            rocket.transform.LookAt(rocket.transform.position + direction);
            rocket.transform.localPosition += Time.deltaTime * speed * direction;
            yield return null;
        }
    }

    private void DestroyRocket(GameObject rocket)
    {
        // Counts the rocket down for DestroySelf and leaves a pooled explosion at its position.
        mRocketCount--;
        var go = PoolManager.Get.GetObject(Explosion);
        go.transform.position = rocket.transform.position;
        PoolManager.Get.Release(rocket);
    }

    private int GetTargetIndex(int index)
    {
        // Starts at the rocket's own index and wraps, returning the first collider not yet
        // destroyed; with 3 enemies and index 7 it checks 1, 2, then 0, and returns -1 if all are
        // gone.
        for (int i = index; i < index + mEnemies.Length; i++)
        {
            if (mEnemies[i % mEnemies.Length] != null)
            {
                return i % mEnemies.Length;
            }
        }
        return -1;
    }
}
