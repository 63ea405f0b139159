/*
 * Trigger that shoves the camera rig along this object's forward while objToWatch lives. Its death
 * disables this object, and OnDisable then unsubscribes the handler.
 */
using UnityEngine;
public class PushBackPlayer : MonoBehaviour
{
    public float pushbackFactor = 0.25f;
    public LivingBase objToWatch;

    private void OnEnable()
    {
        objToWatch.DeathEvent += ObjToWatch_DeathEvent;
    }

    private void OnDisable()
    {
        objToWatch.DeathEvent -= ObjToWatch_DeathEvent;
    }

    private void ObjToWatch_DeathEvent()
    {
        gameObject.SetActive(false);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (Util.IsPlayerTag(other.tag))
        {
            // The push scales with rig speed but never drops below pushbackFactor: with factor
            // 0.25, speed 4 moves 1 unit and speed 0.5 still moves 0.25.
            float _power = Mathf.Max(pushbackFactor, GameHandler.instance.cameraRigRB.velocity.magnitude * pushbackFactor);
            GameHandler.instance.cameraRig.position += transform.forward * _power;
        }
    }
}
