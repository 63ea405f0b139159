/*
 * Door marker on a room's edge used during generation. CalcDirection must run first, because it
 * sets orientation from the side of the room's bounds that lies behind the door. CheckForCloseWall
 * then probes one unit outward. If any box collider covers that point, or noCorridorWallObj is
 * unset, the marker is destroyed; otherwise noCorridorWallObj is shown and turned to that side.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
  
    public DOORTYPES doortype;
    public DOORDIRECTION orientation;

    public GameObject noCorridorWallObj;
    private bool _hasConnection;
    public void CalcDirection(Bounds b)
    {
        // Copy then shrink: Expand(-0.25) reduces each axis by 0.25 in total, 0.125 per side, so
        // probe points lying on the bounds surface do not count as inside.
        Bounds _innerBounds = new Bounds(b.center, b.size);
        _innerBounds.Expand(-0.25f);        
        
        Vector3 _up = new Vector3(1,-0.5f,0);
        Vector3 _down = new Vector3(-1,-0.5f,0);
        Vector3 _left = new Vector3(0,-0.5f,1);
        Vector3 _right = new Vector3(0,-0.5f,-1);
        Vector3 _pos = transform.position;
        
        // Each test steps one unit horizontally and half a unit up; NORTH means the point toward
        // -x is inside, so the room lies toward -x. The first match wins, and if none matches,
        // orientation keeps its previous value.
        if (_innerBounds.Contains(_pos - _up))
        {
            orientation = DOORDIRECTION.NORTH;
        } else if (_innerBounds.Contains(_pos - _down))
        {
            orientation = DOORDIRECTION.SOUTH;
        } else if (_innerBounds.Contains(_pos - _left))
        {
            orientation = DOORDIRECTION.WEST;
        } else if (_innerBounds.Contains(_pos - _right))
        {
            orientation = DOORDIRECTION.EAST;
        }

    }

    public void CheckForCloseWall ( GameObject[] _allComponents )
    {
        // The probe mirrors CalcDirection: half a unit up and one unit away from the room, so
        // NORTH probes +x.
        Vector3 _offset = new Vector3(0, 0.5f, 0);
        _hasConnection = true;
        switch (orientation)
        {
            case DOORDIRECTION.NORTH:
                _offset.x = 1;
                break;
            case DOORDIRECTION.EAST:
                _offset.z = -1;
                break;
            case DOORDIRECTION.SOUTH:
                _offset.x = -1;
                break;
            case DOORDIRECTION.WEST:
                _offset.z = 1;
                break;
        }

        foreach (GameObject _possibleObject in _allComponents)
        {
            if (_possibleObject.GetComponent<BoxCollider>())
            {
                if (_possibleObject.GetComponent<BoxCollider>().bounds.Contains(transform.position + _offset))
                {
                    _hasConnection = false;
                    break;
                }
            }
        }


        if (_hasConnection && noCorridorWallObj != null)
        {
            noCorridorWallObj.SetActive(true);
            switch (orientation)
            {
                case DOORDIRECTION.NORTH:
                    noCorridorWallObj.transform.rotation = Quaternion.Euler(0, -90, 0);
                    break;
                case DOORDIRECTION.EAST:
                    noCorridorWallObj.transform.rotation = Quaternion.identity;
                    break;
                case DOORDIRECTION.SOUTH:
                    noCorridorWallObj.transform.rotation = Quaternion.Euler(0, 90, 0);

                    break;
                case DOORDIRECTION.WEST:
                    noCorridorWallObj.transform.rotation = Quaternion.Euler(0, 180, 0);

                    break;
            }
        }
        else
        {
            // DestroyImmediate removes the marker at once, so callers must not touch this object
            // after the call.
            DestroyImmediate(gameObject);
            
        }
    }


}
