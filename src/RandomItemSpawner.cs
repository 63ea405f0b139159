/*
 * Spawns loot at each configured offset from this object. Every drop position is rolled on its
 * own, and a position that passes spawns one item.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomItemSpawner : MonoBehaviour
{
    [Serializable]
    public struct DropPosition
    {
        public Vector3 offset;
        [Range(0f, 1f)]
        public float spawnProbability;
    }

    [Serializable]
    public struct DropEntry
    {
        public GameObject item;
        [Range(0f, 1f)]
        public float probability;
        public bool IsValid()
        {
            // The strict comparison means a probability of 0 never passes.
            return Random.Range(0f, 1f) < probability;
        }
    }
    public DropPosition[] dropPositions;

    public DropEntry[] dropEntries;
        
    void Start()
    {
        SpawnLoot();
    }

    void SpawnLoot()
    {
        foreach (DropPosition d in dropPositions)
        {
            if (Random.Range(0f, 1f) <= d.spawnProbability)
            {
                GameObject _valid = null;
                // Entries are drawn uniformly and then filtered by their own probability, so the
                // chance of being picked scales with that probability. With entries at 0.5 and
                // 0.25, the first is picked twice as often. The loop repeats until some entry
                // passes.
                while (_valid == null)
                {
                    DropEntry _dr = dropEntries[Random.Range(0, dropEntries.Length)];
                    if (_dr.IsValid()) _valid = _dr.item;
                }
                Instantiate(_valid, transform.position + d.offset, Quaternion.identity);
            }
        }
    }
}
