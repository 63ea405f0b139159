using RootMotion.FinalIK;
using UnityEngine;

/// <summary>
/// Collider on other transform than main (for example head) - reference a root transform with PP hit reaction to execute hit reaction
/// </summary>
public class HitReactionReference : MonoBehaviour {
    public HitReaction hitReaction;
    public float hitForce = 3f;

    public void DoHitReaction(Collider hitCollider, Vector3 forceDir, Vector3 hitPoint) {
        // The force direction is scaled by hitForce, e.g. a unit vector becomes magnitude 3.
        hitReaction.Hit(hitCollider, forceDir * hitForce, hitPoint);
    }
}
