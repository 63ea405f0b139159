/*
 * A collision with a player-tagged object replaces this rigidbody's constraints with a rotation
 * freeze.
 */
using UnityEngine;

public class Icicle : MonoBehaviour 
{
	Rigidbody _rb;
	void Start () 
	{
		_rb = GetComponent<Rigidbody>();
	}

	void OnCollisionEnter(Collision collision)
	{
		if (Util.IsPlayerTag(collision.transform.tag))
		{
			_rb.constraints = RigidbodyConstraints.FreezeRotation;
		}
	}
}
