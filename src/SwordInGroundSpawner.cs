/*
 * Spawns one weighted-random item as a sword stuck in the ground, and frees it when it is first
 * grabbed. Start runs SetStuckInGround as a coroutine, which creates the item frozen and without
 * colliders, then hooks the grab and release events of its VRTK_InteractableObject. The _stuck
 * flag is shared by the two handlers, so only the first grab or release of the spawned sword
 * changes its state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class SwordInGroundSpawner : MonoBehaviour
{

    [Header("Configuration")]
    public ItemBase[] spawnList;
    [Range(0, 1)]
    public float probability;
    // Start is called before the first frame update
    public void Start()
    {
        // Nothing spawns unless Util.IsValid accepts the probability.
        if (!Util.IsValid(probability)) return;
        StartCoroutine(SetStuckInGround());
    }

    private bool _stuck = true;
    IEnumerator SetStuckInGround()
    {
        // An ItemSpawnHelper on the picked item picks the prefab that is actually spawned in its
        // place.
        ItemBase _trans = Util.GetWeightedItemFromList(spawnList);
        ItemSpawnHelper _help = _trans.GetComponent<ItemSpawnHelper>();
        if (_help != null)
        { 
            _trans = _help.GetRandomObjectToSpawn();
        }
        // The third argument keeps the prefab's world pose, and the next lines then overwrite its
        // rotation and local position.
        var _obj = Instantiate(_trans, transform, true);
        _obj.transform.rotation = Quaternion.Euler(5, 5, 170);
        _obj.transform.localPosition = _obj.GetComponent<SwordBase>().tipVelocity.transform.localPosition;
        // FreezeAll and disabled colliders keep the sword standing still, unaffected by physics,
        // until it is grabbed.
        _obj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        _obj.GetComponent<ItemBase>().DisableColliders();
        // The grab handlers are attached one frame after the sword is created.
        yield return null;
        _obj.GetComponent<VRTK_InteractableObject>().InteractableObjectGrabbed += new InteractableObjectEventHandler(SwordInGroundSpawner_InteractableObjectGrabbed);
        _obj.GetComponent<VRTK_InteractableObject>().InteractableObjectUngrabbed += new InteractableObjectEventHandler(SwordInGroundSpawner_InteractableObjectUngrabbed);
        _obj.transform.parent = transform;
    }
    private void SwordInGroundSpawner_InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
    {
        // Only the first grab unfreezes the body and turns its colliders back on. Clearing _stuck
        // makes every later grab do nothing here.
        if (_stuck)
        {
            var _sender = (VRTK_InteractableObject)sender;
            _sender.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            _sender.GetComponent<ItemBase>().EnableColliders();
            _stuck = false;
        }
    }
    private void SwordInGroundSpawner_InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
    {
        // A release while still stuck only clears the flag. The constraints and colliders are left
        // as they were.
        if (_stuck)
        {
            _stuck = false;
            StartCoroutine(Test(sender));
        }
    }


    private IEnumerator Test(object sender)
    {
        yield return null;
    }

}
