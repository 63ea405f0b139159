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
        if (entries == null)
        {
            return null;
        }
        float _total = 0f;
        foreach (DropTableEntry _entry in entries)
        {
            if (_entry != null && _entry.item != null && _entry.weight > 0f)
            {
                _total += _entry.weight;
            }
        }
        if (_total <= 0f)
        {
            return null;
        }
        float _r = Random.Range(0f, _total);
        ItemBase _last = null;
        foreach (DropTableEntry _entry in entries)
        {
            if (_entry == null || _entry.item == null || _entry.weight <= 0f)
            {
                continue;
            }
            _last = _entry.item;
            _r -= _entry.weight;
            if (_r < 0f)
            {
                return _entry.item;
            }
        }
        // Only reached when the roll lands exactly on the total.
        return _last;
    }
}
