/*
 * Places random decorations on chosen wall meshes during world generation. Decorate gathers the
 * Static-layer children whose mesh is listed, shuffles them, and finds each mesh's centre once
 * through a cache keyed by mesh. Each WallInfo rule is filtered by name flags, picks a count, and
 * places prefabs around the wall centre in the wall's local space. If a rule asks for it, a placed
 * decoration is removed when its bounds overlap a collider marked with ConsiderDuringWallDeco.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class WallDecorator : MonoBehaviour
{
    public Mesh[] wallsToConsiderDuringGen;

    public WallInfo[] decorationInfos;

    /// <summary>
    /// One decoration rule. The count comes from amountPerWall reduced by up to randomness.
    /// Placement is the wall centre plus offset plus a random spread of up to ±
    /// maxDistancesFromMiddle per axis, rotated with the wall plus extraYRotation.
    /// </summary>
    [System.Serializable]
    public class WallInfo
    {
        public string identifier;
        public GameObject[] possibleDecos;

        [Header("Basic Config")]
        public float amountPerWall;
        [Range(0, 1)]
        public float randomness;
        public string needsFlag;
        [Header("Positioning")]
        public Vector3 maxDistancesFromMiddle;
        public Vector3 offset;
        public float extraYRotation=0;
        public bool canBeOverNothingness;
        public bool canOnlyBeOverNothingness;
        public bool checkCollisions;
    }
    
    [ContextMenu("DECORATE")]
    public void Decorate(WorldGeneratorEvolved wge)
    {
        var _array = GetComponentsInChildren<Transform>().Where(x => x.GetComponent<MeshFilter>() != null && wallsToConsiderDuringGen.Contains(x.GetComponent<MeshFilter>().sharedMesh) && x.gameObject.layer == LayerMask.NameToLayer("Static")).ToArray();
        Util.Shuffle(_array);

        // Local-space mesh centres are cached because many walls share one mesh. Each cached
        // centre is turned into world space with the current wall's transform.
        var _middleList = new Dictionary<Mesh, Vector3>();

        // These are the obstacles for the collision check. Entries can be null where the marked
        // object has no Collider, and the check skips them.
        List<Collider> _colliders = wge.GetComponentsInChildren<ConsiderDuringWallDeco>().Select(x => x.GetComponent<Collider>()).ToList();
        foreach (var _trans in _array)
        {
            if (_trans.name.Contains("NOWALLDECO"))
            {
                continue;
            }
            var _mesh = _trans.GetComponent<MeshFilter>().sharedMesh;

            Vector3 _middlePoint = Vector3.zero;
            if (_middleList.ContainsKey(_mesh))
            {
                _middlePoint = _trans.TransformPoint(_middleList[_mesh]);
            }
            else
            {
                var _middle = Util.GetMiddleOfMesh(_mesh);
                _middleList.Add(_mesh, _middle);
                _middlePoint = _trans.TransformPoint(_middle);
            }

            foreach (var _wallInfo in decorationInfos)
            { 
                if (_wallInfo.needsFlag.Length>0 && !_trans.name.Contains(_wallInfo.needsFlag))
                {
                    continue;
                }
                if (Util.IsValid(_wallInfo.amountPerWall))
                {
                    // Walls named with "NoBottomMarker" get only rules that allow being over
                    // nothingness, and canOnlyBeOverNothingness limits a rule to those walls.
                    if (_trans.name.Contains("NoBottomMarker") && !_wallInfo.canBeOverNothingness)
                    {
                        continue;
                    }
                    if (!_trans.name.Contains("NoBottomMarker") && _wallInfo.canOnlyBeOverNothingness)
                    {
                        continue;
                    }
                    // For example, amountPerWall 4 with randomness 0.5 scales by 0.5 to 1, giving
                    // 2 to 4 decorations, and never fewer than 1.
                    var _finalAmount = Mathf.Max(1, Mathf.RoundToInt(_wallInfo.amountPerWall * Random.Range(1-_wallInfo.randomness, 1)));
                    for (int i = 0; i < _finalAmount; i++)
                    {
                        GameObject _baseObj = null;
                        // Objects are only created in play mode. Otherwise the null check skips
                        // every iteration.
                        if (Application.isPlaying)
                        {
                            _baseObj = Instantiate(_wallInfo.possibleDecos[Random.Range(0, _wallInfo.possibleDecos.Length)], _trans);
                        }
                        if (_baseObj == null)
                        {
                            continue;
                        }

                        var _randVector = Util.RandVector(-_wallInfo.maxDistancesFromMiddle, _wallInfo.maxDistancesFromMiddle);
                        // The middle is taken back into the wall's local space, where the offset
                        // and the random spread are given too.
                        var _finalVector = _trans.InverseTransformPoint(_middlePoint) + _wallInfo.offset + _randVector;
                        _baseObj.transform.localPosition = _finalVector;
                        // Yaw follows the wall's world Y rotation plus extraYRotation, and the
                        // prefab's own X and Z angles are kept.
                        _baseObj.transform.rotation = Quaternion.Euler(_baseObj.transform.eulerAngles.x, _trans.eulerAngles.y + _wallInfo.extraYRotation, _baseObj.transform.eulerAngles.z);

                        

                        if (_wallInfo.checkCollisions)
                        {
                            // Triggers are left out, and the ornament's own colliders are skipped.
                            var _collidersToCheckWith = _baseObj.GetComponentsInChildren<Collider>().Where(x => !x.isTrigger).ToList();
                            // Decorations placed earlier are not in this list, so they are never
                            // compared with each other.
                            _collidersToCheckWith.AddRange(_colliders);
                            var _createdCollider = _baseObj.GetComponent<Collider>();

                            foreach (var _col in _collidersToCheckWith)
                            {
                                if (_col != null && _col.transform.IsChildOf(_baseObj.transform))
                                {
                                    continue;
                                }
                                if (_col == null)
                                {
                                    continue;
                                }
                                // Without a Collider on the decoration's root, nothing is compared
                                // and the decoration stays.
                                if (_createdCollider == null)
                                {
                                    break;
                                }
                                // World-space axis-aligned bounds are compared. The first overlap
                                // destroys the decoration at once and ends the check.
                                if (_col.bounds.Intersects(_createdCollider.bounds))
                                {
                                    if (_baseObj != null)
                                    {
                                        DestroyImmediate(_baseObj.gameObject);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

}
