/*
 * Spawns loot when a LivingBase dies. It subscribes to the DeathEvent of livingToWatch or, failing
 * that, of a LivingBase on the same object, and it unsubscribes on disable. On death, each
 * DropEntry is checked against the active upgrades and passed through a probability roll. A
 * passing entry spawns a random number of randomly chosen prefabs around the object, and each
 * spawned object is registered for removal once the floor is complete.
 */
using System.Linq;
using UnityEngine;

public class DropTable : MonoBehaviour
{
    public LivingBase livingToWatch;
    public Vector3 dropOffset;
    public DropEntry[] dropEntries;

    void OnEnable()
    {
        if (livingToWatch != null) {
            livingToWatch.GetComponent<LivingBase>().DeathEvent += DropTable_DeathEvent;
        } else if (GetComponent<LivingBase>() != null) {
            GetComponent<LivingBase>().DeathEvent += DropTable_DeathEvent;
        } else {
            print(name + " Droptable has no enemy to watch!");
        }

    }

    void OnDisable()
    {
        if (livingToWatch != null) {
            livingToWatch.GetComponent<LivingBase>().DeathEvent -= DropTable_DeathEvent;
        } else if (GetComponent<LivingBase>() != null) {
            GetComponent<LivingBase>().DeathEvent -= DropTable_DeathEvent;
        }
    }

    void DropTable_DeathEvent()
    {
        foreach (DropEntry drop in dropEntries) {
            DropEntry _drop = drop;

            bool shouldSpawn = true;
            // Any active upgrade listed in dontSpawnWhenActive blocks the entry.
            if (_drop.dontSpawnWhenActive.Length > 0) {
                foreach (ITEM_UPGRADES upgrade in GameHandler.instance.activeUpgrades.Keys) {
                    if (_drop.dontSpawnWhenActive.Contains(upgrade)) {
                        shouldSpawn = false;
                        break;
                    }
                }
            }

            // When onlySpawnWhenActive has entries, at least one of those upgrades must be active;
            // an empty list sets no condition.
            if (_drop.onlySpawnWhenActive.Length > 0 && shouldSpawn) {
                shouldSpawn = false;
                foreach (ITEM_UPGRADES upgrade in _drop.onlySpawnWhenActive) {
                    if (GameHandler.instance.activeUpgrades.ContainsKey(upgrade)) {
                        shouldSpawn = true;
                        break;
                    }
                }
            }

            // A probability of 0.25 passes about a quarter of the time, and 1 always passes.
            if (shouldSpawn && _drop.probability >= Random.value) {
                // For example, minAmount 1 and maxAmount 3 give 1 or 2 copies, and equal values
                // give exactly that amount.
                int _spawnAmount = Random.Range(_drop.minAmount, _drop.maxAmount); //maxAmount is exclusive

                for (int i = 0; i < _spawnAmount; i++) {
                    // One offset for each copy, so the copies are spread apart.
                    Vector3 _randomSpawnOffset = new Vector3(
                        Random.Range(-_drop.randSpawnOffsetBetweenObjs.x, _drop.randSpawnOffsetBetweenObjs.x),
                        Random.Range(-_drop.randSpawnOffsetBetweenObjs.y, _drop.randSpawnOffsetBetweenObjs.y),
                        Random.Range(-_drop.randSpawnOffsetBetweenObjs.z, _drop.randSpawnOffsetBetweenObjs.z));
                    GameObject spawned = Instantiate(_drop.objsToDrop[Random.Range(0, _drop.objsToDrop.Length)], transform.position + dropOffset + _randomSpawnOffset, Quaternion.identity);
                    GameHandler.instance.killAfterFloorComplete.Add(spawned);

                    RotateWhenIdle _idle = spawned.GetComponent<RotateWhenIdle>();
                    if (_idle) {
                        // Items that rotate when idle are raised by extraHeightAfterSpawn.
                        _idle.SetDistanceOverGround(_drop.extraHeightAfterSpawn, 1);
                    }

                    if (spawned.GetComponent<Coin>() != null) {
                        // Coins are pushed out from the object's position with an impulse between
                        // 1 and 3 and a radius of 1.
                        spawned.GetComponent<Rigidbody>().AddExplosionForce(Random.Range(1f, 3f), transform.position, 1, 0, ForceMode.Impulse);
                    }

                }
            }
        }
    }

    [System.Serializable]
    public struct DropEntry
    {
        public string description;

        [Header("General")]
        public GameObject[] objsToDrop;
        [Range(0, 1)] public float probability;

        public int minAmount;
        public int maxAmount;

        [Header("Spawn Options")]
        public ITEM_UPGRADES[] onlySpawnWhenActive;
        public ITEM_UPGRADES[] dontSpawnWhenActive;
        public Vector3 randSpawnOffsetBetweenObjs;
        public float extraHeightAfterSpawn;

    }
}
