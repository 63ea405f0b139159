/*
 * On start, may spawn one pickup from a randomly chosen drop table at spawnOffset from this
 * object, add a RotateWhenIdle to it if it lacks one, and parent it here. Whether it spawns
 * depends on the player's new-game-plus level.
 */
using UnityEngine;

/// <summary>
/// Spawns a pickup in front of the sword shrine which can be retrieved with the sword. Thats a pretty unique mechanic :)
/// </summary>
public class PickupSpawner : MonoBehaviour
{
    public DropTables[] dropTables;
    public Vector3 spawnOffset;

    private void Start()
    {
        SpawnItem();
    }

    public void SpawnItem()
    {
        if (CanSpawnItem())
        {
            // With int arguments Random.Range excludes its upper bound, so every table index from
            // 0 to Length-1 can be drawn.
            var go = Instantiate(dropTables[Random.Range(0, dropTables.Length)].GetDrop().gameObject,
            transform.position + spawnOffset, Quaternion.identity);

            if (go.GetComponent<RotateWhenIdle>() == null)
            {
                go.AddComponent<RotateWhenIdle>();
            }

            go.transform.SetParent(transform);
        }
    }

    private bool CanSpawnItem()
    {
        if (GameHandler.instance.playerLiving == null)
        {
            return false;
        }
        // Levels 1 to 4 pass 0.75, 0.5, 0.25 and 0.1 to Util.IsValid; level 0 and any other level
        // always spawn, while no player means no spawn.
        switch (GameHandler.instance.playerLiving.newGamePlusLevel)
        {
            case 1:
                return Util.IsValid(0.75f);
            case 2:
                return Util.IsValid(0.5f);
            case 3:
                return Util.IsValid(0.25f);
            case 4:
                return Util.IsValid(0.1f);
            default:
                return true;
        }
    }
}
