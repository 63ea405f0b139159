/*
 * Drives a reusable VR throwing knife from release to impact and back. Update keeps a short
 * velocity history for each hand. The VRTK ungrab event feeds OnThrow, which turns the delayed
 * hand direction, the headset forward and the hand speed into a launch velocity, and spawns decoy
 * copies for multi-knife upgrades. FixedUpdate keeps a stuck knife on a helper object, damps spin
 * and steers homing knives. OnCollisionEnter sticks or bounces the knife, then adds upgrade
 * effects and damage modifiers to a hit. RefreshKnife, OnReleaseBeforeAtHand and MoveTowardsHand
 * reset or recall the knife between throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemThrowingKnife : MonoBehaviour
{
	[Header("Configuration")]
	public AudioClip throwSound;
	public AudioClip readySound;
	public Transform trail;
	public float aimAssistFactor = 0.5f;

	[Header("Upgrade Effects")]
	public GameObject explosionEffect;
	public GameObject burningParticles;
	public GameObject lightingEffect;

	/// <summary>
	/// Holds one Lightning object per applied THUNDER_KNIVES upgrade; a hit can zap at most this
	/// many nearby enemies.
	/// </summary>
	private List<Lightning> _lightingEffectsPool = new List<Lightning>();
	/// <summary>
	/// Copies spawned by OnThrow for DOUBLE_KNIVES and TRIPLE_KNIVES, destroyed when the knife is
	/// refreshed or recalled.
	/// </summary>
	private List<GameObject> _knifeDecoys = new List<GameObject>();

	/// <summary>
	/// Passed to EnemyBase.Knockback on each hit; LEAD_KNIVES adds 1 per application.
	/// </summary>
	private float _knockbackStrength = 1f;
	/// <summary>
	/// Set on a homing throw and cleared after the single target search in FixedUpdate.
	/// </summary>
	private bool _homing;
	EnemyBase _homingTarget;
	private float _lastLightingZapTime;

	#region COMPONENTS 
	private VRTK.VRTK_InteractableObject _interObj;
	[HideInInspector]
	public Rigidbody _rb;
	VRTK.GrabAttachMechanics.VRTK_FixedJointGrabAttach _fixedGrabAttach;
	List<LivingBase> _eventSubscriptions;
	Collider _coll;
	BladeCreator _itemCreator;
	public Valve.VR.InteractionSystem.VelocityEstimator velocityEstimatorLeft;
	public Valve.VR.InteractionSystem.VelocityEstimator velocityEstimatorRight;
	#endregion 

	#region NONSERIALIZED FIELDS 
	/// <summary>
	/// While this and the helper are set, FixedUpdate copies the helper's pose every physics step.
	/// </summary>
	Transform _stuckTo;
	/// <summary>
	/// Made once and reused, then parented to the hit collider, so a stuck knife follows a moving
	/// target.
	/// </summary>
	GameObject _stuckToHelperObject;
	Vector3 _localStuckPosition;
	/// <summary>
	/// Update trims each queue to velocityHistoryDelay samples, so Peek returns the oldest, about
	/// that many frames before release.
	/// </summary>
	Queue<Vector3> velocityHistoryLeft = new Queue<Vector3>();
	Queue<Vector3> velocityHistoryRight = new Queue<Vector3>();
	public int velocityHistoryDelay = 20;
	#endregion 

	#region UNITY METHODS 
	private void Awake()
	{
		_eventSubscriptions = new List<LivingBase>();
		_rb = GetComponent<Rigidbody>();
		_fixedGrabAttach = GetComponent<VRTK.GrabAttachMechanics.VRTK_FixedJointGrabAttach>();
		_coll = GetComponent<Collider>();
		_interObj = GetComponent<VRTK.VRTK_InteractableObject>();
		_itemCreator = GetComponent<BladeCreator>();
		_itemCreator.CreateItemMesh();

		_interObj.InteractableObjectUngrabbed += _interObj_InteractableObjectUngrabbed;
		// The hand colliders are ignored so the knife does not collide with the hands.
		if (GameHandler.instance.leftHandObject != null) Physics.IgnoreCollision(_coll, GameHandler.instance.leftHandObject.GetComponent<Collider>());
		if (GameHandler.instance.rightHandObject != null) Physics.IgnoreCollision(_coll, GameHandler.instance.rightHandObject.GetComponent<Collider>());
	}

	private void _interObj_InteractableObjectUngrabbed(object sender, VRTK.InteractableObjectEventArgs e)
	{
		OnThrow(e.interactingObject);
	}

	public void IgnoreCollisions(Collider[] _colls)
	{
		foreach (Collider _c in _colls)
		{
			Physics.IgnoreCollision(_c, _coll);
		}
	}

	public void ApplyUpgrade(ITEM_UPGRADES upgrade)
	{
		_itemCreator.ApplyModification(upgrade);
		switch (upgrade)
		{
			case ITEM_UPGRADES.KNIFE_SHARPENER:
				GameHandler.instance.playerLiving.KnifeDamage++;
				break;
			case ITEM_UPGRADES.BLOODY_KNIVES:
				GameHandler.instance.playerLiving.KnifeCritChance += 0.05f;
				break;
			case ITEM_UPGRADES.MASSIVE_KNIVES:
				transform.localScale *= 1.25f;
				_fixedGrabAttach.throwMultiplier *= 0.6f;
				break;
			case ITEM_UPGRADES.ZERO_G_KNIVES:
				// RefreshKnife and OnReleaseBeforeAtHand later set gravity from activeUpgrades,
				// not from this flag.
				_rb.useGravity = false;
				break;
			case ITEM_UPGRADES.LEAD_KNIVES:
				_rb.mass *= 1.5f;
				_knockbackStrength += 1f;
				break;
			case ITEM_UPGRADES.BURNING_KNIFES:
				burningParticles.SetActive(true);
				break;
			case ITEM_UPGRADES.THUNDER_KNIVES:
				// Spawned at (100, 100, 100) and kept in the pool for later zaps.
				Lightning _l = Instantiate(lightingEffect, Vector3.one * 100f, Quaternion.identity).GetComponent<Lightning>();
				_lightingEffectsPool.Add(_l);
				break;
			case ITEM_UPGRADES.TELEPORT_KNIVES:
				break;
			case ITEM_UPGRADES.DYNAMITE_KNIVES:
				break;
			case ITEM_UPGRADES.HOMING_KNIVES:
				break;
			default:
				break;
		}
	}

	void Update()
	{
		velocityHistoryLeft.Enqueue(velocityEstimatorLeft.GetVelocityEstimate());
		velocityHistoryRight.Enqueue(velocityEstimatorRight.GetVelocityEstimate());
		if (velocityHistoryLeft.Count > velocityHistoryDelay) velocityHistoryLeft.Dequeue();
		if (velocityHistoryRight.Count > velocityHistoryDelay) velocityHistoryRight.Dequeue();
	}

	void FixedUpdate()
	{
		if (_stuckTo != null && _stuckToHelperObject != null)
		{
			transform.position = _stuckToHelperObject.transform.position;
			transform.rotation = _stuckToHelperObject.transform.rotation;
		}
		else
		{
			// Once _stuckTo is cleared, the constraint value 126 set when sticking is lifted and
			// the collider comes back. Other constraint states are left alone.
			if (_rb.constraints == (RigidbodyConstraints)126)
			{
				_rb.constraints = RigidbodyConstraints.None;
				_coll.enabled = true;
			}
		}

		if (transform.position.y < -5f) gameObject.SetActive(false);
		Vector3 localAngular = transform.InverseTransformDirection(_rb.angularVelocity);
		// Keeps spin about local x but lerps y and z toward zero. At a 0.02 s step t is 0.2, so
		// 80% of that spin remains each step.
		localAngular = new Vector3(localAngular.x, Mathf.Lerp(localAngular.y, 0f, Time.fixedDeltaTime * 10), Mathf.Lerp(localAngular.z, 0f, Time.fixedDeltaTime * 10));
		_rb.angularVelocity = transform.TransformDirection(localAngular);

		if (_homing && _homingTarget == null)
		{
			Transform player = GameHandler.instance.playerLiving.transform;
			float length = 15;
			// The box is 15 long and 6 by 6 across, centred 7.5 ahead and aligned with the
			// velocity, so only colliders roughly in the flight path are candidates.
			Collider[] _c = Physics.OverlapBox(transform.position + _rb.velocity.normalized * length * 0.5f, new Vector3(3f, 3f, length * 0.5f), Quaternion.LookRotation(_rb.velocity.normalized, Vector3.up));
			print(_c.Length);
			float dist = float.MaxValue;
			foreach (Collider _c2 in _c)
			{
				if (_c2.attachedRigidbody == null) continue;
				EnemyBase _e = _c2.attachedRigidbody.GetComponent<EnemyBase>();
				// Counts only rigidbodies with an EnemyBase that are not player-tagged and have
				// positive RealHealth; the nearest one wins.
				if (_e != null && !Util.IsPlayerTag(_c2.tag) && _e.RealHealth > 0)
				{
					float d = Vector3.Distance(_c2.transform.position, transform.position);
					if (d < dist)
					{
						_homingTarget = _e;
						dist = d;
					}
				}
			}

			// The search runs once per throw, even when nothing was found.
			_homing = false;
		}
		else if (_homingTarget != null)
		{
			float force = 200;
			// Accelerates at 200 toward the target position shifted by half its hitSplashOffset.
			_rb.AddForce(-(transform.position - (_homingTarget.transform.position + _homingTarget.hitSplashOffset * 0.5f)).normalized * force, ForceMode.Acceleration);
			// Drag rises with speed above 3: at 9 it is (9 - 3) * 0.33 = 1.98, and at 3 or below
			// it is 0.
			_rb.drag = Mathf.Max(0f, (_rb.velocity.magnitude - 3) * 0.33f);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Skips hits while already stuck, while held, on player-tagged objects, or while the
		// collider is off, as during sticking or recall.
		if (_rb == null || _stuckTo || _interObj.IsGrabbed() || Util.IsPlayerTag(collision.transform.tag) || !_coll.enabled) return;

		// Impact volume scales with speed up to 5: at 2.5 it is 0.5.
		float _volMult = Mathf.Min(1f, _rb.velocity.magnitude / 5f);
		GameHandler.instance.impactHandler.CreateImpactAt(collision.collider.sharedMaterial, collision.GetContact(0).point, 8, false, _volMult, 1f);

		Transform collider = collision.transform;
		if (collider.tag != "Bullet")
		{
			// BOUNCY_KNIVES sends the knife away from the contact at speed 8 instead of sticking.
			if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.BOUNCY_KNIVES))
			{
				Vector3 _dir = (collision.GetContact(0).point - transform.position).normalized;
				_rb.velocity = -_dir * 8f;
			}
			else
			{
				// Otherwise the knife sinks 0.05 toward the contact and freezes with its collider
				// off, and the helper records the pose FixedUpdate will follow.
				transform.position += (collision.GetContact(0).point - transform.position).normalized * 0.05f;
				_rb.velocity = Vector3.zero;
				_rb.constraints = (RigidbodyConstraints)126;
				_coll.enabled = false;
				if (_stuckToHelperObject == null) _stuckToHelperObject = new GameObject("STUCK HELPER");
				_stuckToHelperObject.transform.position = transform.position;
				_stuckToHelperObject.transform.rotation = transform.rotation;
				_stuckToHelperObject.transform.SetParent(collision.collider.transform, true);
				_stuckTo = collider;
			}

			if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.TELEPORT_KNIVES))
			{
				// Places the player 0.5 short of the knife along the player-to-knife direction,
				// raised by 0.05.
				Vector3 _dir = (transform.position - GameHandler.instance.playerLiving.transform.position).normalized;
				GameHandler.instance.TeleportTo(transform.position - _dir * 0.5f + new Vector3(0f, 0.05f, 0f), true);
			}

			if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.DYNAMITE_KNIVES) && Util.IsValid(0.33f))
			{
				Explosion _e = Instantiate(explosionEffect, transform.position, Quaternion.identity).GetComponent<Explosion>();
				_e.damage = GameHandler.instance.playerLiving.KnifeDamage + 1;
				// Returning here means the explosion replaces the direct damage, hit reaction and
				// other effects below.
				return;
			}
		}

		// Bullet-tagged objects skip the sticking above but can still take damage; any tag other
		// than Enemy, DestroyProp or Bullet stops here.
		if (collider.tag != "Enemy" && collider.tag != "DestroyProp" && collider.tag != "Bullet") return;

		LivingBase _living = collision.rigidbody.GetComponent<LivingBase>();
		// Colliders on parts that carry an EnemyBaseReference resolve to that enemy.
		if (_living == null && collision.rigidbody.GetComponent<EnemyBaseReference>() != null)
		{
			_living = collision.rigidbody.GetComponent<EnemyBaseReference>().enemy;
		}

		if (!_living) return;

		// Subscribes once per living so E_DeathEvent runs when it dies; OnDisable removes these
		// subscriptions.
		if (!_eventSubscriptions.Contains(_living))
		{
			_living.DeathEvent += E_DeathEvent;
			_eventSubscriptions.Add(_living);
		}

		// A living at exactly 0 health still passes this check.
		if (_living.RealHealth < 0) return;
		if (_living.invincible) return;

		ArmorPiece _armor = collision.collider.GetComponent<ArmorPiece>();
		if (_armor != null)
		{
			// Armor takes KnifeDamage rather than RealKnifeDamage and absorbs the whole hit.
			_armor.DoEffectHit(GameHandler.instance.playerLiving.KnifeDamage, ATTACKTYPE.UNDEFINED);
			return;
		}

		ArmoredPart _part = collision.collider.GetComponent<ArmoredPart>();
		if (_part != null && !_part.CanHitPart()) return;

		DismemberObject d = collision.collider.GetComponent<DismemberObject>();
		if (d) d.TryDismember();

		// Base damage; burning and lightning below use it before the crit, focus and multiplier
		// steps.
		float damage = GameHandler.instance.playerLiving.RealKnifeDamage;
		if(_living is EnemyBase)
		{
			EnemyBase _eBase = (EnemyBase)_living;
			_eBase.Knockback(collision.GetContact(0).point, _knockbackStrength, 0.25f);
		} 

		HitReactionReference _reference = _living.GetComponent<HitReactionReference>();
		if (_reference != null)
		{
			print(_rb.velocity.normalized);
			_reference.DoHitReaction(collision.collider, collision.GetContact(0).normal, collision.GetContact(0).point);
		}

		if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.BURNING_KNIFES) && Util.IsValid(0.5f * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.BURNING_KNIFES)))
		{
			// The fire amount is round(damage / 4 * upgrade amount): damage 8 with amount 2 gives
			// 4, and 4 is passed as the last argument.
			_living.ApplyEffect(ATTACKTYPE.FIRE, Mathf.RoundToInt((damage / 4f) * GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.BURNING_KNIFES)), 4);
		}

		// Lightning fires at most once every 0.5 s per knife, at enemies within 5 units other than
		// the one struck that still have health.
		if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.THUNDER_KNIVES) && Time.time - _lastLightingZapTime > 0.5f)
		{
			_lastLightingZapTime = Time.time;
			Collider[] _nearby = Physics.OverlapSphere(transform.position, 5f);
			List<EnemyBase> _eB = new List<EnemyBase>();
			foreach (Collider _c in _nearby)
			{
				if (_c.GetComponent<LivingBase>() != _living && _c.GetComponent<EnemyBase>() != null && _c.GetComponent<EnemyBase>().health > 0) _eB.Add(_c.GetComponent<EnemyBase>());
			}


			// Only as many enemies are zapped as there are pooled Lightning objects, and each one
			// takes round(damage / 3).
			int loopLength = Mathf.Min(_lightingEffectsPool.Count, _eB.Count);
			for (int i = 0; i < loopLength; i++)
			{
				_lightingEffectsPool[i].DoZapBetween(_living.GetLightningEffectPos(), _eB[i].GetLightningEffectPos());
				_eB[i].DoEffectHit(Mathf.RoundToInt(damage / 3f), ATTACKTYPE.LIGHTING);
			}
		}

		bool mightyHitCrit = false;
		// The multipliers stack: damage 4 with a crit becomes 8, with player RealHealth of 2 or
		// less and AURA_OF_FOCUS it becomes 12, and on a collider with multiplier 1.5 it becomes
		// 18 before rounding.
		if (Util.IsValid(GameHandler.instance.playerLiving.KnifeCritChance))
		{
			damage *= 2f;
			mightyHitCrit = true;
		}

		if (GameHandler.instance.playerLiving.RealHealth <= 2 && GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.AURA_OF_FOCUS) > 0)
		{
			damage *= 1.5f;
		}

		DamageMultiplier dm = collision.collider.GetComponent<DamageMultiplier>();
		if (dm)
		{
			damage *= dm.multiplier;
		}

		_living.DoHit(gameObject, Mathf.RoundToInt(damage), ATTACKTYPE.THROWING_KNIFE, collision.GetContact(0).point, mightyHitCrit);
	}
	
	private void E_DeathEvent()
	{
		// Turns this knife's collider back on when a subscribed living dies.
		GetComponent<Collider>().enabled = true;
	}

	private void OnDisable()
	{
		foreach (LivingBase _living in _eventSubscriptions)
		{
			// Removes every death subscription so dead or pooled livings no longer call back into
			// a disabled knife.
			if (_living != null) _living.DeathEvent -= E_DeathEvent;
		}
		_eventSubscriptions.Clear();
	}
	#endregion

	#region GRABBING, THROWING AND MOVING TOWARDS HAND 
	public void OnThrow(GameObject interactingObj)
	{
		// leftSide is true when the grabbing object's name contains "Right"; in that case the
		// right-hand history and estimator are read.
		bool leftSide = interactingObj.name.Contains("Right");

		Vector3 playerVelocity = GameHandler.instance.playerHeadset.transform.forward;
		// The direction comes from the oldest buffered hand sample, not the current one.
		Vector3 knifeVelocity = leftSide ? velocityHistoryRight.Peek().normalized : velocityHistoryLeft.Peek().normalized;

		// Speed is the current hand velocity relative to the camera rig rigidbody, so moving the
		// rig itself adds nothing.
		float playerSpeedFactor = (((leftSide ? velocityEstimatorRight.GetVelocityEstimate() : velocityEstimatorLeft.GetVelocityEstimate()) - GameHandler.instance.cameraRigRB.velocity).magnitude);
		// With aimAssistFactor 0.5, the direction lies halfway between the hand direction and the
		// headset forward.
		Vector3 final = Vector3.Lerp(knifeVelocity, playerVelocity, aimAssistFactor);
		_rb.velocity = final * playerSpeedFactor * 2.2f;

		print(_rb.velocity.magnitude + " gegen " + (GameHandler.instance.playerLiving.velocity.velocity.magnitude * 2.2f));
		// If the launch speed beats 2.2 times the player's own speed by less than 2.5, the throw
		// is treated as a drop and the knife is deactivated.
		if (_rb.velocity.magnitude - GameHandler.instance.playerLiving.velocity.velocity.magnitude * 2.2f < 2.5f)
		{
			gameObject.SetActive(false);
			return;
		}

		Vector3 localAngular = transform.InverseTransformDirection(_rb.angularVelocity);
		// Multiplies spin about local x by 5, while y and z are damped as in FixedUpdate.
		localAngular = new Vector3(localAngular.x * 5f, Mathf.Lerp(localAngular.y, 0f, Time.fixedDeltaTime * 10), Mathf.Lerp(localAngular.z, 0f, Time.fixedDeltaTime * 10));
		_rb.angularVelocity = transform.TransformDirection(localAngular);
		_rb.velocity = Quaternion.AngleAxis(Settings.throwingKnifeAngle, transform.right) * _rb.velocity;

		AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, throwSound);

		if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.DOUBLE_KNIVES))
		{
			// Each copy clones this whole object, including this component. It ignores collisions
			// with the original and is tracked as a decoy.
			GameObject _dupe = Instantiate(gameObject, transform.position + new Vector3(0.07f, 0.075f, 0.075f), transform.rotation);
			Rigidbody _rb2 = _dupe.GetComponent<Rigidbody>();
			// The double copy flies 15 degrees higher, tilted around the knife's right axis.
			_rb2.velocity = Quaternion.AngleAxis(15f, transform.right) * _rb.velocity;
			_rb2.angularVelocity = _rb.angularVelocity;
			Physics.IgnoreCollision(_dupe.GetComponent<Collider>(), GetComponent<Collider>());
			_knifeDecoys.Add(_dupe);
		}

		if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.TRIPLE_KNIVES))
		{
			GameObject _dupe = Instantiate(gameObject, transform.position + transform.right * 0.25f, transform.rotation);
			GameObject _dupe2 = Instantiate(gameObject, transform.position - transform.right * 0.25f, transform.rotation);

			Rigidbody _rb2 = _dupe.GetComponent<Rigidbody>();
			Rigidbody _rb3 = _dupe2.GetComponent<Rigidbody>();

			float angle = 10f;
			// The triple copies sit 0.25 to each side and are turned 10 degrees left and right
			// about world Y.
			_rb2.velocity = Quaternion.Euler(0f, angle, 0f) * _rb.velocity;
			_rb2.angularVelocity = Quaternion.Euler(0f, angle, 0f) * _rb.angularVelocity;

			_rb3.velocity = Quaternion.Euler(0f, -angle, 0f) * _rb.velocity;
			_rb3.angularVelocity = Quaternion.Euler(0f, -angle, 0f) * _rb.angularVelocity;

			Physics.IgnoreCollision(_dupe.GetComponent<Collider>(), GetComponent<Collider>());
			Physics.IgnoreCollision(_dupe2.GetComponent<Collider>(), GetComponent<Collider>());
			Physics.IgnoreCollision(_dupe.GetComponent<Collider>(), _dupe2.GetComponent<Collider>());

			_knifeDecoys.Add(_dupe);
			_knifeDecoys.Add(_dupe2);
		}

		// Homing starts only as a flag; FixedUpdate does the target search on the next physics
		// step.
		if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.HOMING_KNIVES)) _homing = true;
	}

	public void RefreshKnife(Quaternion goalRot)
	{
		DestroyKnifeDecoys();
		_homingTarget = null;
		_stuckTo = null;
		_rb.velocity = Vector3.zero;
		_rb.angularVelocity = Vector3.zero;
		_rb.constraints = RigidbodyConstraints.None;
		_coll.enabled = true;
		transform.parent = null;
		transform.rotation = goalRot;
		trail.localPosition = _rb.centerOfMass;
		velocityEstimatorLeft.BeginEstimatingVelocity();
		velocityEstimatorRight.BeginEstimatingVelocity();
		// Gravity follows ZERO_G_KNIVES here because MoveTowardsHand turns it off.
		if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.ZERO_G_KNIVES))
		{
			_rb.useGravity = false;
		}
		else
		{
			_rb.useGravity = true;
		}
		// Clears drag left over from homing or the recall flight.
		_rb.drag = 0f;
	}

	void DestroyKnifeDecoys()
	{
		foreach (GameObject _g in _knifeDecoys)
		{
			if (_g != null) DestroyImmediate(_g.gameObject);
		}

		_knifeDecoys.Clear();
	}

	public void OnReleaseBeforeAtHand()
	{
		// Drops a recalled knife before it reaches the hand: the collider and gravity come back,
		// and it keeps 75% of its speed.
		_stuckTo = null;
		_rb.constraints = RigidbodyConstraints.None;
		_coll.enabled = true;

		if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.ZERO_G_KNIVES))
		{
			_rb.useGravity = false;
		}
		else
		{
			_rb.useGravity = true;
		}
		_rb.velocity *= 0.75f;
	}

	public void MoveTowardsHand(Vector3 goalPos)
	{  
		// Flies the knife straight toward goalPos at 24 units per second, without gravity and with
		// its collider off. Decoys and the homing target are cleared first.
		DestroyKnifeDecoys();
		_homingTarget = null;
		_rb.drag = 0.2f;
		_rb.constraints = RigidbodyConstraints.None;
		_stuckTo = null;
		_coll.enabled = false;

		_rb.useGravity = false;
		_rb.velocity = ((goalPos) - transform.position).normalized * 24f;
	}
    #endregion
}
