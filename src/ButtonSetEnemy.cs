/*
 * Toggles one enemy mapping id in the possible-enemies list of the rooms handler's currently
 * active spawn position and colours the button to match. SetupButton has to set the id first. The
 * lists live in the handler's enemyInfos, keyed by the EnemySpawnPosition component. An id in the
 * list shows green, and anything else shows white.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ButtonSetEnemy : MonoBehaviour
{
    public TextMeshProUGUI txt;
    string id;

    public void SetupButton(WorldGeneratorEvolved.GenerationDetails.EnemyMapping mapping)
    {
        txt.text = id = mapping.mappingID;
    }

    public void UpdateColor()
    {
        var Handler = ModdingHandlerRooms.instance;
        // This expects currentActiveEnemy to be set. If it has no EnemySpawnPosition, the colour
        // is left unchanged.
        EnemySpawnPosition position = Handler.currentActiveEnemy.GetComponent<EnemySpawnPosition>();
        if (position != null)
        {
            if (Handler.enemyInfos.ContainsKey(position))
            {
                if(Handler.enemyInfos[position].possibleEnemies.Contains(id))
                {
                    GetComponent<UnityEngine.UI.Image>().color = Color.green;
                }
                else
                {
                    GetComponent<UnityEngine.UI.Image>().color = Color.white;
                }
            }
            else
            {
                GetComponent<UnityEngine.UI.Image>().color = Color.white;
            }
        }
    }

    public void SelectEnemy()
    {

        var Handler = ModdingHandlerRooms.instance;
        EnemySpawnPosition position = Handler.currentActiveEnemy.GetComponent<EnemySpawnPosition>();
        if (position != null)
        {
            if (Handler.enemyInfos.ContainsKey(position))
            {
                // A second press on the same button removes the id again, so the list holds each
                // id at most once.
                if (Handler.enemyInfos[position].possibleEnemies.Contains(id))
                {
                    Handler.enemyInfos[position].possibleEnemies.Remove(id);
                }
                else
                {
                    Handler.enemyInfos[position].possibleEnemies.Add(id);
                }
            }
            else
            {
                // The first selection creates the entry and records the spawn position. Later
                // toggles leave pos unchanged.
                Handler.enemyInfos.Add(position, new RoomCreator.RoomFile.EnemiesInRoom());
                Handler.enemyInfos[position].possibleEnemies.Add(id);
                Handler.enemyInfos[position].pos = Handler.currentActiveEnemy.transform.position;
            }

            // The ids are shown one per line. An empty list shows an empty string.
            position.UpdateModderInfos(string.Join("\n", Handler.enemyInfos[position].possibleEnemies));
            UpdateColor();
        }
    }
}
