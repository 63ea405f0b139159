/*
 * Fires one bullet along this object's right axis when the player collision object enters the
 * trigger, then blocks further shots for shootInterval seconds.
 */
using UnityEngine;

[System.Obsolete]
public class ShootingTrap : MonoBehaviour
{
    public float shootInterval = 2;
    public float shootSpeed = 2;
    public GameObject bulletToShoot;
    private float shootIntervalTimer = 0;

    void OnTriggerEnter(Collider other)
    {
        if (shootIntervalTimer <= 0 && other.tag == "PlayerCollisionObject" )
        {
            Instantiate(bulletToShoot, transform.position + transform.right * 0.5f, Quaternion.identity).GetComponent<Rigidbody>().velocity =
                transform.right * shootSpeed;
            shootIntervalTimer = shootInterval;
        }
    }

    void Update()
    {
        // The timer goes on falling below zero while idle, which still passes the check.
        shootIntervalTimer -= Time.deltaTime;
    }
}
