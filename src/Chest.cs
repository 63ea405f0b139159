/*
 * A chest that opens when it is hit while its lock, if there is one, is dead. It spawns either a
 * fixed item or one from a drop table and makes that item hover and rotate. Linking a lock makes
 * the lock's death open the chest, and hits while the lock still lives call the lock's OnUse
 * instead. In new game plus, Start passes a value based on the level to Util.IsValid and removes
 * the chest when that returns true.
 */
using UnityEngine;

public class Chest : LivingBase 
{

	[Header("Chest Infos")]
	public Transform spawnParent;
	public AudioClip openSound;
	public Lock correspondingLock;
	public DropTables dropTable;
	[Header("If no Drop table is set")]
	public GameObject itemToSpawn;

	public ParticleSystem newItemParticles;

	Animator _animo;
	bool _open;
	LivingBase _lockLivingBase;

	RotateWhenIdle _spawnedRotWhenIdle;
	public override void Start()
	{
		base.Start();
		_animo = GetComponent<Animator>();
		if(correspondingLock)
		{
			_lockLivingBase = correspondingLock.GetComponent<LivingBase>();
			_lockLivingBase.DeathEvent += new OnDie(Chest_DeathEvent);
		}
		// Level 0, or any level above 4, leaves chance at 0; for example, level 2 gives 0.75.
		float chance = 0f;
		if (GameHandler.instance.playerLiving != null)
		{
			switch(GameHandler.instance.playerLiving.newGamePlusLevel)
			{
			case 1:
				chance = 0.5f;
				break;
			case 2:
				chance = 0.75f;
				break;
			case 3:
				chance = 0.85f;
				break;
			case 4:
				chance = 0.9f;
				break;
			}
			if(Util.IsValid(chance))
			{
				// The lock may stay behind, so its death must no longer reach the removed chest.
				if(_lockLivingBase != null)
				{
					_lockLivingBase.DeathEvent -= Chest_DeathEvent;
				}
				Destroy(gameObject);
			}
		}
	}

	void Chest_DeathEvent()
	{
		OpenChest();
	}

	[ContextMenu("OPEN")]
	public void OpenChest()
	{
		// Opening is done as a hit on itself, so it goes through OnHitEvent and its lock check.
		DoHit(this.gameObject, 1);
	}

	public override void Update()
	{
		base.Update();
	}
	public override void OnHitEvent (GameObject source, int dmg)
	{
		base.OnHitEvent (source, dmg);
		if(_lockLivingBase != null && _lockLivingBase.RealHealth > 0)
		{
			correspondingLock.OnUse();
		}
		// _open stops a second hit from spawning another item.
		if(_open || (_lockLivingBase != null && _lockLivingBase.RealHealth > 0)) return;
		_open = true;
		GameHandler.instance.unlockHandler.ChestsOpened++;
		newItemParticles.Play();
		AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, openSound, 10, 12);
		GameObject newItem = null;
		if(itemToSpawn != null)
		{
			newItem = Instantiate(itemToSpawn, spawnParent.transform.position, Quaternion.identity);
		}
		else
		{
			newItem = Instantiate(dropTable.GetDrop().gameObject, spawnParent.transform.position, Quaternion.identity) ;
		}

		if(newItem != null)
		{
			// Moves the spawned item to just above the chest, overriding the spawnParent position
			// used when it was created.
			newItem.transform.position = transform.position + new Vector3(0f, 0.15f, 0f);
		}
		if(newItem.GetComponent<Rigidbody>() != null)
		{
			if(newItem.GetComponent<RotateWhenIdle>() == null)
			{
				_spawnedRotWhenIdle = newItem.AddComponent<RotateWhenIdle>();
			}
			else
			{
				_spawnedRotWhenIdle = newItem.GetComponent<RotateWhenIdle>();
			}
		}
		if(_spawnedRotWhenIdle)
		{
			_spawnedRotWhenIdle.shouldMoveUpDown = true;
			_spawnedRotWhenIdle.SetDistanceOverGround(1.15f, 0.05f);
		}
		_animo.SetTrigger("ChestOpen");
	}
}
