/*
 * Runs a one-time locked combat encounter. A player entering the trigger starts SpawnRoutine and
 * disables the collider so the routine cannot restart. The routine raises every
 * ChallengeDoor-tagged object and picks one PossibleWave. It spawns that wave's groups one after
 * another, waiting each time until _enemiesLeft returns to zero, then lowers the doors. The
 * counter rises per spawn and falls in BossEnemyWaves_DeathEvent, which each spawned enemy's
 * DeathEvent calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeRoom : MonoBehaviour
{
    public GameObject[] challengeDoors;
    public AudioClip spawnSound;
    public AudioClip doorCloseSound;
    [Header("Waves")] public PossibleWave[] possibleWaves;
    /// <summary>
    /// Shared across all groups of the chosen wave; the routine only moves on when it is back at
    /// zero.
    /// </summary>
    private int _enemiesLeft;

    [System.Serializable]
    public class PossibleWave
    {
        public WaveInfo[] waveInfos;
        [Range(0, 1)] public float probability = 1;
    }

    [System.Serializable]
    public class WaveInfo
    {
        public WaveInfoEntry[] waveEntries;
    }

    [System.Serializable]
    public class WaveInfoEntry
    {
        public Vector3 offsetToSpawn;
        public GameObject enemy;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (Util.IsPlayerTag(other.tag))
        {
            StartCoroutine(SpawnRoutine());
            GetComponent<Collider>().enabled = false;
        }
    }

    private void Start()
    {
        // Replaces any Inspector assignment with every ChallengeDoor-tagged object in the scene,
        // not only those near this room.
        challengeDoors = GameObject.FindGameObjectsWithTag("ChallengeDoor");
    }

    private IEnumerator SpawnRoutine()
    {
        yield return new WaitForSeconds(0.25f);
        AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.95f, 1.05f, doorCloseSound,
            10, 12, true);
        // Doors are driven from world y -3 up to 0 at 1.5 units per second, about two seconds; x
        // and z are kept, and the last frame can overshoot slightly above 0.
        float _pos = -3;
        while (_pos < 0)
        {
            _pos += Time.deltaTime * 1.5f;
            foreach (GameObject _challengeDoor in challengeDoors)
            {
                _challengeDoor.transform.position = new Vector3(_challengeDoor.transform.position.x, _pos,
                    _challengeDoor.transform.position.z);
            }

            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        PossibleWave _selectedWave = null;
        // A uniformly drawn wave is kept only if Util.IsValid passes on its probability; otherwise
        // another draw follows.
        while (_selectedWave == null)
        {
            _selectedWave = possibleWaves[Random.Range(0, possibleWaves.Length)];
            if (!Util.IsValid(_selectedWave.probability))
            {
                _selectedWave = null;
            }
        }

        foreach (WaveInfo _wave in _selectedWave.waveInfos)
        {
            yield return new WaitForSeconds(1);
            foreach (WaveInfoEntry _waveEntry in _wave.waveEntries)
            {
                // Spawn point is the room position, plus the entry offset rotated by the room's
                // rotation, plus the prefab's own EnemyBase spawnOffset.
                GameObject _enemy = Instantiate(_waveEntry.enemy,
                    transform.position + transform.TransformDirection(_waveEntry.offsetToSpawn) +
                    _waveEntry.enemy.GetComponentInChildren<EnemyBase>().spawnOffset, Quaternion.identity);
                _enemy.GetComponentInChildren<EnemyBase>().DeathEvent += BossEnemyWaves_DeathEvent;
                _enemiesLeft++;
                AudioManager.instance.PlayOneShotAt(_enemy.transform.position, 1, 0.9f, 1.1f, spawnSound,
                    5, 16);
                yield return new WaitForSeconds(0.5f);
            }

            // Polled every 2 seconds, so the next group or the door lowering can start up to 2
            // seconds after the last death.
            while (_enemiesLeft > 0)
            {
                yield return new WaitForSeconds(2);
            }
        }

        yield return new WaitForSeconds(0.25f);
        AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.95f, 1.05f, doorCloseSound,
            10, 12, true);
        _pos = 0;
        while (_pos > -3)
        {
            _pos -= Time.deltaTime * 1.5f;
            foreach (GameObject _challengeDoor in challengeDoors)
            {
                _challengeDoor.transform.position = new Vector3(_challengeDoor.transform.position.x, _pos,
                    _challengeDoor.transform.position.z);
            }

            yield return null;
        }
    }

    private void BossEnemyWaves_DeathEvent()
    {
        _enemiesLeft--;
    }
}
