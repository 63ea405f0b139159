/*
 * Switches off or destroys chosen components and objects when the LivingBase on the same object
 * raises its death event. The handler is attached in OnEnable and detached in OnDisable, so a
 * death while this component is disabled is ignored. With a non-zero delay the work is deferred
 * through Invoke by method name, which is why DisableAll keeps its exact name.
 */
using UnityEngine;

[RequireComponent(typeof(LivingBase))]
public class DisableOnDeath : MonoBehaviour
{
    public bool destroy = false;
    public float delay = 0;
    public MonoBehaviour[] behavioursToDisable;
    public Light[] lightsToDisable;
    public Collider[] collidersToDisable;
    public GameObject[] gameObjectsToDisable;

    void OnEnable()
    {
        GetComponent<LivingBase>().DeathEvent += DisableOnDeath_DeathEvent;
    }

    private void DisableOnDeath_DeathEvent()
    {
        // Only a delay of exactly zero runs at once; any other value is handed to Invoke.
        if(delay == 0)
        {
            DisableAll();
        } else
        {
            Invoke("DisableAll", delay);
        }
    }

    void DisableAll()
    {
        if (destroy)
        {
            // Each array is widened to Object[] so one DestroyArray serves components and
            // GameObjects alike; destroying a component removes just that component, not its
            // GameObject.
            Object[] o = behavioursToDisable;
            DestroyArray(o);
            o = lightsToDisable;
            DestroyArray(o);
            o = collidersToDisable;
            DestroyArray(o);
            o = gameObjectsToDisable;
            DestroyArray(o);
        } else
        {
            foreach (MonoBehaviour m in behavioursToDisable)
            {
                m.enabled = false;
            }
            foreach (Light l in lightsToDisable)
            {
                l.enabled = false;
            }
            foreach (Collider c in collidersToDisable)
            {
                c.enabled = false;
            }
            foreach (GameObject g in gameObjectsToDisable)
            {
                g.SetActive(false);
            }
        }
    }

    void DestroyArray(Object[] _objs)
    {
        foreach (Object o in _objs)
        {
            Destroy(o);
        }
    }

    void OnDisable()
    {
        GetComponent<LivingBase>().DeathEvent -= DisableOnDeath_DeathEvent;
    }
}
