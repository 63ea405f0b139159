/*
 * Kills the LivingBase on this object when anything not tagged PlayerWeapon hits it faster than
 * minVelocityMagnitudeToKill.
 */
using UnityEngine;

[RequireComponent(typeof(LivingBase))]
[System.Obsolete("Use CollisionEnhancer Instead")]
public class KillOnCollide : MonoBehaviour
{
    public float minVelocityMagnitudeToKill;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag != "PlayerWeapon")
        {
            // Strictly greater, so a hit at exactly the threshold does not kill.
            if (collision.relativeVelocity.magnitude > minVelocityMagnitudeToKill)
            {
                GetComponent<LivingBase>().OnDeath(null);
            }
        }
    }
}
