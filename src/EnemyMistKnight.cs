/*
 * Enemy that adds nothing to what EnemyBase provides.
 */
using UnityEngine;

public class EnemyMistKnight : EnemyBase {
}
