/*
 * Keeps a potion's cork attached by a ConfigurableJoint and marks the potion opened when that
 * joint breaks. SetInteractable switches the joint between breakable and effectively unbreakable
 * and toggles the grab collider, which Start disables.
 */
using UnityEngine;
using VRTK;

public class PotionCork : MonoBehaviour
{
    public VRTK_InteractableObject vrtkObj;
    public ItemPotion potion;
    public AudioClip soundPlop;
    public Transform corkAnchorPos;
    private SphereCollider _sphereColl;

    private ConfigurableJoint _configJoint;
    // Start is called before the first frame update
    void Start()
    {
        _sphereColl = GetComponent<SphereCollider>();
        _sphereColl.enabled = false;
        _configJoint = GetComponent<ConfigurableJoint>();
    }

    public void SetInteractable(bool _val)
    {
        if (_configJoint != null)
        {
            // A break force of 10 lets a hand pull the cork out, while 999999 holds it in place.
            _configJoint.breakForce = _val ? 10 : 999999;
        }
        if (_sphereColl != null)
        {
            _sphereColl.enabled = _val;
        }
    }

    private void FixedUpdate()
    {
        if (_configJoint != null && corkAnchorPos != null)
        {
            // This runs every physics step so the joint's anchor follows the anchor transform as
            // the bottle moves.
            _configJoint.connectedAnchor = corkAnchorPos.localPosition;
        }
    }

    void OnJointBreak(float breakForce)
    {
        potion.opened = true;
        AudioManager.instance.PlayOneShotAt(transform.position, 0.7f, 0.8f, 1.2f, soundPlop);
    }
}
