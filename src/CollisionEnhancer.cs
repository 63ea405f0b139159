/*
 * Reacts to this object's collisions according to relative speed. Above set thresholds it creates
 * impact effects for the other collider's physic material, plays a sound, kills its own LivingBase
 * and damages enemies it hits. Each reaction checks its own threshold, so one collision can
 * trigger several of them.
 */
using UnityEngine;
using System.Linq;

public class CollisionEnhancer : MonoBehaviour 
{
	[Header("Impact Handling")]
	public bool createImpacts;
	public PhysicMaterial[] ignoreMaterials;
	public float minVelocityForImpact;
	public float impactAmountMultiplier = 0.5f;

	[Header("Sounds on Collision with other")]
	public AudioClip sound;
	public float minVelocityForSound;
	public float velocityForNoVolume;
	public float velocityForMaxVolume;
	[Header("Additional Sound Settings")]
	public bool scaleSoundWithVelocity = true;


	[Header("Kill depending on Velocity")]
	public float minVelocityMagnitudeToKill;

	[Header("Damage to enemy on hit")]
	public float minVelocityForDamage;
	public int damageOnHit;

	Rigidbody _rb;
	void Start () 
	{
		_rb = GetComponent<Rigidbody>();
	}
	
	void OnCollisionEnter(Collision collision)
	{
		float velMagnitude = collision.relativeVelocity.magnitude;
		if(createImpacts)
		{
			if(velMagnitude > minVelocityForImpact)
			{
				// Impact strength grows with speed and reaches 1 at speed 5 or more; for example,
				// speed 2.5 gives 0.5.
				float velocityVol = Mathf.Min(1.0f, velMagnitude/5.0f);
				PhysicMaterial material = collision.collider.sharedMaterial;
				if(!ignoreMaterials.Contains(material))
				{
					GameHandler.instance.impactHandler.CreateImpactAt(material, collision.GetContact(0).point, 8, false, velocityVol, impactAmountMultiplier);
				}
			}
		}
		if (velMagnitude > minVelocityForSound && sound != null)
		{
			if(scaleSoundWithVelocity)
			{
				// Linear volume between the two speeds: with no-volume speed 2 and max-volume
				// speed 6, a speed of 4 gives 0.5.
				float vol = (velMagnitude - velocityForNoVolume) / (velocityForMaxVolume - velocityForNoVolume);
				AudioManager.instance.PlayOneShotAt(this.transform.position, vol, 0.9f, 1.1f, sound, 3, 12);
			}
			else
			{
				AudioManager.instance.PlayOneShotAt(this.transform.position, 1f, 0.9f, 1.1f, sound, 3, 12);
			}
		}

		if(collision.transform.tag != "PlayerWeapon")
		{
			// A value of zero disables the self-kill, and a hit from a PlayerWeapon-tagged object
			// never triggers it.
			if(minVelocityMagnitudeToKill != 0f && velMagnitude > minVelocityMagnitudeToKill)
			{
				this.GetComponent<LivingBase>().OnDeath(null);
			}
		}
		if(damageOnHit > 0) //	If damage on hit
		{
			if(velMagnitude >= minVelocityForDamage)//	if velocity is high enough
			{
				if(collision.transform.tag == "Enemy") //	If this collider belongs to an enemy
				{
					LivingBase living = collision.transform.GetComponent<LivingBase>(); // get the enemy
					if(living == null)
					{
						// When the Enemy-tagged collider has no LivingBase, its EnemyBaseReference
						// supplies the enemy.
						EnemyBaseReference enemyRef = collision.transform.GetComponent<EnemyBaseReference>();
						if(enemyRef != null)
						{
							living = enemyRef.enemy;
						}
					}
					if(living != null)
					{
						living.DoHit(this.gameObject, damageOnHit);
					}
				}
			}
		}
	}
}
