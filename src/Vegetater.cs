/*
 * Scatters vegetation prefabs over the Ground-layer meshes under this object. Vegetate finds each
 * eligible mesh, works out its world-space centre from the vertex bounds, and applies every
 * VegetateInfo rule to it. Each rule picks a count, draws positions around the centre with
 * GetNewProposedPosition, and instantiates random prefabs under the tile. Objects are only created
 * while the application is playing, so running it from the editor menu places nothing.
 */
using UnityEngine;
using System.Linq;
public class Vegetater : MonoBehaviour
{
    public Mesh[] limitToMesh;
    public VegetateInfo[] vegetationInfos;

    /// <summary>
    /// One vegetation rule. amountPer4Tile is scaled down by up to randomness, needsFlag and
    /// ignoreOnTile filter tiles by name, and the two distance vectors set the per-axis offsets
    /// around the tile centre.
    /// </summary>
    [System.Serializable]
    public class VegetateInfo
    {
        public string identifier;
        public bool ignoreOnLowGraphics;

        [Header("Basic Config")]
        public float amountPer4Tile;
        public string ignoreOnTile;
        [Range(0, 1)]
        public float randomness;
        public string needsFlag;
        public Vector3 maxDistFromCenter;
        public Vector3 minDistFromCenter;
        public GameObject[] vegetationObjects;
    }

    /// <summary>
    /// Each axis is drawn separately by Util.RandomWithExclusion. The outer span is middle ± max,
    /// and middle ± min is passed as the inner bounds.
    /// </summary>
    private Vector3 GetNewProposedPosition(Vector3 _middleWorldPos, Vector3 _minDistFromCenter, Vector3 _maxDistFromCenter)
    {
        var _middle = _middleWorldPos;
        return new Vector3(Util.RandomWithExclusion(_middle.x - _maxDistFromCenter.x, _middle.x + _maxDistFromCenter.x, _middle.x - _minDistFromCenter.x, _middle.x + _minDistFromCenter.x)
          , Util.RandomWithExclusion(_middle.y - _maxDistFromCenter.y, _middle.y + _maxDistFromCenter.y, _middle.y - _minDistFromCenter.y, _middle.y + _minDistFromCenter.y),
           Util.RandomWithExclusion(_middle.z - _maxDistFromCenter.z, _middle.z + _maxDistFromCenter.z, _middle.z - _minDistFromCenter.z, _middle.z + _minDistFromCenter.z));
    }

    [ContextMenu("VEGETATE")]
    public void Vegetate()
    {
        // Candidates are this object and every descendant on the Ground layer. Those without a
        // MeshFilter or whose name contains "#novegetate" are then skipped.
        var _array = GetComponentsInChildren<Transform>().Where(x => x.gameObject.layer == LayerMask.NameToLayer("Ground")).ToArray();
        foreach (var _trans in _array)
        {
            if (_trans.GetComponent<MeshFilter>() == null)
            {
                continue;
            }
            if (_trans.name.Contains("#novegetate"))
            {
                continue;
            }
            var _mesh = _trans.GetComponent<MeshFilter>().sharedMesh;
            var _meshCol = _trans.GetComponent<MeshCollider>();
            // A MeshCollider's mesh takes precedence over the rendered mesh for the bounds.
            if (_meshCol != null)
            {
                _mesh = _meshCol.sharedMesh;
            }

            // An empty or null limitToMesh lets every mesh through.
            if (limitToMesh == null || limitToMesh.Length == 0 || limitToMesh.Contains(_mesh))
            {

                Vector3[] vertices = _mesh.vertices;

                var _min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                var _max = new Vector3(float.MinValue, float.MinValue, float.MinValue);


                // Builds the local axis-aligned bounds from the vertices.
                foreach (Vector3 vertex in vertices)
                {
                    if (vertex.x < _min.x) _min.x = vertex.x;
                    if (vertex.y < _min.y) _min.y = vertex.y;
                    if (vertex.z < _min.z) _min.z = vertex.z;
                    if (vertex.x > _max.x) _max.x = vertex.x;
                    if (vertex.y > _max.y) _max.y = vertex.y;
                    if (vertex.z > _max.z) _max.z = vertex.z;
                }

                Vector3 worldMinBounds = _trans.TransformPoint(_min);
                Vector3 worldMaxBounds = _trans.TransformPoint(_max);
                // The transform is affine, so the midpoint of the two transformed corners equals
                // the transformed local centre, even under rotation.
                Vector3 worldMiddlePoint = (worldMinBounds + worldMaxBounds) * 0.5f;
                foreach (var _vegetateInfo in vegetationInfos)
                {
                    if (_vegetateInfo.ignoreOnLowGraphics && !Settings.highGraphics)
                    {
                        continue;
                    }
                    // An empty needsFlag applies the rule to every tile. Otherwise the tile's name
                    // must contain it.
                    if (_vegetateInfo.needsFlag.Length > 0 && !_trans.name.Contains(_vegetateInfo.needsFlag))
                    {
                        continue;
                    }
                    // ignoreOnTile is a comma-separated list compared against the first character
                    // of the parent's name. For example, "A,C" skips tiles whose parent is named
                    // "Corner".
                    if (_vegetateInfo.ignoreOnTile.Split(',').Contains(_trans.parent.name[0].ToString()))
                    {
                        print("Ignored Tile in Vegetator");
                        continue;
                    }
                    if (Util.IsValid(_vegetateInfo.amountPer4Tile))
                    {
                        var _succeeded = true;

                        // For example, amount 8 with randomness 0.25 scales by 0.75 to 1, giving 6
                        // to 8 objects, and at least 1 always.
                        var _finalAmount = Mathf.Max(1, Mathf.RoundToInt(_vegetateInfo.amountPer4Tile * Random.Range(1 - _vegetateInfo.randomness, 1)));
                        for (int i = 0; i < _finalAmount; i++)
                        {
                            var _proposedPos = GetNewProposedPosition(worldMiddlePoint, _vegetateInfo.minDistFromCenter, _vegetateInfo.maxDistFromCenter);
                            if (_succeeded)
                            { 
                                GameObject _baseObj = null;
                                if (Application.isPlaying)
                                {
                                    _baseObj = Instantiate(_vegetateInfo.vegetationObjects[Random.Range(0, _vegetateInfo.vegetationObjects.Length)], _trans);
                                }
                                if (_baseObj == null)
                                {
                                    continue;
                                }
                                _baseObj.transform.position = _proposedPos + new Vector3(0, GetRandEpsilon(), 0);
                                // Random.Range(0, 4) on ints yields 0 to 3, so the Y rotation
                                // snaps to 0, 90, 180 or 270 degrees while the prefab's X and Z
                                // are kept.
                                _baseObj.transform.rotation = Quaternion.Euler(_baseObj.transform.eulerAngles.x, Random.Range(0, 4)*90, _baseObj.transform.eulerAngles.z);
                                
                            }
                        }
                    }

                }
            }
        }
    }
    /// <summary>
    /// Returns a tiny random height of at most 0.0003, added so that placed objects do not all sit
    /// at exactly the same height.
    /// </summary>
    private float GetRandEpsilon()
    {
        return Random.Range(0f, 0.0003f);
    }
}
