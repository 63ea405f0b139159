/*
 * In-game door that switches between open and closed. OnSpawnFromGenerator aligns it with a
 * generator marker at the same spot. CloseDoor and OpenDoor are exact mirrors, flipping the mesh,
 * activator, door object, blocking collider and setActiveOnClose list together.
 */
using UnityEngine;

public class DoorIngameObj : MonoBehaviour
{
    public DOORTYPES doortype;
    public Mesh closedMesh;
    public Mesh openedMesh;
    public GameObject doorObj;
    public DoorPropRoomActivator doorActivator;
    public Collider closedCollider;
    public MeshFilter meshFilter;
    [Header("SetActiveOnClose")]
    public GameObject[] setActiveOnClose;

    public void OnSpawnFromGenerator()
    {
        // Markers within 0.1 units count as the same spot, and each one needs a Door component.
        // The default rotation suits NORTH or SOUTH markers; for any other orientation, or when no
        // marker matches, the door turns 90 degrees about y.
        GameObject[] _doorMarkers = GameObject.FindGameObjectsWithTag("DoorMarker");
        bool _hasMarker = false;

        foreach (GameObject _marker in _doorMarkers)
        {
            if ( Vector3.Distance(transform.position, _marker.transform.position) < 0.1f )
            {
                DOORDIRECTION _dir = _marker.GetComponent<Door>().orientation;
                if (_dir == DOORDIRECTION.NORTH || _dir == DOORDIRECTION.SOUTH)
                {
                    _hasMarker = true;
                    break;
                }
            }
        }

        if (!_hasMarker)
        {
            transform.Rotate(0,90,0);
        }
    }

    public void CloseDoor()
    {
        meshFilter.sharedMesh = closedMesh;
        doorActivator.enabled = false;
        doorObj.SetActive(false);
        closedCollider.enabled = true;
        foreach (GameObject _toSetActive in setActiveOnClose)
        {
            _toSetActive.SetActive(true);
        }
    }
    public void OpenDoor()
    {
        meshFilter.sharedMesh = openedMesh;
        doorActivator.enabled = true;
        doorObj.SetActive(true);
        closedCollider.enabled = false;
        foreach (GameObject _toSetActive in setActiveOnClose)
        {
            _toSetActive.SetActive(false);
        }
    }
}
