/*
 * Destroys its GameObject at Start when Util.IsValid rejects probabilityToStay.
 */
using UnityEngine;

public class SpawnProbability : MonoBehaviour
{

    [Range(0,1)]
    public float probabilityToStay;

    // Use this for initialization
    void Start()
    {
        if (!Util.IsValid(probabilityToStay)) {

            Destroy(this.gameObject);
        }
    }

    
}
