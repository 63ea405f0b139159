/*
 * On death, runs the base death handling, then drops the body under gravity and switches off its
 * own emissive glow.
 */
using UnityEngine;

public class EnemyBeholder : EnemyBase
{
    public override void OnDeath(GameObject source)
    {
        base.OnDeath(source);

        rigidb.useGravity = true;
        GetComponent<MeshRenderer>().material.DisableKeyword("_EMISSION");
        GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
    }
}
