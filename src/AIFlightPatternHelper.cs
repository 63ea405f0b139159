/*
 * On every trigger entry, scales the flight pattern's stored speed axis by axis and applies the
 * result as the rigidbody's new velocity. For example, forceMultiply (-1,1,1) turns speed (2,0,2)
 * into (-2,0,2). Changes build on each other across entries.
 */
using UnityEngine;

public class AIFlightPatternHelper : MonoBehaviour
{
    public Vector3 forceMultiply;
    public Rigidbody rigidb;
    public AIFlightPattern flightPattern;
    private void OnTriggerEnter(Collider other)
    {
        flightPattern.flightSpeed = new Vector3(
            flightPattern.flightSpeed.x * forceMultiply.x,
            flightPattern.flightSpeed.y * forceMultiply.y,
            flightPattern.flightSpeed.z * forceMultiply.z
            );
        rigidb.velocity = flightPattern.flightSpeed;
    }
}
