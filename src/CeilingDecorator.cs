/*
 * Scatters decoration prefabs over ceiling meshes. Decorate visits each transform under this
 * object whose lowercased name contains "ceiling" and that sits on the Static layer, and finds the
 * world-space center of its mesh bounds. For each DecorateInfo it then draws a count and proposes
 * positions around that center through GetNewProposedPosition. When wallInfluence passes, each
 * proposal is checked against the nearest vertex of the Static meshes and redrawn up to 20 times.
 * Accepted positions get a random prefab, parented to the ceiling tile, with a quarter-turn yaw.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CeilingDecorator : MonoBehaviour
{
    /// <summary>
    /// Decoration rules applied in array order to every matching tile; entries are independent, so
    /// one tile can receive objects from several of them.
    /// </summary>
    public DecorateInfo[] decorationInfos;

    /// <summary>
    /// Each axis is drawn on its own through Util.RandomWithExclusion, which gets the outer range
    /// center ± max and the inner band center ± min. For example, center x 10 with min 1 and max 3
    /// passes 7..13 as the outer range and 9..11 as the excluded band.
    /// </summary>
    private Vector3 GetNewProposedPosition
    (
        Vector3 _middleWorldPos,
        Vector3 _minDistFromCenter,
        Vector3 _maxDistFromCenter
    )
    {
        Vector3 _center = _middleWorldPos;
        return new Vector3
        (
            x: Util.RandomWithExclusion(_center.x - _maxDistFromCenter.x, _center.x + _maxDistFromCenter.x,
                _center.x - _minDistFromCenter.x, _center.x + _minDistFromCenter.x),
            y: Util.RandomWithExclusion(_center.y - _maxDistFromCenter.y, _center.y + _maxDistFromCenter.y,
                _center.y - _minDistFromCenter.y, _center.y + _minDistFromCenter.y),
            z: Util.RandomWithExclusion(_center.z - _maxDistFromCenter.z, _center.z + _maxDistFromCenter.z,
                _center.z - _minDistFromCenter.z, _center.z + _minDistFromCenter.z)
        );
    }

    /// <summary>
    /// Listed in the component's context menu so it can be run from the Inspector; prefabs are only
    /// instantiated while the application is playing.
    /// </summary>
    [ContextMenu("DECORATE")]
    public void Decorate()
    {
        // GetComponentsInChildren includes this object itself, so the root is also tested against
        // the name and layer filters.
        foreach (Transform _t in
                 GetComponentsInChildren<Transform>().Where(x => x.name.ToLower().Contains("ceiling"))
                     .Where(x => x.gameObject.layer == LayerMask.NameToLayer("Static")))
        {
            if (_t.GetComponent<MeshFilter>() == null)
            {
                continue;
            }

            Vector3[] _vert = _t.GetComponent<MeshFilter>().sharedMesh.vertices;

            // The box starts inverted at float.MaxValue and float.MinValue, so the first vertex
            // sets both corners; each axis then widens independently, giving the local
            // axis-aligned bounds.
            Vector3 _bm = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 _tm = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Vector3 _tempVert in _vert)
            {
                if (_tempVert.x < _bm.x)
                {
                    _bm.x = _tempVert.x;
                }

                if (_tempVert.y < _bm.y)
                {
                    _bm.y = _tempVert.y;
                }

                if (_tempVert.z < _bm.z)
                {
                    _bm.z = _tempVert.z;
                }

                if (_tempVert.x > _tm.x)
                {
                    _tm.x = _tempVert.x;
                }

                if (_tempVert.y > _tm.y)
                {
                    _tm.y = _tempVert.y;
                }

                if (_tempVert.z > _tm.z)
                {
                    _tm.z = _tempVert.z;
                }
            }

            // Both corners go to world space before averaging. Because TransformPoint is affine,
            // the midpoint equals the world position of the local box center even on a rotated or
            // scaled tile.
            Vector3 _bottomWorldPos = _t.TransformPoint(_bm);
            Vector3 _topWorldPos = _t.TransformPoint(_tm);

            Vector3 _middleWorldPos = (_bottomWorldPos + _topWorldPos) * 0.5f;
            foreach (DecorateInfo _decorationInfo in decorationInfos)
            {
                bool _goodPos;
                int _amount;

                // ignoreOnTile is a comma-separated list matched as case-sensitive substrings of
                // the tile name, and one hit skips this DecorateInfo for the tile. Entries are not
                // trimmed, so "Pit, Spike" looks for " Spike" with a leading space.
                if (_decorationInfo.ignoreOnTile.Length > 0)
                {
                    string[] _ignoredContents = _decorationInfo.ignoreOnTile.Split(',');
                    bool _noConstraint = true;
                    foreach (string _ignoreContent in _ignoredContents)
                    {
                        if (_t.name.Contains(_ignoreContent))
                        {
                            _noConstraint = false;
                            break;
                        }
                    }

                    if (!_noConstraint)
                    {
                        continue;
                    }
                }

                // amountPer4Tile both gates the entry through Util.IsValid and sets the count: it
                // is scaled by a factor in [1 - randomness, 1], rounded and raised to at least 1.
                // With 3 and randomness 0.5 the product lies in 1.5..3, so 2 or 3 placements are
                // attempted.
                if (Util.IsValid(_decorationInfo.amountPer4Tile))
                {
                    _amount = Mathf.Max(1, Mathf.RoundToInt(_decorationInfo.amountPer4Tile *
                                                            UnityEngine.Random.Range(
                                                                1 - _decorationInfo.randomness, 1)));
                    for (int i = 0; i < _amount; i++)
                    {
                        // If wallInfluence does not pass, _goodPos stays true and the first
                        // proposal is used with no wall check.
                        _goodPos = true;
                        Vector3 _proposedPos =
                            GetNewProposedPosition(_middleWorldPos, _decorationInfo.minDistFromCenter,
                                _decorationInfo.maxDistFromCenter);

                        if (Util.IsValid(_decorationInfo.wallInfluence))
                        {
                            // Up to 20 attempts; if none passes, _goodPos ends false and this slot
                            // places nothing.
                            for (int c = 0; c < 20; c++)
                            {
                                // Every attempt rescans all Static-layer meshes under this object,
                                // ceiling tiles included, and keeps the smallest world-space
                                // distance from the proposal to any vertex.
                                IEnumerable<Transform> _transforms = GetComponentsInChildren<Transform>()
                                    .Where(x => x.gameObject.layer == LayerMask.NameToLayer("Static"));
                                float _maxDist = float.MaxValue;
                                Vector3 _wallVec = Vector3.zero;
                                foreach (Transform _transform in _transforms)
                                {
                                    MeshFilter _mf = _transform.GetComponent<MeshFilter>();
                                    if (_mf != null)
                                    {
                                        foreach (Vector3 vertVec in _mf.sharedMesh.vertices)
                                        {
                                            float _dist = Vector3.Distance(_proposedPos,
                                                _transform.TransformPoint(vertVec));
                                            if (_dist < _maxDist)
                                            {
                                                _maxDist = _dist;
                                                _wallVec = _transform.TransformPoint(vertVec);
                                            }
                                        }
                                    }
                                }

                                // The value handed to Util.IsValid falls linearly with distance.
                                // With maxAllowedWallDistance 5, a vertex 1 unit away gives 0.8,
                                // and one 5 or more units away gives 0 or less.
                                if (!Util.IsValid((_decorationInfo.maxAllowedWallDistance - _maxDist) /
                                                _decorationInfo.maxAllowedWallDistance))
                                {
                                    _proposedPos =
                                        GetNewProposedPosition(_middleWorldPos, _decorationInfo.minDistFromCenter,
                                            _decorationInfo.maxDistFromCenter);
                                    _goodPos = false;
                                }
                                else
                                {
                                    _goodPos = true;
                                    break;
                                }
                            }
                        }

                        if (_goodPos)
                        {
                            GameObject _obj = null;
                            // Outside play mode nothing is created, so _obj stays null and the
                            // check below skips this slot.
                            if (Application.isPlaying)
                            {
                                _obj = Instantiate(
                                    _decorationInfo.vegetationObjects[
                                        Random.Range(0, _decorationInfo.vegetationObjects.Length)], _t);
                            }

                            if (_obj == null)
                            {
                                continue;
                            }

                            // Position is set in world space after parenting, so the tile's
                            // transform does not shift the proposal.
                            _obj.transform.position = _proposedPos;
                            // Yaw is 0, 90, 180 or 270 (the integer Random.Range excludes 4) plus
                            // extraRot.y; x and z take extraRot alone.
                            _obj.transform.rotation = Quaternion.Euler
                            (
                                0 + _decorationInfo.extraRot.x,
                                (Random.Range(0, 4) * 90) + _decorationInfo.extraRot.y,
                                0 + _decorationInfo.extraRot.z
                            );
                        }
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class DecorateInfo
    {
        public string identifier;
        [Header("Basic Config")]
        public float amountPer4Tile;

        public string ignoreOnTile;
        /// <summary>
        /// 0 always uses the full amountPer4Tile; 1 lets the factor fall to 0, after which the
        /// minimum of 1 applies.
        /// </summary>
        [Range(0, 1)] public float randomness;
        public Vector3 maxDistFromCenter;
        public Vector3 minDistFromCenter;
        public GameObject[] vegetationObjects;
        public Vector3 extraRot;
        [Header("Wall Config")]
        [Range(0, 1)]
        public float wallInfluence = 0;
        /// <summary>
        /// Distance at which the test value reaches 0; it is also the divisor of that value.
        /// </summary>
        public float maxAllowedWallDistance = 5;
    }
}
