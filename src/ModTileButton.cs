using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TileCreator;

/// <summary>
/// Editor button for one building tile. A click adds the tile to the selected room tile's
/// possibleTiles, or removes it when it is there already.
/// </summary>
public class ModTileButton : MonoBehaviour
{
    public TextMeshProUGUI txtName;
    public RawImage objPreview;

    [HideInInspector]
    public TileRepresentation tileRepresentation;

    private GameObject _displayObj;

    void Awake()
    {
        Button _button = GetComponent<Button>();
        if (_button != null)
        {
            _button.onClick.AddListener(ToggleTile);
        }
    }

    /// <summary>
    /// Builds the tile's object for the preview and returns it.
    /// </summary>
    public GameObject GenerateObjToDisplay(TileRepresentation tile, WorldGeneratorEvolved worldGenerator)
    {
        tileRepresentation = tile;
        _displayObj = worldGenerator.tileCreator.GetTileAsGameObject(tile, worldGenerator);
        return _displayObj;
    }

    /// <summary>
    /// Shows the preview of the generated object on the button.
    /// </summary>
    public void DisplayObject()
    {
        if (objPreview != null && _displayObj != null && ModdingHandlerRooms.instance != null)
        {
            objPreview.texture = ModdingHandlerRooms.instance.prefabShowcase.ShowcaseObject(_displayObj);
        }
    }

    private void ToggleTile()
    {
        ModdingHandlerRooms _handler = ModdingHandlerRooms.instance;
        if (_handler == null || _handler.currentSelectedTile == null || tileRepresentation == null)
        {
            return;
        }
        var _possibleTiles = _handler.currentSelectedTile.possibleTiles;
        if (_possibleTiles.Contains(tileRepresentation.identifier))
        {
            _possibleTiles.Remove(tileRepresentation.identifier);
        }
        else
        {
            _possibleTiles.Add(tileRepresentation.identifier);
        }
        _handler.UpdateTileSettings();
    }
}
