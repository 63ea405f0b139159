/*
 * Makes a fired projectile fly nose-first, stick into what it hits and pass damage to the living
 * target behind the collider. FixedUpdate turns the object along its velocity and keeps that
 * direction. OnCollisionEnter restores that direction, freezes the arrow and parents it to the hit
 * collider. It then finds a LivingBase and applies armor, dismemberment, the damage multiplier,
 * knockback, fire and the hit, in that order. Each target hit adds a DeathEvent subscription, and
 * OnDisable removes every one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public int damage;

	public float knockbackStrength;

	[HideInInspector]
	public bool shot;

	[Range(0f, 1f)]
	public float chanceFireEffect;

	private Rigidbody _rb;

	private Vector3 _orientation;

	private bool _stuck;

	private FixedJoint _colJoint;

	private SphereCollider _coll;

	private Vector3 _localStuckPosition;

	private List<LivingBase> _eventSubscriptions;

	private void Start()
	{
		_eventSubscriptions = new List<LivingBase>();
		_rb = GetComponent<Rigidbody>();
		_coll = GetComponent<SphereCollider>();
		// Collisions with all four hand colliders are ignored, so the arrow never hits either of
		// the player's hands.
		Collider component = GetComponent<Collider>();
		Physics.IgnoreCollision(component, GameHandler.instance.leftHandObject.GetComponent<Collider>());
		Physics.IgnoreCollision(component, GameHandler.instance.rightHandObject.GetComponent<Collider>());
		Physics.IgnoreCollision(component, GameHandler.instance.leftHandPhysicsObject.GetComponent<Collider>());
		Physics.IgnoreCollision(component, GameHandler.instance.rightHandPhyicsObject.GetComponent<Collider>());
	}

	private void FixedUpdate()
	{
		if ((bool)_rb)
		{
			if (!_rb.isKinematic)
			{
				Vector3 velocity = _rb.velocity;
				// The 0.001 floor keeps transform.forward from being set from a near-zero vector;
				// a stuck arrow keeps the pose it had at impact.
				if (velocity.magnitude >= 0.001f && !_stuck)
				{
					Transform transform = base.transform;
					Vector3 velocity2;
					Vector3 velocity3 = (velocity2 = _rb.velocity);
					_orientation = velocity2;
					transform.forward = velocity3;
				}
			}
			if (_stuck)
			{
				// Reapplying the local position recorded at impact each physics step holds the
				// arrow at the same spot on its new parent.
				base.transform.localPosition = _localStuckPosition;
			}
		}
	}

	private void OnJointBreak(float breakForce)
	{
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!(_rb == null) && !_stuck && shot)
		{
			// Impact volume scales with speed and is capped at 1: 2.5 units/s gives 0.5, and 10
			// units/s gives 1.
			float a = Mathf.Min(1f, _rb.velocity.magnitude / 5f);
			GameHandler.instance.impactHandler.CreateImpactAt(collision.collider.sharedMaterial, collision.GetContact(0).point, 8, false, a);
			Transform transform = collision.transform;
			// The contact may have turned the arrow, so it is set back to the last flight
			// direction before being frozen.
			base.transform.forward = _orientation;
			// Objects tagged Bullet are damaged but not stuck into, so the arrow keeps moving and
			// can collide again.
			_stuck = (transform.tag != "Bullet");
			collision.collider.GetComponent<Rigidbody>();
			if (transform.tag != "Bullet")
			{
				_rb.velocity = Vector3.zero;
				_rb.isKinematic = true;
				_coll.enabled = false;
				base.transform.SetParent(collision.collider.transform, worldPositionStays: true);
				_localStuckPosition = base.transform.localPosition;
			}
			print(collision.collider.transform.name);
			if (transform.tag == "Enemy" || transform.tag == "DestroyProp" || transform.tag == "Bullet")
			{
				LivingBase livingBase = collision.rigidbody.GetComponent<LivingBase>();
				if (livingBase == null && collision.rigidbody.GetComponent<EnemyBaseReference>() != null)
				{
					livingBase = collision.rigidbody.GetComponent<EnemyBaseReference>().enemy;
				}
				if ((bool)livingBase)
				{
					// A subscription is recorded for every target found here, even when
					// ArmoredPart later blocks the damage.
					livingBase.DeathEvent += E_DeathEvent;
					_eventSubscriptions.Add(livingBase);
					// Targets with negative RealHealth or marked invincible take nothing; health
					// of exactly zero still takes the hit.
					if (!(livingBase.RealHealth < 0) && !livingBase.invincible)
					{
						ArmorPiece component = collision.collider.GetComponent<ArmorPiece>();
						if (component != null)
						{
							component.DoEffectHit(damage);
						}
						else
						{
							if (collision.collider.GetComponent<ArmoredPart>() != null && !collision.collider.GetComponent<ArmoredPart>().CanHitPart())
							{
								// The arrow has already stuck at this point, so a part that cannot
								// be hit only blocks the damage.
								return;
							}
							DismemberObject component2 = collision.collider.GetComponent<DismemberObject>();
							if ((bool)component2)
							{
								component2.TryDismember();
							}
							float num = damage;
							DamageMultiplier component3 = collision.collider.GetComponent<DamageMultiplier>();
							if ((bool)component3)
							{
								// Example: damage 10 on a collider with multiplier 1.5 gives 15
								// before rounding.
								num *= component3.multiplier;
							}
							if (livingBase is EnemyBase)
							{
								((EnemyBase)livingBase).Knockback(collision.GetContact(0).point, knockbackStrength);
							}
							if (Util.IsValid(chanceFireEffect))
							{
								livingBase.ApplyEffect(ATTACKTYPE.FIRE, 2f, 5f);
							}
							livingBase.DoHit(base.gameObject, Mathf.RoundToInt(num), ATTACKTYPE.SWORD, collision.GetContact(0).point);
						}
					}
				}
			}
		}
	}

	private void OnDisable()
	{
		foreach (LivingBase eventSubscription in _eventSubscriptions)
		{
			if (eventSubscription != null)
			{
				eventSubscription.DeathEvent -= E_DeathEvent;
			}
		}
	}

	private void E_DeathEvent()
	{
		GetComponent<Collider>().enabled = true;
	}
}
