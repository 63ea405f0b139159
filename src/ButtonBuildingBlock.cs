/*
 * Fills a building-block button's label, preview texture and stored identifier and category, then,
 * when the button is chosen, swaps the editor's held object for a fresh copy of that block.
 * GenerateObjToDisplay has to run before SelectBlock, because it stores the object that
 * SelectBlock copies. The tiles handler takes priority over the rooms handler in both the clean-up
 * and the spawn step. The copy loses its colliders. A copy with no mesh gets a labelled marker,
 * tinted from an MD5 hash of its name.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonBuildingBlock : MonoBehaviour
{
    public TextMeshProUGUI txtName;
    public RawImage objPreview;

    [HideInInspector]
    public string identifier;
    [HideInInspector]
    public WorldGeneratorEvolved.BuildingBlockCategory buildingBlockCategory;

    /// <summary>
    /// The source object that SelectBlock clones. Only GenerateObjToDisplay sets it.
    /// </summary>
    private GameObject _objToInstantiate;



    public void GenerateObjToDisplay(WorldGeneratorEvolved.BuildingBlock _obj, PrefabShowcase prefabShowcase)
    {
        _objToInstantiate = _obj.gameObject;
        txtName.text = _obj.identifier;
        identifier = _obj.identifier;
        buildingBlockCategory = _obj.category;
        objPreview.texture = prefabShowcase.ShowcaseObject(_obj.gameObject);

        // The label uses font size 18, or 38 when a rooms handler exists and is in VR mode.
        int textSize = 18;
        if(ModdingHandlerRooms.instance != null && ModdingHandlerRooms.instance.VR_MODE)
        {
            textSize = 38;
        }
        txtName.fontSize = textSize;
    }

    public void SelectBlock()
    {
        // The previously held object is destroyed first. Because of the else-if, only one
        // handler's object is removed: the tiles handler's object whenever it has one.
        if(ModdingHandlerTiles.instance != null && ModdingHandlerTiles.instance.currentActiveSelectObj != null)
        {
            DestroyImmediate(ModdingHandlerTiles.instance.currentActiveSelectObj);
        }
        else if(ModdingHandlerRooms.instance != null && ModdingHandlerRooms.instance.currentActiveObject != null)
        {
            DestroyImmediate(ModdingHandlerRooms.instance.currentActiveObject);
        }


        if(ModdingHandlerTiles.instance != null)
        {
            var Handler = ModdingHandlerTiles.instance;
            Handler.lastSavedStateOfBuildingBlock.Item1 = false;
            // A clone is held, so the collider removal and marker below change the copy and not
            // the block source.
            Handler.currentActiveSelectObj = Instantiate(_objToInstantiate);
            Handler.currentActiveSelectObj.name = txtName.text;

            // GetComponentsInChildren also covers the root. Destroy is deferred to the end of the
            // frame, so the colliders are still attached while the rest of this method runs.
            Collider[] ColliderArray = Handler.currentActiveSelectObj.GetComponentsInChildren<Collider>();
            for (int i = 0; i < ColliderArray.Length; i++)
            {
                Destroy(ColliderArray[i]);
            }

            // The marker is only added when neither the root nor any child has a MeshFilter, so
            // that a mesh-less block still shows something.
            if(Handler.currentActiveSelectObj.GetComponentInChildren<MeshFilter>() == null)
            {
                // The marker is parented with world position kept. The position and scale are then
                // reset to zero and one so it sits at the held object's origin.
                GameObject marker = Instantiate(Handler.noMeshfilterObj, Handler.currentActiveSelectObj.transform, true);
                marker.GetComponentInChildren<TextMeshPro>().text = Handler.currentActiveSelectObj.gameObject.name;
                marker.transform.localPosition = Vector3.zero;
                marker.transform.localScale = Vector3.one;
                // Hashes the held tile object's name; the tiles editor may have no rooms handler.
                byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Handler.currentActiveSelectObj.name));
                // Each of the first three hash bytes (0 to 255) is divided by 255 to give a
                // channel from 0 to 1, with alpha fixed at 0.3. For example, a byte of 255 gives
                // 1.0. The same name always gives the same tint.
                Color markerColor = new Color(hash[0] / 255f, hash[1] / 255f, hash[2] / 255f, 0.3f);
                // Renderer.material returns a per-renderer material instance, so only this
                // marker's colours change.
                foreach (Material mat in marker.GetComponentsInChildren<MeshRenderer>().Select(x => x.material).ToArray())
                {
                    mat.color = markerColor;
                }
            }
        }
        else if(ModdingHandlerRooms.instance != null)
        {
            var Handler = ModdingHandlerRooms.instance;
            Handler.lastSavedStateOfBuildingBlock.Item1 = false;
            // This mirrors the tiles branch, except that the rooms handler also applies
            // ModdingHandlerStart.initFloor through ApplyMaterial.
            Handler.currentActiveObject = Instantiate(_objToInstantiate);
            Handler.currentActiveObject.name = txtName.text;
            Collider[] ColliderArray = Handler.currentActiveObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < ColliderArray.Length; i++)
            {
                Destroy(ColliderArray[i]);
            }
            Handler.ApplyMaterial(Handler.currentActiveObject, ModdingHandlerStart.initFloor);

            if(Handler.currentActiveObject.GetComponentInChildren<MeshFilter>() == null)
            {
                GameObject marker = Instantiate(Handler.noMeshfilterObj, Handler.currentActiveObject.transform, true);
                marker.GetComponentInChildren<TextMeshPro>().text = Handler.currentActiveObject.gameObject.name;
                marker.transform.localPosition = Vector3.zero;
                marker.transform.localScale = Vector3.one;
                // This uses the rooms handler's shared md5 instance rather than creating a new
                // hasher.
                byte[] hash = ModdingHandlerRooms.instance.md5.ComputeHash(Encoding.UTF8.GetBytes(ModdingHandlerRooms.instance.currentActiveObject.name));
                Color markerColor = new Color(hash[0] / 255f, hash[1] / 255f, hash[2] / 255f, 0.3f);
                foreach (Material mat in marker.GetComponentsInChildren<MeshRenderer>().Select(x => x.material).ToArray())
                {
                    mat.color = markerColor;
                }
            }
        }

    }
}
