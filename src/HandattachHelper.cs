/*
 * Each frame, points this object's forward axis at its parent's position, then adds the fixed
 * handRotation offset to its local Euler angles.
 */
using UnityEngine;

public class HandattachHelper : MonoBehaviour
{
    public Vector3 handRotation;

    public void Update()
    {
        transform.forward = transform.parent.position - transform.position;
        transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x + handRotation.x, transform.localEulerAngles.y + handRotation.y, transform.localEulerAngles.z + handRotation.z);
    }
}
