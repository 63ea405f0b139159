using UnityEngine;
using VRTK;

/// <summary>
/// depricated.
/// </summary>
[System.Obsolete]
public class SwordCursedBase : SwordBase
{
    /// <summary>
    /// Kept only for existing references; marked obsolete.
    /// </summary>
    [Header("Curse Specific")]
    public bool canRelease = true;
    public int damageReducePerHit;
}
