/*
 * Spins an item held in a slot and pins it to the slot each frame with zero velocity; grabbing the
 * item stops the spin and frees the slot.
 */
using UnityEngine;
using VRTK;

public class RotateInInventory : MonoBehaviour
{
	public Vector3 rotateDir = new Vector3(0f, 90f, 0f);

	public Slot slot;

	public bool calcOffsetAutomatically = true;

	public float inventoryOffset;

	private Rigidbody _rb;

	private Vector3 _startRot;

	private BaseInteract _bi;

	private void Start()
	{
		_rb = GetComponent<Rigidbody>();
		_bi = GetComponent<BaseInteract>();
		_startRot = transform.eulerAngles;
		if (calcOffsetAutomatically)
		{
			CalcInventoryOffset();
		}
		VRTK_InteractableObject component = GetComponent<VRTK_InteractableObject>();
		if (component)
		{
			component.InteractableObjectGrabbed += _interObj_InteractableObjectGrabbed;
		}
	}

	private void CalcInventoryOffset()
	{
		inventoryOffset = 0f;
	}

	private void _interObj_InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
	{
		// Disabling the component stops Update, so the item is no longer spun or pinned, and the
		// slot and item drop their references to each other.
		base.enabled = false;
		_bi.OnTakeFromSlot();
		_bi.EnableColliders();
		if ((bool)slot)
		{
			slot.objInSlot = null;
			slot = null;
		}
	}

	private void Update()
	{
		// rotateDir is in degrees per second: the default 90 on y turns 1.5 degrees per frame at
		// 60 frames per second.
		transform.rotation = Quaternion.Euler(_startRot.x + rotateDir.x * Time.deltaTime, _startRot.y + rotateDir.y * Time.deltaTime, _startRot.z + rotateDir.z * Time.deltaTime);
		_startRot = transform.eulerAngles;
		if (slot != null)
		{
			transform.position = slot.transform.position + new Vector3(0f, inventoryOffset, 0f);
		}
		_rb.velocity = Vector3.zero;
	}
}
