using UnityEngine;

/// <summary>
/// Reference Script to Collider that has no direct access to scripts on root - references root
/// </summary>
public class EnemyBaseReference : MonoBehaviour
{
    public EnemyBase enemy;
}
