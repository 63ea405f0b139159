/*
 * Builds a GameObject for a tile from its saved list of building block placements.
 * GetTileAsGameObject always returns a new empty parent, and leaves it empty for a null tile or a
 * null object list. For each entry it copies the first building block of the world generator whose
 * identifier equals the entry name, then sets the copy's world position, rotation and name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TileCreator : MonoBehaviour
{

    [System.Serializable]
    public class TileRepresentation
    {
        [System.Serializable]
        public class TileObject
        {
            public string name;
            public Vector3 pos;
            public Vector3 rot;
        }

        public string identifier;
        public string groupId;
        public List<TileObject> tileObjects;
    }

    public GameObject GetTileAsGameObject(TileRepresentation _tr, WorldGeneratorEvolved worldGenerator) {
        GameObject returnObject = new GameObject();

        if (_tr == null)
            return returnObject;

        TileRepresentation _tile = _tr;
        if (_tile.tileObjects != null) {
            foreach (TileRepresentation.TileObject _tileObject in _tile.tileObjects) {
                // ElementAt(0) throws if no building block has the entry's name.
                GameObject _g = Instantiate(worldGenerator.buildingBlocks.Where(x => x.identifier == _tileObject.name).ElementAt(0).gameObject, returnObject.transform);
                // Position and angles are applied in world space, not relative to the parent.
                _g.transform.position = _tileObject.pos;
                _g.transform.eulerAngles = _tileObject.rot;
                _g.name = _tileObject.name;
            }
        }


        return returnObject;

    }
}
