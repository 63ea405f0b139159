/*
 * At Start, removes its GameObject when a 0..1 roll exceeds probabilityToStay; in the editor it
 * uses DestroyImmediate, since Destroy is not allowed there.
 */
using UnityEngine;

public class ChanceToDestroyOnSpawn : MonoBehaviour
{
    [Range(0, 1)] public float probabilityToStay;

    private void Start()
    {
        Execute();
    }

    public void Execute()
    {
        if (Random.Range(0f, 1f) > probabilityToStay)
        {
            if (!Application.isPlaying)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
