/*
 * Spawns pooled Santa effects at this object's position, or turns on the whirlwind effect object
 * it refers to.
 */
using UnityEngine;

public class SantaFX : MonoBehaviour
{
    public GameObject SantaSpawnFx;
    public GameObject SantaRayFX;
    public GameObject SnowWhirlwindFX;

    public void SantaRay()
    {
        if (SantaRayFX != null)
        {
            GameObject g = PoolManager.Get.GetObject(SantaRayFX);
            var pos = transform.position;
            // The ray keeps this object's x and z but sits at a fixed world height of 0.3.
            pos.y = 0.300f;
            g.transform.position = pos;
        }
    }

    public void SantaSpawn()
    {
        if (SantaSpawnFx != null)
        {
            var g = PoolManager.Get.GetObject(SantaSpawnFx);
            g.transform.position = transform.position;
        }
    }

    public void SnowWhirlWind()
    {
        // Unlike the other two methods, this one does not check for a missing reference.
        SnowWhirlwindFX.SetActive(true);
    }
}
