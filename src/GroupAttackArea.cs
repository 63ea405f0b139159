/*
 * Collects the AI components of Enemy-tagged objects inside a box around this transform and
 * subscribes to their OnExclamation events. The search runs on each enable, so enemies that enter
 * the box later are not added; OnDisable unsubscribes the same group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete]
public class GroupAttackArea : MonoBehaviour {
    public Vector3 areaSize;
    public AI[] group;

    private bool notified;

    void OnEnable() {
        FindEnemiesInArea();
    }

    public void FindEnemiesInArea() {
        // areaSize is the full box size, so the box reaches half of it on each side of the
        // transform, matching the gizmo.
        Bounds b = new Bounds(transform.position, areaSize);
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Enemy");

        List<AI> enemies = new List<AI>();
        foreach (GameObject go in objs) {
            if (b.Contains(go.transform.position)) {
                // A tagged object without an AI adds a null entry, which the null checks skip.
                enemies.Add(go.GetComponent<AI>());
            }
        }
        group = enemies.ToArray();

        foreach (AI ai in group) {
            if (ai) {
                ai.OnExclamation += AI_OnExlcamation;
            }
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, areaSize);
    }

    private void AI_OnExlcamation() {
        foreach (AI ai in group) {
            if (!ai) continue;
        }
    }

    void OnDisable() {
        foreach (AI ai in group) {
            if (ai) {
                ai.OnExclamation -= AI_OnExlcamation;
            }
        }
    }
}
