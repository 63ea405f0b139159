/*
 * Until the boss activator fires, a player-tagged collider entering the trigger sends the open
 * animation trigger and one leaving sends the close trigger. Once it fires, a static flag blocks
 * any further opening.
 */
using UnityEngine;

public class BossDoor : MonoBehaviour 
{
	public TriggerEnterActivator bossActivator;
	public AudioClip soundOpen;

	Animator _animo;
	/// <summary>
	/// Static, so one boss activation locks every BossDoor; each door's Start resets it to false.
	/// </summary>
	public static bool CLOSED_FOREVER;
	void Start () 
	{
        _animo = GetComponent<Animator>();
		if (bossActivator == null)
			bossActivator = GameObject.FindGameObjectWithTag("BossActivator").GetComponent<TriggerEnterActivator>();
		bossActivator.Activated += new TriggerEnterActivator.OnActivated(BossActivator_Activated);
		CLOSED_FOREVER = false;
	}

	void BossActivator_Activated()
	{
		CLOSED_FOREVER = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if(!Util.IsPlayerTag(other.tag) || CLOSED_FOREVER) return;
		_animo.SetTrigger("DoorOpen");
	}

	public void PlaySound()
	{
		AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.95f, 1.05f, soundOpen, 10, 14);
	}
	void OnTriggerExit(Collider other)
	{
		if(!Util.IsPlayerTag(other.tag)) return;
		_animo.SetTrigger("DoorClose");
	}

}
