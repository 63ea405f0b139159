using UnityEngine;

/// <summary>
/// The instantly destructuble barred in the second and third level. Disappears upon destroying the lock of the same pair
/// </summary>
public class PrisonDoor : MonoBehaviour
{
    public Lock correspondingLock;
    public GameObject closedCollider;
    private Collider _thisCollider;
    
    // Start is called before the first frame update
    void Start()
    {
        // A door with a lock stays frozen and non-colliding until the lock dies; a door without
        // one loses its closed collider at once.
        if (correspondingLock)
        {
            _thisCollider = GetComponent<Collider>();
            _thisCollider.enabled = false;

            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

            correspondingLock.GetComponent<LivingBase>().DeathEvent += PrisonDoor_DeathEvent;
        }
        else
            Destroy(closedCollider);

        // The hinge pivots on the parent's world position, set for locked and unlocked doors
        // alike.
        GetComponent<HingeJoint>().connectedAnchor = transform.parent.transform.position;
    }

    /// <summary>
    /// Unlocking lets the door swing freely on its vertical axis, with light damping so it settles.
    /// </summary>
    private void PrisonDoor_DeathEvent()
    {
        Destroy(closedCollider);
        _thisCollider.enabled = true;
        GetComponent<Rigidbody>().angularDrag = 0.2f;
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }
}
