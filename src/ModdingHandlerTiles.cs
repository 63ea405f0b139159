using UnityEngine;

/// <summary>
/// Handler of the tile editor: holds the building block being placed.
/// </summary>
public class ModdingHandlerTiles : MonoBehaviour
{
    public static ModdingHandlerTiles instance;

    [Header("Configuration")]
    public GameObject noMeshfilterObj;

    [Header("Runtime Stuff")]
    public GameObject currentActiveSelectObj;
    /// <summary>
    /// Whether the held block is saved, and its last saved position and rotation.
    /// </summary>
    public (bool, Vector3, Vector3) lastSavedStateOfBuildingBlock;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
