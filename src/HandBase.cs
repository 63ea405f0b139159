/*
 * A hand that acts as a sword weapon, with its physics body following a tracked hand box collider.
 * Start records that collider's local position and detaches this object. Update pins the collider
 * back in place, enables it only while that hand holds no item, and mutes the hit volume
 * otherwise. FixedUpdate drives controllerPhysics toward the collider through its velocity and
 * blends its rotation.
 */
using UnityEngine;
using VRTK;

public class HandBase : SwordBase
{
    [Header("Hand Config")]
    public Rigidbody inventoryToucher;

    public bool leftHand;
    public Rigidbody controllerPhysics;
    public BoxCollider originalHandBoxCol;

    private Vector3 _snapPos;
    public override void Start()
    {
        _snapPos = originalHandBoxCol.transform.localPosition;
        // Start does not call base.Start. Once unparented, this object moves only through its
        // physics, not with the controller hierarchy.
        transform.parent = null;
    }

    public override void DoHapticPulse()
    {
        if(leftHand)
            VRTK_ControllerHaptics.TriggerHapticPulse(VRTK_ControllerReference.GetControllerReference(GameHandler.instance.leftControllerEvents.gameObject), 1, 0.07f, 0.01f);
        else
            VRTK_ControllerHaptics.TriggerHapticPulse(VRTK_ControllerReference.GetControllerReference(GameHandler.instance.rightControllerEvents.gameObject), 1, 0.07f, 0.01f);
    }

    public override void Update()
    {
        base.Update();
        originalHandBoxCol.transform.localPosition = _snapPos;
        if (leftHand)
        {
            originalHandBoxCol.enabled = GameHandler.instance.itemInLeftController == null;
        }
        else
        {
            originalHandBoxCol.enabled = GameHandler.instance.itemInRightController == null;
        }
        volume = (originalHandBoxCol.enabled) ? 0.7f : 0;
    }

    private void FixedUpdate()
    {
        // The velocity is set to cover the whole gap in one fixed step, and angular velocity is
        // zeroed so only the lerp below rotates the body.
        controllerPhysics.velocity = (originalHandBoxCol.transform.position - transform.position) / Time.fixedDeltaTime;
        controllerPhysics.angularVelocity = Vector3.zero;
        // The rotation blend factor is 1 minus six times the distance. At 0.05 units apart it is
        // 0.7, and from about 0.167 units on it is 0, so the rotation holds while the body lags
        // far behind.
        float dist = Vector3.Distance(originalHandBoxCol.transform.position, transform.position) * 6;
        controllerPhysics.rotation = Quaternion.Lerp(controllerPhysics.rotation, originalHandBoxCol.transform.rotation, Mathf.Max(1 - dist, 0));
    }
}
