/*
 * A trigger zone that stores one grabbed item when the player lets go of it inside. When the slot
 * is empty, a grabbed, allowed item entering the zone tints the sprite and subscribes to the
 * item's release; leaving removes that subscription. On release, the slot attaches or enables a
 * RotateInInventory bound to itself and records the item in objInSlot. FixedUpdate hides the
 * sprite while an item is stored.
 */
using UnityEngine;
using UnityEngine.UI;
using VRTK;

public class Slot : MonoBehaviour
{
	public enum SLOT_ID
	{
		LEFT_HAND,
		RIGHT_HAND
	}

	public Color highlightColor;

	public SLOT_ID slotID;

	private SpriteRenderer _sprRend;

	public GameObject objInSlot;

	private void Start()
	{
		_sprRend = base.transform.GetChild(0).GetComponent<SpriteRenderer>();
	}

	public void ClearSlot()
	{
		UnityEngine.Object.Destroy(objInSlot);
	}

	private bool IsAllowedInSlot(GameObject obj)
	{
		// An object jointed to this slot's own hand toucher is refused, and objects without a
		// Joint are always allowed. Example: a left-hand slot rejects an object whose Joint
		// connects to leftHandInventoryToucher.
		Joint component = obj.GetComponent<Joint>();
		if (component != null)
		{
			if (slotID == SLOT_ID.LEFT_HAND)
			{
				Rigidbody leftHandInventoryToucher = GameHandler.instance.leftHandInventoryToucher;
				if (component.connectedBody == leftHandInventoryToucher)
				{
					return false;
				}
			}
			else if (slotID == SLOT_ID.RIGHT_HAND)
			{
				Rigidbody rightHandInventoryToucher = GameHandler.instance.rightHandInventoryToucher;
				if (component.connectedBody == rightHandInventoryToucher)
				{
					return false;
				}
			}
		}
		return true;
	}

	private void OnTriggerEnter(Collider other)
	{
		VRTK_InteractableObject component = other.GetComponent<VRTK_InteractableObject>();
		if ((bool)component && IsAllowedInSlot(component.gameObject) && !objInSlot && !DungeonMap.playerInDungeonMap && component.IsGrabbed())
		{
			// The ungrab listener is added on entering the trigger and removed on exit or on
			// release.
			component.InteractableObjectUngrabbed += Interactobj_InteractableObjectUngrabbed;
			if ((bool)_sprRend)
			{
				_sprRend.color = highlightColor;
			}
		}
	}

	private void Interactobj_InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
	{
		// Any release ends the grab that entered the trigger, placed or not, so a later release
		// elsewhere cannot snap the item in.
		((VRTK_InteractableObject)sender).InteractableObjectUngrabbed -= Interactobj_InteractableObjectUngrabbed;
		// Placement also requires the slot to be active in the hierarchy, the player to be outside
		// the dungeon map and the slot to still be empty.
		if (base.gameObject.activeInHierarchy && !DungeonMap.playerInDungeonMap && (objInSlot == null))
		{
			Rigidbody component = ((VRTK_InteractableObject)sender).GetComponent<Rigidbody>();
			BaseInteract component2 = component.GetComponent<BaseInteract>();
			if (!(component2 == null) && component2.canBePutInInventory)
			{
				RotateInInventory rotateInInventory = component.GetComponent<RotateInInventory>();
				// An already enabled RotateInInventory leaves the item untouched; only the tint
				// returns to the idle 0.35 alpha.
				if (rotateInInventory != null && rotateInInventory.enabled)
				{
					if ((bool)_sprRend)
					{
						_sprRend.color = new Color(1f, 1f, 1f, 0.35f);
					}
					return;
				}
				if (rotateInInventory != null)
				{
					rotateInInventory.enabled = true;
				}
				else
				{
					rotateInInventory = component.gameObject.AddComponent<RotateInInventory>();
				}
				rotateInInventory.slot = this;
				component2.OnPutInSlot();
				if ((bool)_sprRend)
				{
					_sprRend.color = new Color(1f, 1f, 1f, 0.35f);
				}
				objInSlot = component.gameObject;
			}
		}
	}

	[System.Obsolete]
	public void OnClose()
	{
	}

	[System.Obsolete]
	public void OnOpen()
	{
	}

	public void SetBaseInteract(bool _v)
	{
		if (objInSlot != null)
		{
			// GetComponentInChildren also checks the stored object itself.
			objInSlot.GetComponentInChildren<BaseInteract>().enabled = _v;
		}
	}

	private void FixedUpdate()
	{
		// Items parented to the slot are snapped to its origin on each physics step.
		if (objInSlot != null && objInSlot.transform.parent == transform)
		{
			objInSlot.transform.localPosition = Vector3.zero;
		}
		_sprRend.enabled = (objInSlot == null);
	}

	private void OnTriggerExit(Collider other)
	{
		VRTK_InteractableObject component = other.GetComponent<VRTK_InteractableObject>();
		if ((bool)component && !objInSlot && component.IsGrabbed())
		{
			if ((bool)_sprRend)
			{
				_sprRend.color = new Color(1f, 1f, 1f, 0.35f);
			}
			// Removing a handler that was never added has no effect, so this is correct whether or
			// not the enter check passed.
			component.InteractableObjectUngrabbed -= Interactobj_InteractableObjectUngrabbed;
		}
	}
}
