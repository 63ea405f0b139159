/*
 * Spawn point that waits for the player to come near before creating enemies. Outside the modder,
 * Awake strips its editing helpers and Start launches CheckForSpawn. That routine polls the
 * player's distance and raises the count from the world generator's globalDifficulty. It then
 * rolls each spawn, with optional skips for Blessing of Safety and difficulty, and instantiates
 * objToSpawn as a child with particles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class EnemySpawnPosition : MonoBehaviour
{
    [Header("Configuration")]
    public int amount = 1;
    [Range(0, 1)]
        public float chanceToSpawn = 1f;

        public float distanceUntilSpawn = 13;

        public bool affectedByBlessing = true;

        public GameObject objToSpawn;

        private void Awake()
        {
            if (!GameHandler.IN_MODDER)
            {
                transform.localScale = Vector3.one;
                DestroyImmediate(GetComponent<BoxCollider>());
                // Child 1 goes before child 0 because DestroyImmediate reindexes children at once;
                // the reverse order would make GetChild(1) reach a different child.
                DestroyImmediate(transform.GetChild(1).gameObject);
                DestroyImmediate(transform.GetChild(0).gameObject);
            }
        }

        void Start()
        {
            if (!GameHandler.IN_MODDER)
            {
                StartCoroutine(CheckForSpawn());
            }
        }

        /// <summary>
        /// Writes the text of the first TextMeshPro found under this object.
        /// </summary>
        public void UpdateModderInfos(string txt)
    {
            GetComponentInChildren<TextMeshPro>().text = txt;
    }
        IEnumerator CheckForSpawn()
        {
            // A random 0–2 second delay spreads the first checks of many spawn points apart.
            yield return new WaitForSeconds(Random.Range(0f,2f));
            float _distOverSpawn = Vector3.Distance(transform.position, GameHandler.instance.playerLiving.transform.position) - distanceUntilSpawn;
            
            while (_distOverSpawn > 0)
            {
                _distOverSpawn = Vector3.Distance(transform.position, GameHandler.instance.playerLiving.transform.position) - distanceUntilSpawn;
                // The wait scales with the remaining gap. At 25 units with distanceUntilSpawn 13,
                // the gap is 12 and the next check comes after 3 seconds, never sooner than 0.25.
                yield return new WaitForSeconds(Mathf.Max(_distOverSpawn/4, 0.25f));
            }
            
            int _finalAmount = amount;
            
            if (GameHandler.instance.currentWorldGenerator != null)
            {
                // Each whole step of globalDifficulty above 1 rolls the remaining fraction for one
                // extra spawn; with 2.5 the rolls use 1.5 and 0.5. A difficulty of 1 or less adds
                // nothing.
                for (float i = 1; i < GameHandler.instance.currentWorldGenerator.globalDifficulty - 0.01f; i++)
                {
                    if (Util.IsValid(GameHandler.instance.currentWorldGenerator.globalDifficulty - i))
                    {
                        _finalAmount++;
                    }
                }
            }
            
            // Rolls run _finalAmount times; each roll uses i as the chance, so values of 1
            // or more always pass while a fractional last one may not.
            for (float i = _finalAmount; i > 0.01f; i--)
            {
                if (Util.IsValid(i))
                {
                    if (affectedByBlessing)
                    {
                        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.BLESSING_OF_SAFETY))
                        {
                            // With the Blessing of Safety upgrade, a 0.15 roll can cancel this
                            // single spawn.
                            if (Util.IsValid(0.15f))
                            {
                                    continue;
                                
                            }
                        }
                    }

                    
                    if (GameHandler.instance.currentWorldGenerator != null)
                    {
                        // A second roll on globalDifficulty itself can also skip the spawn.
                        if (!Util.IsValid(
                            GameHandler.instance.currentWorldGenerator.globalDifficulty
                            ))
                        {
                            continue;
                        }
                    }

                    if (objToSpawn != null)
                    {
                        // The enemy is parented to this spawn point and lifted by the prefab's
                        // EnemyBase spawnOffset; the particle instance is destroyed after 5
                        // seconds.
                        Instantiate(objToSpawn, transform.position + objToSpawn.GetComponentInChildren<EnemyBase>().spawnOffset, Quaternion.identity,transform);
                        Destroy(Instantiate(GameHandler.instance.enemySpawnParticles, transform.position, Quaternion.identity), 5);
                    }
                }
            }


            
        }

        /// <summary>
        /// Shows the trigger radius in the editor when selected.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireSphere(transform.position, distanceUntilSpawn);
        }
    }
