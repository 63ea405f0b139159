/*
 * Root of one generated room piece. ApplyComponentOptions finalises a placed piece in a fixed
 * order: it removes optional objects at random and resolves every EitherOr child. It then deletes
 * the connection marker objects and lets a RandomComponentAttach add its part. The context action
 * gathers loose scene roots under this object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RoomComponent : MonoBehaviour
{
    [Range(0, 1)]
    public float probability = 1;
    [Header("Configuration")]
    public Transform startConnectPos;
    public Transform[] nextConnectPos;
    public MayDelete[] mayDeletes;

    [System.Serializable]
    public struct MayDelete
    {
        [Range(0, 1)] public float probToStay;
        public GameObject[] objs;
    }

    [ContextMenu("Parent Hierarchy")]
    public void PutEvFromHierInComp()
    {
        // Every root object whose tag is not in the excluded list becomes a child of this
        // transform.
        List<GameObject> _objs = SceneManager.GetActiveScene().GetRootGameObjects().ToList();

        for (int i = 0; i < _objs.Count; i++)
        {
            if (_objs[i].tag != "NonParentable" && _objs[i].tag != "RoomBounds" &&
                _objs[i].tag != "RoomActivator" && _objs[i].tag != "RoomComponent" &&
                _objs[i].tag != "PlayerCollisionObject" && _objs[i].tag != "PlayerWeapon")
            {
                _objs[i].transform.parent = transform;
            }
        }
    }

    public void ApplyComponentOptions(float _mayDeleteMultiplier = 1)
    {
        if (mayDeletes != null)
        {
            foreach (MayDelete _may in mayDeletes)
            {
                foreach (GameObject _obj in _may.objs)
                {
                    if (_obj != null && _obj.gameObject != null)
                    {
                        // Each object in a group is rolled on its own, so a group can end up
                        // partly kept.
                        if (!Util.IsValid(_may.probToStay))
                        {
                            DestroyImmediate(_obj.gameObject);
                        }
                    }
                }
            }
        }

        foreach (EitherOr _eitherOr in GetComponentsInChildren<EitherOr>())
        {
            _eitherOr.DecideEitherOr();
        }

        // Markers are destroyed immediately, so startConnectPos and nextConnectPos refer to
        // destroyed objects afterwards.
        if (startConnectPos != null)
        {
            DestroyImmediate(startConnectPos.gameObject);
        }

        foreach (Transform nextPos in nextConnectPos)
        {
            if (nextPos != null)
            {
                DestroyImmediate(nextPos.gameObject);
            }
        }

        RandomComponentAttach _randomCompAttach = GetComponent<RandomComponentAttach>();
        if (_randomCompAttach != null)
        {
            _randomCompAttach.AttachRandomComponent();
        }
    }

    [System.Obsolete]
    public void ConnectToComponent(Transform comp)
    {
        transform.rotation = comp.rotation;
        // The offset is measured after the rotation is copied, so startConnectPos lands exactly on
        // comp.position.
        Vector3 _diff = startConnectPos.transform.position - transform.position;
        transform.position = comp.position - _diff;
    }
}
