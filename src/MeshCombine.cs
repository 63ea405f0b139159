/*
 * Merges the meshes of tagged child objects into one mesh on this object's MeshFilter. Combine
 * selects MeshFilters under parent that carry a MeshCombineCanditate of the requested type, are
 * active, and lie within a square of the given half-width around this object on the x/z plane. It
 * bakes their transforms relative to this object, destroys their GameObjects and assigns the
 * merged mesh, also to a MeshCollider if there is one. If nothing qualifies, this object destroys
 * itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class MeshCombine : MonoBehaviour
{

    public MeshCombineCanditate.TYPE selectedType = MeshCombineCanditate.TYPE.DECO;


    [ContextMenu("COMBINE MANUALLY")]
    public void DebugCombine()
    {
        // Uses a 100-unit radius and the type of the first child's candidate, so the first child
        // must carry that component.
        Combine(this.transform, 100.0f, this.transform.GetChild(0).GetComponent<MeshCombineCanditate>().type);
    }

    public void Combine(Transform parent, float combineRadiusManhattan, MeshCombineCanditate.TYPE type)
    {
        selectedType = type;

        IEnumerable<MeshFilter> meshFiltersQuery = parent.GetComponentsInChildren<MeshFilter>()
            .Where(c => c.GetComponent<MeshCombineCanditate>() != null) // only items with combine canditate
            .Where(c => c.GetComponent<MeshCombineCanditate>().type == type) // only select certain type to combine

            .Where(c => c.gameObject.activeInHierarchy) // only combine active stuff (chests etc.)
            .Where(c => Mathf.Abs(c.transform.position.x - transform.position.x) <= combineRadiusManhattan
                        && Mathf.Abs(c.transform.position.z - transform.position.z) <= combineRadiusManhattan);
        MeshFilter[] meshFilters = meshFiltersQuery.ToArray();
        // With no matches this object is destroyed immediately and the method returns, so callers
        // must not touch it afterwards.
        if (meshFilters.Length == 0) // dont combine stuff that isn't there ...
        {
            DestroyImmediate(gameObject);
            return;
        }

        CombineInstance[] combiners = new CombineInstance[meshFilters.Length];
        for (int n = 0; n < meshFilters.Length; n++)
        {
            combiners[n].mesh = meshFilters[n].sharedMesh;
            // Applies the source's world matrix followed by this object's inverse one, so the
            // merged mesh keeps each source's world placement when drawn here.
            combiners[n].transform = base.transform.worldToLocalMatrix * meshFilters[n].transform.localToWorldMatrix;
            meshFilters[n].gameObject.SetActive(false);
        }
        foreach (var meshFilter in meshFilters)
        {
            if (meshFilter && meshFilter.gameObject)
            {
                if (meshFilter.GetComponentInChildren<Light>())
                {
                    meshFilter.GetComponentInChildren<Light>().transform.parent = parent;
                }
                DestroyImmediate(meshFilter.gameObject);
            }
        }
        // A fresh Mesh receives the merge, so no mesh shared with other objects is overwritten.
        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().sharedMesh.CombineMeshes(combiners);
        transform.gameObject.SetActive(true);

        // Keeps collision in step with the combined geometry whenever a MeshCollider is attached.
        if(GetComponent<MeshCollider>() != null)
        {
            GetComponent<MeshCollider>().sharedMesh = GetComponent<MeshFilter>().sharedMesh;
        }
    }
}
