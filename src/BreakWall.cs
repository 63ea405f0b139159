/*
 * When this object's LivingBase dies, a secret room is switched on. On enable it tests two points,
 * one unit to each side along the local right axis, against every RoomBounds-tagged box collider.
 * It keeps a bound that contains either point and whose name contains Secret.
 */
using UnityEngine;
using System.Linq;

public class BreakWall : MonoBehaviour 
{

    public GameObject roomToActivate;
    LivingBase lv;
    void OnEnable()
    {
        lv = GetComponent<LivingBase>();
        lv.DeathEvent += Lv_DeathEvent;
        FindRoomToActivate();
    }

    private void FindRoomToActivate()
    {
        GameObject[] objectsInside = GameObject.FindGameObjectsWithTag("RoomBounds");
        Vector3 firstTest = transform.position + transform.right;
        Vector3 secondTest = transform.position - transform.right;
        foreach (GameObject bounds in objectsInside)
        {
            Bounds myBound = bounds.GetComponent<BoxCollider>().bounds;
            if (myBound.Contains(firstTest) || myBound.Contains(secondTest))
            {
                // If several secret bounds contain a test point, the last one found is kept.
                if (bounds.name.Contains("Secret"))
                {
                    roomToActivate = bounds;
                }
            }
        }
    }

    void OnDisable()
    {
        lv.DeathEvent -= Lv_DeathEvent;
    }

    private void Lv_DeathEvent()
    {

        roomToActivate.SetActive(true);
    }
}
