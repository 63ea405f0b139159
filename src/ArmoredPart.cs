/*
 * Reports whether a part can be hit: only once its ArmorPiece is missing or that piece's
 * RealHealth is below zero.
 */
using UnityEngine;


public class ArmoredPart : MonoBehaviour
{
    [Header("Configuration")]
    public ArmorPiece armorPieceToWatch;

    public bool CanHitPart()
    {
        if (armorPieceToWatch == null || armorPieceToWatch.RealHealth < 0)
        {
            return true;
        }

        return false;
    }
}
