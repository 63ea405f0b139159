/*
 * A chandelier that drops when killed and, on its first ground hit, damages nearby LivingBase
 * objects and puts out its light.
 */
using UnityEngine;
using System.Linq;

public class Chandelier : LivingBase 
{

	[Header("Chandlier Config")]
	public Rigidbody topChain;
	public GameObject onGroundCollisionParticles;
	public Light chandelierLight;
	public ParticleSystem candleParticles;

	bool _hasExploded;
	bool _isDead;
	public override void OnDeath(GameObject source)
	{
		if(_isDead) return;
		// Making the top chain non-kinematic lets physics drop it; _isDead stops a second death
		// from repeating this.
		health = -1;
		topChain.isKinematic = false;
		_isDead = true;
	}

	void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.layer == LayerMask.NameToLayer("Ground") && !_hasExploded)
		{
			_hasExploded = true;
			Destroy(Instantiate(onGroundCollisionParticles, this.transform.position, Quaternion.identity), 10.0f);
			foreach (LivingBase living in Physics.OverlapSphere(transform.position, 2f)
				                         .Where(x => x.GetComponent<LivingBase>() != null)
				                         .Select(x => x.GetComponent<LivingBase>()))
			{
				// Player-tagged targets take 1 damage; every other target takes 15 damage and a
				// fire effect.
				if(Util.IsPlayerTag(living.tag))
				{
					living.DoHit(this.gameObject, 1);
				}
				else
				{
					living.DoHit(this.gameObject, 15);
					living.ApplyEffect(ATTACKTYPE.FIRE, 4f, 5f);
				}
			}
			candleParticles.Stop();
			chandelierLight.enabled = false;
		}
	}
}
