/*
 * Shows a small inventory attached to the left controller when it faces the headset. Outside the
 * modder, OpenCheck runs every 0.2 s and compares the headset-to-controller direction with the
 * panel's forward. Under 50 degrees the panel pops up, over 70 it shrinks, and between the two it
 * keeps its state.
 */
using UnityEngine;
using VRTK;

public class QuickInventory : UtilBehavior
{

	private Transform leftController;

	private Transform rightController;

	public bool _isOpen;

	private void Start()
	{
		transform.localScale = Vector3.zero;
		leftController = GameHandler.instance.leftControllerEvents.transform;
		transform.SetParent(this.leftController);
		if (!GameHandler.IN_MODDER)
        {
			InvokeRepeating("OpenCheck", 0f, 0.2f);
		}
	}

	private void OpenCheck()
	{
		Vector3 from = this.leftController.position - GameHandler.instance.playerHeadset.position;
		transform.localRotation = Quaternion.Euler(13.48f, 101.45f, 222f);
		transform.localPosition = new Vector3(-0.0439f, 0.0143f, -0.0817f);
		float num = Vector3.Angle(from, transform.forward);
		if (num < 50f && !_isOpen)
		{
			StartCoroutine(PopUp(16f));
			_isOpen = true;
		}
		else if (num > 70f && _isOpen && gameObject.activeSelf)
		{
			StartCoroutine(Shrink(16f));
			_isOpen = false;
		}
	}
}
