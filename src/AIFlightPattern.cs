/*
 * When the INVERT_ON_WALLS pattern is chosen, sets up the rigidbody for constant-velocity straight
 * flight; the CIRCLE pattern changes nothing here. AIFlightPatternHelper later rewrites
 * flightSpeed and the velocity on trigger contacts.
 */
using UnityEngine;

public class AIFlightPattern : MonoBehaviour
{
    public enum PATTERN
    {
        CIRCLE,
        INVERT_ON_WALLS
    }

    public PATTERN flightPattern;

    [Header("Configuration")]
    public Vector3 flightSpeed = new Vector3(2f, 0f, 2f);

    private Rigidbody _rb;

    void Start()
    {
        _rb = GetComponent<Rigidbody>();
        if(flightPattern == PATTERN.INVERT_ON_WALLS)
        {
            // Frozen rotation and zero drag keep the starting velocity unchanged until something
            // alters it.
            _rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            _rb.drag = 0f;
            _rb.angularDrag = 0f;
            _rb.velocity = flightSpeed;
        }

    }
}
