/*
 * At Start, rolls spawnProbability; if the roll passes, it asks dropTable for an item and spawns
 * it here as a sibling of this object. A null drop spawns nothing.
 */
using UnityEngine;

public class ItemSpawn : MonoBehaviour
{
    [Header("Spawn Settings")]
    public DropTables dropTable;
    [Range(0, 1)] public float spawnProbability;

    public void Start()
    {
        if (!Util.IsValid(spawnProbability))
        {
            return;
        }

        ItemBase _item = dropTable.GetDrop();

        if (_item == null)
        {
            return;
        }


        GameObject _obj = Instantiate(_item.gameObject, transform.position, Quaternion.identity);
        _obj.transform.SetParent(transform.parent);
    }
}
