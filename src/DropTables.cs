using UnityEngine;

/// <summary>
/// A weighted list of items that shops, chests and spawners draw from.
/// </summary>
public class DropTables : MonoBehaviour
{
    public DropTableEntry[] entries;

    [System.Serializable]
    public class DropTableEntry
    {
        public ItemBase item;
        public float weight = 1f;
    }

    /// <summary>
    /// One item picked by weight; null when the table has no entry with an item and a weight
    /// above zero.
    /// </summary>
    public ItemBase GetDrop()
    {
        DropTableEntry _entry = Util.GetWeighted(entries, _e => _e != null && _e.item != null ? _e.weight : 0f);
        return _entry != null ? _entry.item : null;
    }
}
