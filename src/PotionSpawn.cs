/*
 * At Start, rolls spawnProbability, then takes a weighted pick from potionList through
 * Util.GetWeightedItemFromList. A null result spawns nothing; otherwise the potion appears here as
 * a sibling of this spawner.
 */
using UnityEngine;

public class PotionSpawn : MonoBehaviour
{
    [Header("Spawn Settings")]
    public ItemBase[] potionList;
    [Range(0, 1)] public float spawnProbability;

    public void Start()
    {
        if (!Util.IsValid(spawnProbability))
        {
            return;
        }

        ItemBase _item = Util.GetWeightedItemFromList(potionList);

        if (_item == null)
        {
            return;
        }


        GameObject _obj = Instantiate(_item.gameObject, transform.position, Quaternion.identity);
        _obj.transform.SetParent(transform.parent);
    }
}
