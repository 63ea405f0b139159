/*
 * Ranged enemy that fires a bulletToShoot prefab at the player's headset every bulletFrequency
 * seconds, if the player is closer than attackDistance, farther than stopAttackDistance and not
 * blocked by geometry. The same line-of-sight check sets seesPlayer, which makes Update turn the
 * wizard toward the headset.
 */
using System.Collections;
using UnityEngine;

public class WizardBase : EnemyBase {
    [Header("Wizard Infos")]
    public GameObject bulletToShoot;
    public float bulletFrequency;
    public float bulletSpeed;

    public float attackDistance;
    public float stopAttackDistance;

    private bool seesPlayer;

    public override void Start()
    {
        base.Start();
        StartCoroutine(FireBulletAtPlayer());
    }

    public override void Update()
    {
        base.Update();

        // seesPlayer only changes inside the attack band; outside it the last value is kept, so
        // the wizard can keep turning after the player leaves range.
        if (seesPlayer) {
            SmoothLook(GameHandler.instance.playerHeadset.position - transform.position, 3f);
        }
    }

    private IEnumerator FireBulletAtPlayer() {
        while(true) {
            yield return new WaitForSeconds(bulletFrequency);

            Transform target = GameHandler.instance.playerHeadset;

            float playerDistance = DistanceToPlayer();
            if (playerDistance < attackDistance) {
                if (playerDistance > stopAttackDistance) {
                    // Mask 1024 tests only layer 10, and any hit there blocks the shot. The bullet
                    // spawns 0.5 units ahead and aims from that point toward the headset.
                    if (!Physics.Linecast(transform.position, target.position, 1024)) {
                        GameObject go = Instantiate(bulletToShoot, transform.position, Quaternion.identity);
                        go.transform.position += transform.forward * 0.5f;
                        go.GetComponent<Rigidbody>().velocity = (target.position - go.transform.position).normalized * bulletSpeed;
                        seesPlayer = true;
                    } else {
                        seesPlayer = false;
                    }
                }
            }
        }
    }

}
