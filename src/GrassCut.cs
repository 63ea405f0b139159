/*
 * Grass that a PlayerWeapon-tagged collider bends and cuts while touching it; contacts above the
 * cutoff height are ignored. Slow contact only shakes the grass, with rustling and haptics. In
 * OnTriggerEnter, contact at or above minVelocityToCut spawns dust, lowers the cutoff to the
 * contact height and tilts the shader along the swing. Shaken grass joins GameHandler's update
 * list, where UpdateHitReactionSpeed eases the bend back and removes the grass once the player is
 * more than 5 units away.
 */
using UnityEngine;
using VRTK;

public class GrassCut : MonoBehaviour 
{
	public float minVelocityToCut = 4f;
	public float hitStiffness = 2f;
	public float snapBackToPositionFactor = 4f;
	public float idleSpeed = 5f;
	public bool forceRotationToIdentity = true;
	public PhysicMaterial materialToImpact;

	public bool cuttingInverted;
	[Header("Sound Settings")]
	public AudioClip rustlingSound;

	Material _thisMat;
	float _cutoff;
	Vector3 _hitOffset;

	float _lastRustlingTime;
	bool _addedToList;
	Vector3 _closestPoint;
	Vector3 _vel;
	float _normalizedVelMagnitude;
	float _invertFactor;
	void Start() {
		if(forceRotationToIdentity) {
			if(cuttingInverted)
			{
				transform.rotation = Quaternion.Euler(0, 180, 0);
			}
			else
			{
				transform.rotation = Quaternion.identity;
			}
		}
		_thisMat = GetComponentInChildren<MeshRenderer>().material;
		_thisMat.SetFloat("_IdleSpeed", Random.Range(idleSpeed * 0.8f, idleSpeed * 1.1f));

		// Inverted grass is turned 180 degrees and uses -1, which flips the sign of the cutoff and
		// the direction of every height test.
		_invertFactor = cuttingInverted ? -1 : 1;

		// All child meshes share one material instance, so each property set on _thisMat affects
		// all of them.
		foreach (MeshRenderer mesh in GetComponentsInChildren<MeshRenderer>())
		{
			mesh.material = _thisMat;
		}
		Collider col = GetComponent<Collider>();
		if (col is CapsuleCollider)
			_cutoff = GetComponent<CapsuleCollider>().height * (_invertFactor) * transform.localScale.y;
		else if (col is BoxCollider)
			_cutoff = GetComponent<BoxCollider>().size.y * (_invertFactor) * transform.localScale.y;
		else
			Debug.LogError(name + " has no valid collider attached to be cut");
		_thisMat.SetFloat("_InvertFactor", _invertFactor);
	}

	void OnTriggerStay(Collider other)
	{
		UpdateGrassCollision(other);
	}

	bool UpdateGrassCollision(Collider other)
	{
		if(other.tag != "PlayerWeapon")
		{
			return false;
		}
		GameObject source = null;
		Joint otherJoint = other.attachedRigidbody.GetComponent<Joint>();
		if(otherJoint != null && otherJoint.connectedBody != null)
		{
			source = otherJoint.connectedBody.transform.parent.gameObject;
		}
		_closestPoint = other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
		// convert to position local to the object
		Vector3 localPoint = transform.InverseTransformPoint(_closestPoint);
		localPoint.y *= transform.localScale.y;
		// the hit height, local and scaled like the cutoff, must lie on the uncut side of it

		if (localPoint.y > _cutoff && _invertFactor > 0)
			return false;

		if (localPoint.y < _cutoff && _invertFactor < 0)
			return false;

		_vel = other.GetComponent<Velocity>().velocity;
		// Speed is measured as a multiple of the cut speed: with minVelocityToCut at 4, a weapon
		// moving at 2 gives 0.5, which bends the grass without cutting it.
		_normalizedVelMagnitude = _vel.magnitude / minVelocityToCut;
		// The bend eases toward an offset along the swing, 0.15 per unit of that ratio, at a rate
		// set by hitStiffness.
		_hitOffset = Vector3.Lerp(_hitOffset, _vel.normalized * 0.15f * _normalizedVelMagnitude, hitStiffness * Time.deltaTime);
		if(source != null)
		{
			bool isLeft = VRTK_DeviceFinder.IsControllerLeftHand(source);
			// Between 0.1 and 1 a light tick plays, scaled with speed; above 1 a stronger pulse
			// plays; exactly 1 gives neither.
			if(_normalizedVelMagnitude > 0.1f && _normalizedVelMagnitude < 1.0f)
			{
				GameHandler.instance.DoHapticPulseTick(isLeft, 0.1f * _normalizedVelMagnitude);
			}
			else if(_normalizedVelMagnitude > 1)
			{
				GameHandler.instance.DoHapticPulse(isLeft, 0.2f, 0.15f, 0.01f);
			}
		}
		if(_normalizedVelMagnitude < 1f)
		{

			// The rustle plays at most once every 0.5 seconds, at a volume of no less than 0.35.
			if (Time.time - _lastRustlingTime > 0.5f)
			{
				_lastRustlingTime = Time.time;
				AudioManager.instance.PlayOneShotAt(this.transform.position, 1f * Mathf.Max(_normalizedVelMagnitude, 0.35f), 0.9f, 1.1f, rustlingSound, 0, 12);
			}
			ShakeGrass(_normalizedVelMagnitude, _vel);
		}
		return true;
	}
	void OnTriggerEnter(Collider other) 
	{
		if(!UpdateGrassCollision(other))
		{
			return;
		}
		if(_normalizedVelMagnitude >= 1)
		{
			// convert to position local to the object
			Vector3 localPoint = transform.InverseTransformPoint(_closestPoint);
			localPoint.y *= transform.localScale.y;
			// return point based on relative position. Upper half in world space, lower half local

			//	Spawn dust particle at collision
			float yDiff = ((_cutoff) - localPoint.y) * 0.5f;
			GameHandler.instance.impactHandler.CreateImpactAt(materialToImpact, _closestPoint + Vector3.up * yDiff, Mathf.RoundToInt(Mathf.Abs(yDiff * 50f)) + 5, true);

			// The shader gets the absolute height while _cutoff keeps the sign, so inverted grass
			// compares against a negative value.
			_thisMat.SetFloat("_Cutoff",  Mathf.Abs(localPoint.y));
			_cutoff = localPoint.y;

			Vector3 rotVal = _vel.normalized;
			rotVal.y = 0;
			rotVal = rotVal.normalized;
			rotVal.y = _vel.normalized.y;
			_thisMat.SetVector ("_Rotation", rotVal);
			ShakeGrass(1f, _vel);
		}
	}

	public void ShakeGrass(float normalizedForce, Vector3 _velocity)
	{
		if (!_addedToList)
		{
			_addedToList = true;
			GameHandler.instance.grassCutUpdateList.Add(this);
		}
	}

	void OnDisable()
	{
		_addedToList = false;
		GameHandler.instance.grassCutUpdateList.Remove(this);
	}

	public void UpdateHitReactionSpeed()
	{
		if(_hitOffset.magnitude > 0f)
		{
			_hitOffset = Vector3.Lerp(_hitOffset, Vector3.zero, Time.deltaTime * snapBackToPositionFactor);
			_thisMat.SetVector("_HitOffset", _hitOffset);
		}
		if(Vector3.Distance(GameHandler.instance.playerLiving.transform.position, transform.position) > 5f)
		{
			_addedToList = false;
			GameHandler.instance.grassCutUpdateList.Remove(this);
		}
	}
}
