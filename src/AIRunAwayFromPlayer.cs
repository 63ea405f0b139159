/*
 * Once its AI sees the target, keeps customTarget one unit from this object, directly away from
 * the player, every frame, and destroys the object after timeToStayAliveOnRun seconds.
 */
using UnityEngine;

[RequireComponent(typeof(AIWalkToEnemy))]
public class AIRunAwayFromPlayer : MonoBehaviour
{
    public Transform customTarget;
    public float timeToStayAliveOnRun = 20;

    bool _seenPlayer;
    float _stayAliveTimer;

    void Start()
    {
        GetComponent<AI>().OnSeesTarget += AIRunAwayFromPlayer_OnSeesTarget;
    }

    private void AIRunAwayFromPlayer_OnSeesTarget()
    {
        _seenPlayer = true;
    }

    void Update()
    {
        if (_seenPlayer)
        {
            _stayAliveTimer += Time.deltaTime;

            if (_stayAliveTimer > timeToStayAliveOnRun)
            {
                Destroy(gameObject);
                _seenPlayer = false;
            }

            // Example: with the player at the origin and this object at (3,0,4), the target goes
            // to (3.6,0,4.8).
            customTarget.transform.position = transform.position - (GameHandler.instance.playerLiving.transform.position - transform.position).normalized;
        }
    }
}
