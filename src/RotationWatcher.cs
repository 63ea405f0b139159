/*
 * Adjusts Rigidbody rotation by mode. On startup it resets the centre of mass to the local origin
 * and the inertia tensor rotation to identity; otherwise, every physics step it keeps only the
 * local rotation about y.
 */
using UnityEngine;

public class RotationWatcher : MonoBehaviour
{
    public enum MODE
    {
        UPDATE_VALUES_ON_STARTUP, FORCE_LOCAL_ROTATION
    }
    public MODE mode = MODE.UPDATE_VALUES_ON_STARTUP;

    void Start()
    {
        if (mode == MODE.UPDATE_VALUES_ON_STARTUP)
        {
            // This mode requires a Rigidbody on the same object.
            Rigidbody rb = GetComponent<Rigidbody>();
            rb.centerOfMass = Vector3.zero;
            rb.inertiaTensorRotation = Quaternion.identity;
        }
    }

    void FixedUpdate()
    {
        if (mode == MODE.FORCE_LOCAL_ROTATION)
        {
            Vector3 rot = transform.localRotation.eulerAngles;
            // Zeroing the x and z Euler angles keeps only yaw, so a tilted object snaps upright
            // each physics step.
            rot.x = 0;
            rot.z = 0;
            transform.localRotation = Quaternion.Euler(rot);
        }
    }
}
