/*
 * Lets a VR hand grab and draw a bow string. Trigger colliders tagged PlayerHands set canGrab, and
 * a trigger press on either controller starts a grab only while canGrab holds and that hand holds
 * nothing. While grabbing, FixedUpdate measures how far the controller sits behind the string,
 * turns that into currentPullback between 0 and maxPullback, and aims the parent bow along the
 * line from controller to bow, with draw sounds and haptic pulses at steps of distBetweenSounds. A
 * trigger release or disabling calls Released, which sets DEBUGTEST so BowBase fires on its next
 * FixedUpdate and restores spring on the parent's joint.
 */
using UnityEngine;
using VRTK;

public class ArrowPullback : MonoBehaviour
{
    public bool canGrab;
    public bool isGrabbing;
    public VRTK_ControllerReference controllerReference;
    public Rigidbody rigidb;
    public Transform handle;
    public float currentPullback;
    public float maxPullback = 0.45f;
    public float distBetweenSounds = 0.1f;
    
    private ConfigurableJoint _configJoint;
    private Transform _currentControllerPos;
    private BowBase _bowBase;
    public Vector3 _arrowDirection;
    public bool DEBUGTEST;
    private float lastPullbackSoundPos;

    /// <summary>
    /// The parent must carry a BowBase. The four handlers are attached to GameHandler's controller
    /// events here, and OnDisable removes the same four.
    /// </summary>
    private void OnEnable()
    {
        _bowBase = transform.parent.GetComponent<BowBase>();
        GameHandler.instance.leftControllerEvents.TriggerPressed += LeftControllerEvents_TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed += RightControllerEvents_TriggerPressed;
        GameHandler.instance.leftControllerEvents.TriggerReleased += LeftControllerEvents_TriggerReleased;
        GameHandler.instance.rightControllerEvents.TriggerReleased += RightControllerEvents_TriggerReleased;
    }
    private void OnDisable()
    {
        GameHandler.instance.leftControllerEvents.TriggerPressed -= LeftControllerEvents_TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed -= RightControllerEvents_TriggerPressed;
        GameHandler.instance.leftControllerEvents.TriggerReleased -= LeftControllerEvents_TriggerReleased;
        GameHandler.instance.rightControllerEvents.TriggerReleased -= RightControllerEvents_TriggerReleased;

        // Released runs here so a disabled string does not stay grabbed with gravity off and the
        // joint drives at zero.
        Released();
    }

    private void RightControllerEvents_TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        Released();
    }

    public void Released()
    {
        // BowBase.FixedUpdate reads this flag, shoots along _arrowDirection and clears it. It is
        // set on every release, whether or not a grab was in progress.
        DEBUGTEST = true;
        isGrabbing = false;
        canGrab = false;
        rigidb.useGravity = true;

        // The joint is looked up on each call. Without a ConfigurableJoint on the parent only the
        // flags and gravity change.
        _configJoint = transform.parent.GetComponent<ConfigurableJoint>();
        if (_configJoint == null)
            return;

        JointDrive x = _configJoint.angularXDrive;
        JointDrive yz = _configJoint.angularYZDrive;
        // Spring 2000 and damper 120 on both angular drives pull the bow back toward its joint
        // target once let go. Grabbed sets both to 0 so FixedUpdate can rotate the bow freely.
        x.positionSpring = yz.positionSpring = 2000;
        x.positionDamper = yz.positionDamper = 120;
        _configJoint.angularXDrive = x;
        _configJoint.angularYZDrive = yz;
    }

    private void LeftControllerEvents_TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        Released();
    }

    private void RightControllerEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        // The event's hand decides which held-item slot blocks the grab, so either hand can use
        // this handler.
        if (!canGrab)
            return;
        controllerReference = e.controllerReference;
        // A hand that already holds an item cannot grab the string.
        if (controllerReference.hand == SDK_BaseController.ControllerHand.Left
            && GameHandler.instance.itemInLeftController != null)
            return;

        if (controllerReference.hand == SDK_BaseController.ControllerHand.Right
            && GameHandler.instance.itemInRightController != null)
            return;


        Grabbed();
        // FixedUpdate only draws once this transform is set, so it follows Grabbed here.
        _currentControllerPos = e.controllerReference.actual.transform;
    }

    private void Grabbed()
    {
        rigidb.useGravity = false;
        isGrabbing = true;

        _configJoint = transform.parent.GetComponent<ConfigurableJoint>();
        if (_configJoint == null)
            return;
        JointDrive x = _configJoint.angularXDrive;
        JointDrive yz = _configJoint.angularYZDrive;
        x.positionSpring = yz.positionSpring = 0;
        x.positionDamper = yz.positionDamper = 0;
        _configJoint.angularXDrive = x;
        _configJoint.angularYZDrive = yz;
    }

    private void LeftControllerEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        // Only the left held-item slot is checked here, whichever hand the event reports.
        if (!canGrab || GameHandler.instance.itemInLeftController != null)
            return;
        Grabbed();
        controllerReference = e.controllerReference;
        _currentControllerPos = e.controllerReference.actual.transform;
    }

    private void FixedUpdate()
    {
        // Drawing needs all three: hand still in range, a tracked controller, and an active grab.
        if (canGrab && _currentControllerPos != null && isGrabbing)
        {
            var trans = transform;
            // Controller position in the string's local space, offset by the string's own local
            // position. Its z drives the pullback.
            Vector3 relativePos = trans.InverseTransformPoint(_currentControllerPos.position) - trans.localPosition;
            // Uses the pullback from the previous step, since currentPullback is updated after
            // this block.
            if (Mathf.Abs(currentPullback - lastPullbackSoundPos) > distBetweenSounds)
            {
                lastPullbackSoundPos = currentPullback;
                // Volume is 1 minus the remaining draw. With maxPullback 0.45 and pullback 0.2 the
                // volume is 0.75 and the pitch range is 1.0 to 1.05.
                float clamped = 1f - (maxPullback - currentPullback);
                float clampedPitchLow = 0.8f + currentPullback;
                float clampedPitchHigh = 0.85f + currentPullback;
                AudioManager.instance.PlayOneShotAt(transform.position, clamped, clampedPitchLow, clampedPitchHigh, _bowBase.audioDraw);
                DoHapticPulse(currentPullback);
            }
            // Pullback is -z plus 0.25, clamped to 0..maxPullback. For z = -0.1 it is 0.35; for z
            // = 0.3 it is 0; for z = -0.4 it is 0.65, clamped to 0.45.
            currentPullback = Mathf.Min(Mathf.Max(-relativePos.z + 0.25f, 0), maxPullback);
            // Points from the controller to the bow, and BowBase also uses it as the shot
            // direction. The up vector is the forward of the controller holding the bow.
            _arrowDirection = transform.parent.position - _currentControllerPos.position;
            Quaternion lookRotation = Quaternion.LookRotation(_arrowDirection,
                _bowBase.controllerReference.actual.transform.forward);
            transform.parent.rotation = lookRotation;
        }
    }

    private void DoHapticPulse(float _str)
    {
        // The pulse strength equals the current pullback, so it ranges from 0 to maxPullback. The
        // pulse lasts 0.07 seconds with an interval of 0.01.
        if (controllerReference != null)
            VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, _str, 0.07f, 0.01f);
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag != "PlayerHands")
            return;
        canGrab = true;
    }
    private void OnTriggerExit(Collider other)
    {
        // During a grab canGrab stays true even if the hand leaves the collider, so the draw is
        // not cut off.
        if (other.tag != "PlayerHands" || isGrabbing)
            return;
        canGrab = false;
    }
}
