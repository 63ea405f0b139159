/*
 * Attaches one randomly chosen room component to an attach point, at most once per instance. It
 * tries up to 100 random picks, keeping the first candidate whose probability Util.IsValid
 * accepts, and attaches nothing if none is accepted. The copy is then turned to the combined yaw
 * and moved so its own start connector sits on the attach point.
 */
using UnityEngine;

public class RandomComponentAttach : MonoBehaviour
{
    [Header("Configuration")]
    public RoomComponent[] possibleComponents;
    public Transform attachPoint;

    bool _attached;

    [ContextMenu("Attach")]
    public void AttachRandomComponent() {
        if (_attached)
            return;
        _attached = true;

        RoomComponent _currentComponent = null;


        for (int i = 0; i < 100; i++)
        { // Try out 100 (infinitely can crash unity) times
            int _index = Random.Range(0, possibleComponents.Length);
            if (Util.IsValid(possibleComponents[_index].probability))
                _currentComponent = possibleComponents[_index];
            if (_currentComponent != null)
                break;
        }

        if(_currentComponent == null)
        {
            return;
        }



        // worldPositionStays true leaves the copy at the prefab's world pose until it is placed
        // below.
        RoomComponent _instance = Instantiate(_currentComponent.gameObject, this.transform, true).GetComponent<RoomComponent>();

        // Rotation is set first because the connector offset used for placing depends on it.
        _instance.transform.rotation = Quaternion.Euler(0, this.transform.localEulerAngles.y + attachPoint.localEulerAngles.y, 0);
        // Moves the root by the connector's offset, e.g. attach point at (10,0,0) and connector 2
        // units along +x from the root puts the root at (8,0,0).
        _instance.transform.position = attachPoint.transform.position - (_instance.startConnectPos.transform.position - _instance.transform.position);
    }
}
