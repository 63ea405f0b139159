/*
 * Shows the sword handle mesh chosen by the player, keeping the chosen index in PlayerPrefs so it
 * carries over between sessions. The index defaults to 0 and must fall inside handlesMeshes.
 */
using UnityEngine;

public class PlayerSwordHandle : MonoBehaviour
{
    private const string HANDLE_SAVE_ID = "player_sword_handle_mesh";

    public Mesh[] handlesMeshes;

    private MeshFilter _meshFilter;

    void Awake()
    {
        _meshFilter = GetComponent<MeshFilter>();
        UpdateHandleMesh();
    }

    public void SaveHandleMesh(int index)
    {
        PlayerPrefs.SetInt(HANDLE_SAVE_ID, index);
        UpdateHandleMesh();
    }

    void UpdateHandleMesh()
    {
        _meshFilter.sharedMesh = handlesMeshes[PlayerPrefs.GetInt(HANDLE_SAVE_ID, 0)];
    }
}
