/*
 * Adds a VRTK secondary grab action for two-handed holding. While both hands hold the object, it
 * turns the joint's connected body to point from the primary hand toward the secondary hand and
 * sets a fixed mass. Holding the secondary grab button for half a second ends the secondary grab.
 * The reset and drop paths restore the mass recorded in Start and the connected body's rotation.
 */
using UnityEngine;
using VRTK.SecondaryControllerGrabActions;

public class TwoHandedSecondaryAction : VRTK_BaseGrabAction
{
    ConfigurableJoint configurableJoint;
    /// <summary>
    /// Time left before a held secondary grab button forces a release; it is reset to 0.5 whenever
    /// the button is up or a release fires.
    /// </summary>
    float _ungrabTimer = 0.5f;

    Rigidbody rb;
    float oldMass;

    public int massOnSecondaryGrab = 1;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Captured once so the reset and drop paths can restore it after the secondary grab
        // changes the mass.
        oldMass = rb.mass;
    }

    public override void ProcessUpdate()
    {
        base.ProcessUpdate();

        if (primaryGrabbingObject == null || secondaryGrabbingObject == null)
        {
            return;
        }

        if (!configurableJoint)
        {
            // The joint is looked up lazily the first time both hands are present.
            configurableJoint = GetComponent<ConfigurableJoint>();
        }

        if (secondaryGrabbingObject.IsGrabButtonPressed())
        {
            // The button must stay pressed continuously: at 60 frames per second, the release
            // fires after about 30 frames.
            _ungrabTimer -= Time.deltaTime;
            if (_ungrabTimer < 0)
            {
                grabbedObject.ForceStopSecondaryGrabInteraction();
                _ungrabTimer = 0.5f;
                return;
            }
        }
        else
        {
            _ungrabTimer = 0.5f;
        }

        // Builds the rotation from the primary hand toward the secondary hand, with world up as
        // the roll reference.
        var dir = Quaternion.LookRotation(secondaryGrabbingObject.transform.position - primaryGrabbingObject.transform.position, Vector3.up);
        Debug.Log(dir + "  " + configurableJoint.connectedBody);
        configurableJoint.connectedBody.transform.rotation = dir;

        // Applied every frame while both hands hold the object; it is undone only through
        // ResetAction or OnDropAction.
        rb.mass = massOnSecondaryGrab;
    }

    public override void ResetAction()
    {
        base.ResetAction();
        // The joint is only known once ProcessUpdate has found it; before that nothing was turned.
        if (configurableJoint)
            configurableJoint.connectedBody.transform.rotation = Quaternion.identity;
        rb.mass = oldMass;
    }

    public override void OnDropAction()
    {
        base.OnDropAction();
        if (configurableJoint)
            configurableJoint.connectedBody.transform.rotation = Quaternion.identity;
        rb.mass = oldMass;
    }
}
