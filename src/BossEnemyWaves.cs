/*
 * Runs a boss-room encounter as a series of enemy waves. When the linked trigger fires, a
 * coroutine spawns enemies for the current wave at every WaveSpawnPos found in the scene and
 * counts them. It then waits until death events bring that count back to zero before starting the
 * next wave. After the last wave it opens the floor exit through the FloorCompleteHandler. Start
 * must run before activation, because it gathers the spawn positions and the handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BossEnemyWaves : MonoBehaviour
{
    [Header("Config")]
    public TriggerEnterActivator triggerEnterActivator;

    public AudioClip spawnSound;

    [Header("Waves")]
    public WaveInfoEntry[] wavesOD;
    public WaveInfoEntry[] wavesWD;

    FloorCompleteHandler _floorCompleteHandler;
    Vector3[] _spawnPositions;
    bool _activated;
    /// <summary>
    /// Raised for each spawn and lowered by each spawned enemy's DeathEvent; the wave loop polls it
    /// every two seconds.
    /// </summary>
    int _enemiesLeft;

    void Start()
    {
        if (!GameHandler.IN_MODDER) {
            GetComponent<MeshRenderer>().enabled = false;
        }

        triggerEnterActivator.Activated += TriggerEnterActivator_Activated;

        _spawnPositions = FindObjectsOfType<WaveSpawnPos>().Select(x => x.transform.position).ToArray();

        _floorCompleteHandler = FindObjectOfType<FloorCompleteHandler>();
    }

    void TriggerEnterActivator_Activated()
    {
        // The flag makes repeated trigger activations start the routine only once.
        if (!_activated) {
            StartCoroutine(SpawnRoutine());
        }
        _activated = true;
    }

    IEnumerator SpawnRoutine()
    {
        WaveInfoEntry[] WAVES = wavesOD;
        if (GameHandler.instance.currentFloor == CURRENT_FLOOR.WITHERED_DUNGEON_I) {
            WAVES = wavesWD;
        }
        foreach (var _wave in WAVES) {
            yield return new WaitForSeconds(1);
            foreach (var sp in _spawnPositions) {
                // One prefab is picked per spawn position, so a wave with two possibilities and
                // three positions yields three enemies in any mix of the two.
                var possibility = _wave.possibilities[Random.Range(0, _wave.possibilities.Length)];
                // The spawn offset is read from the prefab's own EnemyBase, so each enemy type can
                // sit at its own height above the marker.
                var spawnedEnemy = Instantiate(possibility, sp + possibility.GetComponentInChildren<EnemyBase>().spawnOffset, Quaternion.identity);
                spawnedEnemy.GetComponentInChildren<EnemyBase>().DeathEvent += BossEnemyWaves_DeathEvent; ;
                _enemiesLeft++;

                AudioManager.instance.PlayOneShotAt(sp, 1, 0.9f, 1.1f, spawnSound, 5, 16, false);

                yield return new WaitForSeconds(0.5f);
            }

            while (_enemiesLeft > 0) {
                yield return new WaitForSeconds(2);
            }
        }
        _floorCompleteHandler.SetOpen(true);
    }

    private void BossEnemyWaves_DeathEvent()
    {
        _enemiesLeft--;
    }

    [System.Serializable]
    public class WaveInfoEntry
    {
        public GameObject[] possibilities;
    }
}
