/*
 * Places random decoration prefabs on wall meshes under this object. For each place entry, one
 * target count is drawn. Each wall info then gathers the matching Static-layer children, filters
 * them by name markers, and parents a jittered, rotated prefab to each remaining wall. The entry's
 * placed count is shared across its wall infos, and each wall info also has its own counter. An
 * optional bounds check against colliders under the given generator removes any overlapping
 * decoration before it is counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WallPlacer : MonoBehaviour
{
    [Serializable]
    public class WallInfo
    {
        public string identifier;
        public Mesh[] wallMeshes;
        public string needsFlag;

        [Header("Positioning")]
        public Vector3 maxDistancesFromMiddle;
        public Vector3 offset;

        public float extraYRotation;

        public bool canBeOverNothingness;

        public bool checkCollisions;

        /// <summary>
        /// This is a per-wall-info cap, checked alongside the entry-wide count.
        /// </summary>
        public int maxToSpawn = 99;
    }

    [Serializable]
    public class PlaceEntry
    {
        public string identifer; //For editor readability
        public GameObject[] possibleObjects;

        public int minAmount;
        public int maxAmount;

        public WallInfo[] wallEntries;
    }

    public PlaceEntry[] placeEntries;

    [ContextMenu("PLACE")]
    public void Place(WorldGeneratorEvolved wge)
    {
        foreach(PlaceEntry _placeEntry in placeEntries)
        {
            int alreadyPlaced = 0;

            // The integer Random.Range excludes its maximum: min 2 and max 5 give 2, 3 or 4, and
            // equal bounds give min.
            int toSpawn = UnityEngine.Random.Range(_placeEntry.minAmount, _placeEntry.maxAmount);

            foreach(WallInfo _wallEntry in _placeEntry.wallEntries)
            {
                int amountPlacedOfSameKind = 0;

                // A wall qualifies only when its MeshFilter's sharedMesh is one of wallMeshes and
                // it is on the layer named Static. The search includes this object itself.
                Transform[] wallInfos = GetComponentsInChildren<Transform>().Where(x => x.GetComponent<MeshFilter>() != null && _wallEntry.wallMeshes.Contains(x.GetComponent<MeshFilter>().sharedMesh)).Where((x => x.gameObject.layer == LayerMask.NameToLayer("Static"))).ToArray();
                Util.Shuffle(wallInfos);

                // Mesh middles are cached in local space, per wall info, so walls sharing a mesh
                // compute it once.
                Dictionary<Mesh, Vector3> calculatedOffsets = new Dictionary<Mesh, Vector3>();

                foreach(Transform _transformOnWall in wallInfos)
                {
                    // Walls whose names contain NOWALLDECO never get decorations. Once either
                    // counter passes its limit, the remaining walls are skipped.
                    if(alreadyPlaced <= toSpawn && amountPlacedOfSameKind <= _wallEntry.maxToSpawn && !_transformOnWall.name.Contains("NOWALLDECO"))
                    {
                        Mesh __mesh = _transformOnWall.GetComponent<MeshFilter>().sharedMesh;
                        Vector3 middleOfWall = Vector3.zero;

                        if(calculatedOffsets.ContainsKey(__mesh))
                        {
                            middleOfWall = _transformOnWall.TransformPoint(calculatedOffsets[__mesh]);
                        }
                        else
                        {
                            Vector3 _offset = Util.GetMiddleOfMesh(__mesh);
                            calculatedOffsets.Add(__mesh, _offset);
                            middleOfWall = _transformOnWall.TransformPoint(_offset);
                        }

                        // An empty needsFlag means no requirement. Otherwise the wall name must
                        // contain it.
                        if(_wallEntry.needsFlag.Length > 0 && !_transformOnWall.name.Contains(_wallEntry.needsFlag))
                        {
                            continue;
                        }

                        // Walls marked NoBottomMarker are used only by wall infos that allow being
                        // over nothingness.
                        if(_transformOnWall.name.Contains("NoBottomMarker") && !_wallEntry.canBeOverNothingness)
                        {
                            continue;
                        }

                        GameObject decoToSpawn = null;

                        // Outside play mode nothing is instantiated, so every wall reaches the
                        // continue below.
                        if(Application.isPlaying)
                        {
                            // One prefab is picked at random from possibleObjects, and the new
                            // copy is parented to the wall.
                            decoToSpawn = Instantiate(_placeEntry.possibleObjects[UnityEngine.Random.Range(0, _placeEntry.possibleObjects.Length)], _transformOnWall);
                        }

                        if(decoToSpawn == null)
                        {
                            continue;
                        }

                        Vector3 randomOffset = Util.RandVector(-_wallEntry.maxDistancesFromMiddle, _wallEntry.maxDistancesFromMiddle);

                        // The middle is taken back into the wall's local space, where the offset
                        // and the jitter are given too.
                        Vector3 posOnWall = _transformOnWall.InverseTransformPoint(middleOfWall) + _wallEntry.offset + randomOffset;
                        decoToSpawn.transform.localPosition = posOnWall;
                        // The decoration keeps its own X and Z angles and faces along the wall's
                        // yaw plus extraYRotation.
                        decoToSpawn.transform.rotation = Quaternion.Euler(decoToSpawn.transform.eulerAngles.x, _transformOnWall.eulerAngles.y + _wallEntry.extraYRotation, decoToSpawn.transform.eulerAngles.z);

                        if(_wallEntry.checkCollisions)
                        {
                            //This is cheaper than colliding it locally since we already got all the overhead from retrieving all the colliders and this does not require a new physics scan
                            List<Collider> colliders = wge.GetComponentsInChildren<ConsiderDuringWallDeco>().Select(x => x.GetComponent<Collider>()).ToList();
                            // Without a collider on the decoration, every candidate is skipped and
                            // the decoration stays.
                            Collider thisCol = decoToSpawn.GetComponent<Collider>();
                            foreach(Collider col in colliders)
                            {
                                if(col == thisCol)
                                {
                                    continue;
                                }

                                if(col == null)
                                {
                                    continue;
                                }

                                if(thisCol == null)
                                {
                                    continue;
                                }

                                // Bounds are world-space axis-aligned boxes. The first overlap
                                // destroys the decoration and ends the scan.
                                if(col.bounds.Intersects(thisCol.bounds))
                                {
                                    if(decoToSpawn != null)
                                    {
                                        DestroyImmediate(decoToSpawn.gameObject);
                                    }
                                    break;
                                }
                            }
                        }

                        // Unity's equality treats a destroyed object as null, so only surviving
                        // decorations raise both counters.
                        if(decoToSpawn != null)
                        {
                            alreadyPlaced++;
                            amountPlacedOfSameKind++;
                        }
                    }
                }
            }

        }
    }
}
