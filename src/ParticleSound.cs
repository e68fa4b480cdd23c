/*
 * Plays a 3D sound when the watched particle system's live count rises or falls between frames. It
 * turns itself off when neither sound is set or no particle system can be found.
 */
using UnityEngine;

public class ParticleSound : MonoBehaviour
{
	public string OnBirthSound;
	public string OnDeathSound;
	
	public ParticleSystem ParticleSystem;
	
	private int mParticleCount;
	
	private bool mPlayOnBirth;
	private bool mPlayOnDeath;
	
	private void Awake ()
	{
		mPlayOnBirth = !string.IsNullOrEmpty(OnBirthSound);
		mPlayOnDeath = !string.IsNullOrEmpty(OnDeathSound);
		
		if (!mPlayOnBirth && !mPlayOnDeath) {
			enabled = false;
		}
		
		if (!ParticleSystem) {
			ParticleSystem = GetComponent<ParticleSystem>();
		}
		
		if (!ParticleSystem) {
			enabled = false;
			Debug.LogError("No particle system on gameObject: " + gameObject.name);
		}
	}
	
	private void Update()
	{
		int particleCount = ParticleSystem.particleCount;
		
		// Only the net change per frame is seen, so many births in one frame play one sound. A
		// frame with a net drop plays the death sound, never both.
		if (mPlayOnDeath && particleCount < mParticleCount) {
			Sound.Get.Play3D(OnDeathSound, transform.position);
		} else if (mPlayOnBirth && particleCount > mParticleCount) {
			Sound.Get.Play3D(OnBirthSound, transform.position);
		}
		
		mParticleCount = particleCount;
	}
}
