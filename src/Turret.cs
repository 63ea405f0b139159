/*
 * While enabled, waits shootIntervallInSecs and then spawns one bullet at each spawn point,
 * sending it away from a point half a unit above the turret.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One singluar (!1!) turret from the boss fight. Shoots balls in all directions :)
/// </summary>
public class Turret : MonoBehaviour
{
    public GameObject[] spawnPoses;
    public float shootIntervallInSecs;
    public GameObject shootBullet;
    public float bulletSpeed = 3;
    Vector3 basePos = new Vector3(0,0.5f,0);
    private Collider coll;
    void OnEnable()
    {
        coll = GetComponent<Collider>();
        StartCoroutine(ShootTurret());
    }

    void OnDisable()
    {
        // A later enable starts a fresh loop that waits a full interval first.
        StopAllCoroutines();
    }

    IEnumerator ShootTurret()
    {
        while (true)
        {
            yield return new WaitForSeconds(shootIntervallInSecs);
            foreach(var go in spawnPoses)
            {
                var instanceBullet = Instantiate(shootBullet, go.transform.position, Quaternion.identity);
                instanceBullet.GetComponent<Rigidbody>().velocity = 
                    (go.transform.position - transform.position - basePos).normalized * bulletSpeed;
                Physics.IgnoreCollision(instanceBullet.GetComponent<Collider>(), coll);
            }
        }
     }
}
