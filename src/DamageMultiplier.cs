/*
 * Stores a per-object damage multiplier, set in the Inspector, defaulting to 1.
 */
using UnityEngine;

public class DamageMultiplier : MonoBehaviour
{
    public float multiplier = 1f;
}
