/*
 * Holds weighted item entries for a random pick.
 */
using UnityEngine;

public class ItemSpawnHelper : MonoBehaviour
{
    public SpawnHelpEntry[] spawnEntries;

    [System.Serializable]
    public class SpawnHelpEntry
    {
        public ItemBase objToSpawn;
        [Range(0, 1)]
        public float probability;
    }

    /// <summary>
    /// Picks uniformly, then keeps the entry only if its probability roll passes; otherwise it
    /// recurses for a fresh pick. spawnEntries must not be empty.
    /// </summary>
    public ItemBase GetRandomObjectToSpawn()
    {
        SpawnHelpEntry _entry = spawnEntries[Random.Range(0, spawnEntries.Length)];
        
        if (Util.IsValid(_entry.probability))
        {
            return _entry.objToSpawn;
        }
        return GetRandomObjectToSpawn();
    }
    
}
