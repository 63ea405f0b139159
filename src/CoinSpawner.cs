/*
 * Spawns `amount` copies of a coin prefab one after another, each thrown upward, and then destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CoinSpawner : MonoBehaviour
{
    public GameObject coinPrefab;
    public float spitOutForce = 1f;
    public int amount;

    private void Start()
    {
        StartCoroutine(Spawn());
    }

    [ContextMenu("SPAWN")]
    public void SpawnCoins()
    {
        StartCoroutine(Spawn());
    }

    IEnumerator Spawn()
    {
        for (int i = 0; i < amount; i++)
        {
            // The 0.04 s wait spreads the spawns out, so amount 10 takes 0.4 s.
            yield return new WaitForSeconds(0.04f);
            GameObject coin = Instantiate(coinPrefab, transform.position, Quaternion.identity);
            // The upward speed is spitOutForce, plus a random offset of up to 1 in any direction
            // so the coins scatter.
            coin.GetComponent<Rigidbody>().velocity = Vector3.up * spitOutForce + UnityEngine.Random.insideUnitSphere;
        }
        // The spawner removes its own object after one batch, so calling SpawnCoins again while
        // the batch is running starts a second, parallel spawn.
        Destroy(gameObject);
    }
}
