using UnityEngine;

public class CeilingSafetyRestrictions : MonoBehaviour
{
    public float overrideJumpHeight = -1;
    public float maxFlightHeight = -1; //Not in use

    // Start is called before the first frame update
    void Start()
    {
        // Only applies when the ceiling safety setting is on. overrideJumpHeight at 0 or below
        // leaves the jump unchanged.
        if (!Settings.ceilingSafety)
            return;

        if (overrideJumpHeight > 0f) {
            AIJumpToEnemy jump = GetComponent<AIJumpToEnemy>();
            if (jump != null) {
                jump.jumpStrength = overrideJumpHeight;
            }
        }
    }
}
