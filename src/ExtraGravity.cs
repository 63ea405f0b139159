/*
 * Adds a constant acceleration to the Rigidbody on every physics step, independent of its mass.
 */
using UnityEngine;

public class ExtraGravity : MonoBehaviour
{
    public Vector3 force;

    Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        rb.AddForce(force, ForceMode.Acceleration);
    }

}
