/*
 * Plays a particle burst and a sound for an impact, chosen by the physic material that was hit.
 * Start makes one reusable particle system for each impactInfos entry, stored at the same index,
 * and CreateImpactAt moves it and emits from it. A shared timer, counted down in Update, drops
 * calls that arrive within timeBetweenImpactEffects of the last accepted one.
 */
using System;
using UnityEngine;
using VRTK;

public class ImpactHandler : MonoBehaviour
{
	[Serializable]
	public class ImpactInfo
	{
		public PhysicMaterial physicMaterial;

		public GameObject impactParticles;

		public AudioClip impactSound;

		public float amountMultiplier = 1f;
	}

	public ImpactInfo[] impactInfos;

	public float timeBetweenImpactEffects = 0.5f;

	private float _impactTimer;

	private ParticleSystem[] _particleSystems;

	private void Start()
	{
		_particleSystems = new ParticleSystem[impactInfos.Length];
		for (int i = 0; i < impactInfos.Length; i++)
		{
			if (impactInfos[i].impactParticles != null)
			{
				_particleSystems[i] = UnityEngine.Object.Instantiate(impactInfos[i].impactParticles, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
			}
		}
	}

	public void CreateImpactAt(PhysicMaterial _physicMaterial, Vector3 _pos, int _amount = 8, bool _ignoreTime = false, float volumeMultiplier = 1f, float amountMultiplier = 1f)
	{
		// A null material does nothing, and _ignoreTime bypasses the cooldown.
		if (!(_physicMaterial == null) && (!(_impactTimer > 0f) || _ignoreTime))
		{
			// The cooldown restarts even when no entry matches the material.
			_impactTimer = timeBetweenImpactEffects;
			for (int i = 0; i < impactInfos.Length; i++)
			{
				if (impactInfos[i].physicMaterial == _physicMaterial)
				{
					if (_particleSystems[i] != null)
					{
						_particleSystems[i].transform.position = _pos;
						// Example: the default 8 particles with entry multiplier 1.5 and call
						// multiplier 1 emit 12.
						_particleSystems[i].Emit(Mathf.RoundToInt((float)_amount * impactInfos[i].amountMultiplier * amountMultiplier));
					}
					// The sound plays for each matching entry, even one without particles.
					AudioManager.instance.PlayOneShotAt(_pos, 0.7f * volumeMultiplier, 0.75f, 1.15f, impactInfos[i].impactSound, 0);
				}
			}
		}
	}

	private void Update()
	{
		_impactTimer -= Time.deltaTime;
	}
}
