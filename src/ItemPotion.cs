/*
 * Models a potion that can be poured or thrown. While it is open and tipped past horizontal,
 * pouring time builds up, the liquid level shader moves and particles emit. Once pouring lasts
 * timeOverHead seconds near the headset, the player gets the effect. If the bottle's ThrowableBase
 * dies before that, it bursts into a cloud that applies the effect to every living in the global
 * list within cloudRadius.
 */
using UnityEngine;
public class ItemPotion : ItemBase
{
	public enum POTIONTYPE
	{
		HEALTH,
		STRENGTH,
		LEVITATION,
		POISON,
		RESTORE,
		SECRET,
		FOCUS,
		FIRE,
		EXPLOSIVE,
		RAGE,
		GROWTH,
		VISION,
		RETURNING,
		LIQUID_METAL
	}

	[Header("Potion Specific")]
	public POTIONTYPE potiontype;
	public float effectDuration;

	[Header("Potion Config")]
	public ParticleSystem particles;
	public ParticleSystem.EmissionModule emissionModule;
	public float cloudRadius = 1.6f;
	public float timeOverHead = 1f;
	public float maxFill = 0.45f;
	public float minFill = 0.58f;

	[Header("HighlightInfo Stuff")]
	public Sprite potionIcon;
	public string potionValue;

	[Header("rest")]
	public MeshRenderer fillerRenderer;
	public PotionCork cork;
	public GameObject potionCloudParticles;
	public Material cloudMaterial;
	public bool opened;

	/// <summary>
	/// Seconds spent tipped while open. Only Update increases it, so once it reaches timeOverHead
	/// the potion counts as used and a later death makes no cloud.
	/// </summary>
	private float _timer;

	BoxCollider _boxCol;
	LivingBase _livingBase;
	CollisionEnhancer _collisionEnhancer;
	MeshCollider _meshCollider;

	private void Start()
	{
		emissionModule = particles.emission;
		emissionModule.enabled = false;

		// Starts the filler at maxFill; Update lerps it toward minFill as _timer grows.
		fillerRenderer.material.SetFloat("_FillAmount", maxFill);

		_boxCol = GetComponent<BoxCollider>();
		_livingBase = GetComponent<ThrowableBase>();
		// Breaking the bottle reaches the cloud burst through the ThrowableBase death event.
		_livingBase.DeathEvent += _livingBase_DeathEvent;
		_collisionEnhancer = GetComponent<CollisionEnhancer>();
		_meshCollider = GetComponent<MeshCollider>();
	}

	public override void OnPutInSlot()
	{
		_collisionEnhancer.enabled = false;
		base.OnPutInSlot();
	}

	public override void OnGrab(object sender, VRTK.InteractableObjectEventArgs e)
	{
		base.OnGrab(sender, e);
		_collisionEnhancer.enabled = false;
		_meshCollider.enabled = false;
	}

	public override void OnUngrab(object sender, VRTK.InteractableObjectEventArgs e)
	{
		base.OnUngrab(sender, e);
		_meshCollider.enabled = true;
		_collisionEnhancer.enabled = true;
	}

	private void _livingBase_DeathEvent()
	{
		// A potion that has already poured for timeOverHead seconds breaks without a cloud or an
		// effect.
		if (_timer >= timeOverHead) return;

		ParticleSystem parts = Instantiate(potionCloudParticles, transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
		parts.GetComponent<ParticleSystemRenderer>().material = cloudMaterial;
		Destroy(parts.gameObject, 10f);

		foreach (LivingBase _l in GameHandler.instance.globalLivingList)
		{
			if (Vector3.Distance(_l.transform.position, transform.position) < cloudRadius)
			{
				ApplyPotionEffect(_l);
			}
		}
	}

	public override void OnGrab()
	{
		base.OnGrab();
		// The cork can only be pulled while the potion is held; OnUngrab locks it again.
		cork.SetInteractable(true);
	}

	public override void OnUngrab()
	{
		base.OnUngrab();
		cork.SetInteractable(false);
	}

	void Update()
	{
		if (opened)
		{ 
			// Above 90 degrees from world up, the neck points below horizontal, so this counts as
			// pouring.
			float angle = Vector3.Angle(Vector3.up, transform.up);
			if (angle > 90f)
			{
				_timer += Time.deltaTime;
				// Lerp clamps its t, so with timeOverHead 1 and 0.5 s of pouring the fill is 0.45
				// + (0.58 - 0.45) * 0.5 = 0.515, and it stays at 0.58 after that.
				fillerRenderer.material.SetFloat("_FillAmount", Mathf.Lerp(maxFill, minFill, _timer / timeOverHead));
				emissionModule.enabled = true;
			}
			else
			{
				emissionModule.enabled = false;
			}

			if (_timer >= timeOverHead)
			{
				// The player is only affected if the bottle is within 1.2 units of the headset
				// when pouring completes; either way opened is cleared, so this runs once.
				if (Vector3.Distance(transform.position, GameHandler.instance.playerHeadset.position) < 1.2f)
				{
					ApplyPotionEffect(GameHandler.instance.playerLiving);
				}
				emissionModule.enabled = false;
				opened = false;
			}
		}
	}

	public void ApplyPotionEffect(LivingBase _l)
	{
		// Player-tagged targets get the full effect through GameHandler with effectDuration. Other
		// livings only react to HEALTH, LEVITATION and POISON; the other types do nothing here.
		if (Util.IsPlayerTag(_l.tag))
		{
			GameHandler.instance.ApplyPlayerPotionEffect(potiontype, effectDuration);
			return;
		}

		switch (potiontype)
		{
			case POTIONTYPE.HEALTH:
				_l.Heal(4);
				break;
			case POTIONTYPE.LEVITATION:
				_l.GetComponent<Rigidbody>().useGravity = false;
				_l.GetComponent<Rigidbody>().velocity = Vector3.up;
				break;
			case POTIONTYPE.POISON:
				_l.ApplyEffect(ATTACKTYPE.POISON, 5, 6);
				break;
			default:
				break;
		}
	}
}
