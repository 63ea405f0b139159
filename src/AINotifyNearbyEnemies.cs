/*
 * When its AI first sees the target, waits notifyDelay seconds and then calls OnSeePlayer on every
 * Enemy-tagged object with an AI within notifyRadius, itself included.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AI))]
public class AINotifyNearbyEnemies : MonoBehaviour
{
    [Header("Configuration")]
    public float notifyRadius;
    public float notifyDelay;
    bool hasNotified = false;

    void OnEnable()
    {
        GetComponent<AI>().OnSeesTarget += AINotifyNearbyEnemies_OnSeesPlayer;
    }

    void OnDisable()
    {
        GetComponent<AI>().OnSeesTarget -= AINotifyNearbyEnemies_OnSeesPlayer;
    }

    private void AINotifyNearbyEnemies_OnSeesPlayer()
    {
        // hasNotified is never reset, so this happens at most once per component.
        if (!hasNotified)
        {
            hasNotified = true;
            Invoke("Notify", notifyDelay);
        }
    }

    void Notify()
    {
        var allEnemies = GameObject.FindGameObjectsWithTag("Enemy").Where(x => x.GetComponent<AI>() != null);

        foreach (var enemy in allEnemies)
        {
            // An enemy exactly at notifyRadius still counts.
            if (!(Vector3.Distance(transform.position, enemy.transform.position) > notifyRadius))
            {
                enemy.GetComponent<AI>().OnSeePlayer();
            }

        }
    }

}
