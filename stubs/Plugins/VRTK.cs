// Stand-in for VRTK (the VR toolkit) and the headset's controllers: button events driven by the
// host, touch by overlap, grab/throw, use, and plain settings holders (VRTK namespaces).
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK.GrabAttachMechanics;
using VRTK.SecondaryControllerGrabActions;

namespace VRTK
{
    public class SDK_BaseController
    {
        public enum ControllerHand
        {
            None,
            Left,
            Right
        }

        public enum ControllerType
        {
            Undefined,
            Custom,
            SteamVR_ViveWand,
            SteamVR_OculusTouch,
            SteamVR_ValveKnuckles,
            Oculus_OculusTouch,
            WindowsMR_MotionController
        }
    }

    /// <summary>
    /// A controller as VRTK hands it to event handlers: here the controller object itself.
    /// </summary>
    public class VRTK_ControllerReference
    {
        public GameObject actual { get; private set; }
        public SDK_BaseController.ControllerHand hand { get; private set; }

        /// <summary>
        /// The controller that holds (or is) the given object: the nearest object upward with
        /// VRTK_ControllerEvents, else the object itself. Null for null.
        /// </summary>
        public static VRTK_ControllerReference GetControllerReference(GameObject controller)
        {
            if (controller == null)
            {
                return null;
            }
            VRTK_ControllerEvents events = controller.GetComponentInParent<VRTK_ControllerEvents>();
            GameObject actual = events != null ? events.gameObject : controller;
            VRTK_ControllerReference reference = new VRTK_ControllerReference();
            reference.actual = actual;
            reference.hand = VRTK_DeviceFinder.HandOf(actual);
            return reference;
        }
    }

    public struct ControllerInteractionEventArgs
    {
        public VRTK_ControllerReference controllerReference;
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public struct ObjectInteractEventArgs
    {
        public VRTK_ControllerReference controllerReference;
        public GameObject target;
    }

    public delegate void ObjectInteractEventHandler(object sender, ObjectInteractEventArgs e);

    public struct InteractableObjectEventArgs
    {
        public GameObject interactingObject;
    }

    public delegate void InteractableObjectEventHandler(object sender, InteractableObjectEventArgs e);

    /// <summary>
    /// The controller's buttons. The host presses and releases them with HostPress/HostRelease.
    /// </summary>
    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public enum ButtonAlias
        {
            Undefined,
            TriggerPress,
            GripPress,
            TouchpadPress,
            TouchpadTouch,
            TouchpadTwoTouch,
            ButtonTwoPress
        }

        public enum Vector2AxisAlias
        {
            Undefined,
            Touchpad,
            TouchpadTwo
        }

        public bool triggerPressed;
        public bool gripPressed;
        public bool buttonTwoPressed;
        public bool touchpadPressed;

        public event ControllerInteractionEventHandler TriggerPressed;
        public event ControllerInteractionEventHandler TriggerReleased;
        public event ControllerInteractionEventHandler GripPressed;
        public event ControllerInteractionEventHandler GripReleased;
        public event ControllerInteractionEventHandler ButtonTwoPressed;
        public event ControllerInteractionEventHandler ButtonTwoReleased;
        public event ControllerInteractionEventHandler TouchpadPressed;
        public event ControllerInteractionEventHandler TouchpadReleased;

        /// <summary>
        /// No stick or pad position comes from the host, so every axis rests at zero.
        /// </summary>
        public Vector2 GetAxis(Vector2AxisAlias vector2AxisType)
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Host: press "trigger", "grip", "button2" or "touchpad". Raises the pressed event at
        /// once; pressing a button already down does nothing. Ignored while the component is off.
        /// </summary>
        public void HostPress(string button)
        {
            SetButton(button, true);
        }

        /// <summary>
        /// Host: let go of a button pressed with HostPress; raises the released event.
        /// </summary>
        public void HostRelease(string button)
        {
            SetButton(button, false);
        }

        private void SetButton(string button, bool down)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            ControllerInteractionEventArgs e = new ControllerInteractionEventArgs();
            e.controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject);
            switch (button)
            {
                case "trigger":
                    if (triggerPressed == down)
                    {
                        return;
                    }
                    triggerPressed = down;
                    Raise(down ? TriggerPressed : TriggerReleased, e);
                    break;
                case "grip":
                    if (gripPressed == down)
                    {
                        return;
                    }
                    gripPressed = down;
                    Raise(down ? GripPressed : GripReleased, e);
                    break;
                case "button2":
                    if (buttonTwoPressed == down)
                    {
                        return;
                    }
                    buttonTwoPressed = down;
                    Raise(down ? ButtonTwoPressed : ButtonTwoReleased, e);
                    break;
                case "touchpad":
                    if (touchpadPressed == down)
                    {
                        return;
                    }
                    touchpadPressed = down;
                    Raise(down ? TouchpadPressed : TouchpadReleased, e);
                    break;
                default:
                    throw new ArgumentException("unknown controller button: " + button);
            }
        }

        private void Raise(ControllerInteractionEventHandler handler, ControllerInteractionEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDisable()
        {
            triggerPressed = gripPressed = buttonTwoPressed = touchpadPressed = false;
        }
    }

    /// <summary>
    /// Touch by overlap: the controller's trigger collider entering an interactable object's
    /// collider touches it (one object at a time; the next overlapping one once it is left).
    /// The trigger button uses the held object, or the touched one, when it is usable.
    /// </summary>
    public class VRTK_InteractTouch : MonoBehaviour
    {
        public event ObjectInteractEventHandler ControllerTouchInteractableObject;
        public event ObjectInteractEventHandler ControllerUntouchInteractableObject;

        // How many of each object's colliders the controller overlaps, in entering order.
        private readonly List<VRTK_InteractableObject> _overlapping = new List<VRTK_InteractableObject>();
        private readonly Dictionary<VRTK_InteractableObject, int> _overlapCount = new Dictionary<VRTK_InteractableObject, int>();
        // Runtime state: [NonSerialized] so Instantiate does not copy it to a clone.
        [NonSerialized] private VRTK_InteractableObject _touched;
        [NonSerialized] private VRTK_InteractableObject _using;
        [NonSerialized] private VRTK_ControllerEvents _events;

        public GameObject GetTouchedObject()
        {
            return _touched != null ? _touched.gameObject : null;
        }

        protected virtual void OnEnable()
        {
            _events = GetComponent<VRTK_ControllerEvents>();
            if (_events != null)
            {
                _events.TriggerPressed += OnUsePressed;
                _events.TriggerReleased += OnUseReleased;
            }
        }

        protected virtual void OnDisable()
        {
            if (_events != null)
            {
                _events.TriggerPressed -= OnUsePressed;
                _events.TriggerReleased -= OnUseReleased;
            }
            StopUsing();
            StopTouching();
            _overlapping.Clear();
            _overlapCount.Clear();
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            VRTK_InteractableObject obj = InteractableOf(other);
            if (obj == null)
            {
                return;
            }
            int count;
            _overlapCount.TryGetValue(obj, out count);
            _overlapCount[obj] = count + 1;
            if (count == 0)
            {
                _overlapping.Add(obj);
            }
            if (_touched == null)
            {
                Touch(obj);
            }
        }

        protected virtual void OnTriggerExit(Collider other)
        {
            VRTK_InteractableObject obj = InteractableOf(other);
            if (obj == null)
            {
                return;
            }
            int count;
            if (!_overlapCount.TryGetValue(obj, out count))
            {
                return;
            }
            if (count > 1)
            {
                _overlapCount[obj] = count - 1;
                return;
            }
            _overlapCount.Remove(obj);
            _overlapping.Remove(obj);
            if (obj == _touched && !IsHeldHere(obj))
            {
                StopTouching();
                TouchNext();
            }
        }

        /// <summary>
        /// Drops objects that went away without an exit message and, like a staying overlap,
        /// touches the next overlapping object when nothing is touched.
        /// </summary>
        protected virtual void Update()
        {
            for (int i = _overlapping.Count - 1; i >= 0; i--)
            {
                VRTK_InteractableObject obj = _overlapping[i];
                if (obj == null || !obj.isActiveAndEnabled)
                {
                    _overlapping.RemoveAt(i);
                    _overlapCount.Remove(obj);
                }
            }
            if ((object)_touched != null && (_touched == null || !_touched.isActiveAndEnabled))
            {
                StopTouching();
            }
            if ((object)_using != null && _using == null)
            {
                _using = null;
            }
            if (_touched == null)
            {
                TouchNext();
            }
        }

        internal bool IsOverlapping(VRTK_InteractableObject obj)
        {
            return obj != null && _overlapCount.ContainsKey(obj);
        }

        /// <summary>
        /// Called after this controller let go of obj: it stays touched only while overlapped.
        /// </summary>
        internal void AfterRelease(VRTK_InteractableObject obj)
        {
            if (obj == _touched && !IsOverlapping(obj))
            {
                StopTouching();
                TouchNext();
            }
        }

        internal void StopTouching()
        {
            VRTK_InteractableObject obj = _touched;
            if ((object)obj == null)
            {
                return;
            }
            _touched = null;
            obj.RemoveTouching(this);
            ObjectInteractEventArgs e = ControllerArgs(obj);
            if (ControllerUntouchInteractableObject != null)
            {
                ControllerUntouchInteractableObject(this, e);
            }
            if (obj != null)
            {
                obj.RaiseUntouched(gameObject);
            }
        }

        internal void StopUsing()
        {
            VRTK_InteractableObject obj = _using;
            if ((object)obj == null)
            {
                return;
            }
            _using = null;
            if (obj != null)
            {
                obj.StopUse(this);
            }
        }

        private void Touch(VRTK_InteractableObject obj)
        {
            _touched = obj;
            obj.AddTouching(this);
            ObjectInteractEventArgs e = ControllerArgs(obj);
            if (ControllerTouchInteractableObject != null)
            {
                ControllerTouchInteractableObject(this, e);
            }
            obj.RaiseTouched(gameObject);
        }

        private void TouchNext()
        {
            foreach (VRTK_InteractableObject obj in _overlapping)
            {
                if (obj != null && obj.isActiveAndEnabled)
                {
                    Touch(obj);
                    return;
                }
            }
        }

        private bool IsHeldHere(VRTK_InteractableObject obj)
        {
            VRTK_InteractGrab grab = GetComponent<VRTK_InteractGrab>();
            return grab != null && grab.Holds(obj);
        }

        private ObjectInteractEventArgs ControllerArgs(VRTK_InteractableObject obj)
        {
            ObjectInteractEventArgs e = new ObjectInteractEventArgs();
            e.controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject);
            e.target = obj != null ? obj.gameObject : null;
            return e;
        }

        private VRTK_InteractableObject InteractableOf(Collider other)
        {
            if (other == null || other.transform.IsChildOf(transform))
            {
                return null;
            }
            VRTK_InteractableObject obj = other.GetComponentInParent<VRTK_InteractableObject>();
            if (obj == null || !obj.isActiveAndEnabled)
            {
                return null;
            }
            return obj;
        }

        /// <summary>
        /// Using is folded into touch in this stub, so the trigger starts and stops the use. VRTK
        /// gives this job to a separate VRTK_InteractUse component.
        /// </summary>
        private void OnUsePressed(object sender, ControllerInteractionEventArgs e)
        {
            if (_using != null)
            {
                return;
            }
            VRTK_InteractGrab grab = GetComponent<VRTK_InteractGrab>();
            VRTK_InteractableObject held = grab != null ? grab.HeldObject : null;
            VRTK_InteractableObject target = held != null ? held : _touched;
            if (target == null || !target.isUsable || target.IsUsing())
            {
                return;
            }
            // A touched object held by the other hand is that hand's to use.
            if (held == null && target.IsGrabbed())
            {
                return;
            }
            _using = target;
            target.StartUse(this);
        }

        private void OnUseReleased(object sender, ControllerInteractionEventArgs e)
        {
            StopUsing();
        }
    }

    /// <summary>
    /// Grab with the grip: the touched grabbable object follows the controller (kinematic, keeping
    /// its offset at grab time) until the grip is let go, then takes the controller's velocity
    /// times the grab attach's throwMultiplier.
    /// </summary>
    public class VRTK_InteractGrab : MonoBehaviour
    {
        public event ObjectInteractEventHandler ControllerGrabInteractableObject;
        public event ObjectInteractEventHandler ControllerUngrabInteractableObject;

        // Runtime state: [NonSerialized] so Instantiate does not copy it to a clone.
        [NonSerialized] private VRTK_ControllerEvents _events;
        [NonSerialized] private VRTK_InteractableObject _grabbed;
        [NonSerialized] private bool _secondary;
        [NonSerialized] private Vector3 _localPosition;
        [NonSerialized] private Quaternion _localRotation = Quaternion.identity;
        [NonSerialized] private Rigidbody _grabbedBody;
        [NonSerialized] private bool _bodyWasKinematic;

        // Controller motion over the last fixed step.
        [NonSerialized] private Vector3 _lastPosition;
        [NonSerialized] private Quaternion _lastRotation = Quaternion.identity;
        [NonSerialized] private bool _hasLast;
        [NonSerialized] private Vector3 _velocity;
        [NonSerialized] private Vector3 _angularVelocity;

        internal VRTK_InteractableObject HeldObject
        {
            get { return _grabbed != null ? _grabbed : null; }
        }

        public GameObject GetGrabbedObject()
        {
            return _grabbed != null ? _grabbed.gameObject : null;
        }

        public bool IsGrabButtonPressed()
        {
            return _events != null && _events.gripPressed;
        }

        /// <summary>
        /// Grabs the touched object now, as if the grab button went down.
        /// </summary>
        public void AttemptGrab()
        {
            if (_grabbed != null)
            {
                return;
            }
            VRTK_InteractTouch touch = GetComponent<VRTK_InteractTouch>();
            GameObject touched = touch != null ? touch.GetTouchedObject() : null;
            if (touched != null)
            {
                Grab(touched.GetComponent<VRTK_InteractableObject>());
            }
        }

        /// <summary>
        /// Lets go of the held object without throwing it.
        /// </summary>
        public void ForceRelease()
        {
            Release(false);
        }

        internal bool Holds(VRTK_InteractableObject obj)
        {
            return obj != null && _grabbed == obj;
        }

        protected virtual void OnEnable()
        {
            _events = GetComponent<VRTK_ControllerEvents>();
            if (_events != null)
            {
                _events.GripPressed += OnGripPressed;
                _events.GripReleased += OnGripReleased;
            }
            _hasLast = false;
        }

        protected virtual void OnDisable()
        {
            if (_events != null)
            {
                _events.GripPressed -= OnGripPressed;
                _events.GripReleased -= OnGripReleased;
            }
            Release(false);
        }

        protected virtual void FixedUpdate()
        {
            TrackMotion();
            Follow();
        }

        protected virtual void LateUpdate()
        {
            Follow();
        }

        private void OnGripPressed(object sender, ControllerInteractionEventArgs e)
        {
            AttemptGrab();
        }

        private void OnGripReleased(object sender, ControllerInteractionEventArgs e)
        {
            Release(true);
        }

        private void TrackMotion()
        {
            Vector3 position = transform.position;
            Quaternion rotation = transform.rotation;
            float dt = Time.fixedDeltaTime;
            if (_hasLast && dt > 0f)
            {
                _velocity = (position - _lastPosition) / dt;
                _angularVelocity = AngularVelocity(_lastRotation, rotation, dt);
            }
            _lastPosition = position;
            _lastRotation = rotation;
            _hasLast = true;
        }

        // Radians per second turning from 'from' to 'to' in dt.
        private static Vector3 AngularVelocity(Quaternion from, Quaternion to, float dt)
        {
            Quaternion d = to * Quaternion.Inverse(from);
            if (d.w < 0f)
            {
                d = new Quaternion(-d.x, -d.y, -d.z, -d.w);
            }
            float w = Mathf.Clamp(d.w, -1f, 1f);
            float angle = 2f * (float)Math.Acos(w);
            float s = (float)Math.Sqrt(1f - w * w);
            if (s < 1e-5f)
            {
                return Vector3.zero;
            }
            return new Vector3(d.x / s, d.y / s, d.z / s) * (angle / dt);
        }

        private void Follow()
        {
            if ((object)_grabbed == null)
            {
                return;
            }
            if (_grabbed == null)
            {
                // Destroyed while held.
                ClearHold();
                return;
            }
            if (_secondary)
            {
                return;
            }
            Quaternion rotation = transform.rotation;
            _grabbed.transform.position = transform.position + rotation * _localPosition;
            _grabbed.transform.rotation = rotation * _localRotation;
        }

        /// <summary>
        /// This stub makes the body kinematic and copies the controller's pose onto it every step,
        /// whatever grab attach the object carries. In VRTK, the object's grab attach mechanic
        /// decides how the object is joined to the controller.
        /// </summary>
        internal void Grab(VRTK_InteractableObject obj)
        {
            if (obj == null || !obj.isGrabbable || !obj.isActiveAndEnabled || _grabbed != null)
            {
                return;
            }
            if (obj.IsGrabbed())
            {
                // A held object takes a second hand only through its secondary grab action.
                if (obj.SecondaryAction() == null || obj.SecondaryGrabber != null)
                {
                    return;
                }
                _grabbed = obj;
                _secondary = true;
                obj.BeginSecondary(this);
                RaiseGrab(obj);
                return;
            }
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            _localPosition = inverse * (obj.transform.position - transform.position);
            _localRotation = inverse * obj.transform.rotation;
            _grabbedBody = obj.GetComponent<Rigidbody>();
            if (_grabbedBody != null)
            {
                _bodyWasKinematic = _grabbedBody.isKinematic;
                _grabbedBody.isKinematic = true;
            }
            _grabbed = obj;
            _secondary = false;
            obj.PrimaryGrabber = this;
            RaiseGrab(obj);
        }

        private void RaiseGrab(VRTK_InteractableObject obj)
        {
            obj.RaiseGrabbed(gameObject);
            if (ControllerGrabInteractableObject != null)
            {
                ControllerGrabInteractableObject(this, Args(obj));
            }
        }

        /// <summary>
        /// Lets go; with throwIt the body takes the controller's last-step velocity times the
        /// throw multiplier. The body is set free before the ungrab events run.
        /// </summary>
        internal void Release(bool throwIt)
        {
            VRTK_InteractableObject obj = _grabbed;
            if ((object)obj == null)
            {
                return;
            }
            if (obj == null)
            {
                ClearHold();
                return;
            }
            if (_secondary)
            {
                ClearHold();
                obj.EndSecondary(true);
                RaiseUngrab(obj);
                return;
            }
            Rigidbody body = _grabbedBody;
            bool wasKinematic = _bodyWasKinematic;
            ClearHold();
            obj.PrimaryGrabber = null;
            if (body != null)
            {
                body.isKinematic = wasKinematic;
                if (!wasKinematic)
                {
                    if (throwIt)
                    {
                        VRTK_BaseGrabAttach attach = obj.GetComponent<VRTK_BaseGrabAttach>();
                        float multiplier = attach != null ? attach.throwMultiplier : 1f;
                        body.velocity = _velocity * multiplier;
                        body.angularVelocity = _angularVelocity;
                    }
                    else
                    {
                        body.velocity = Vector3.zero;
                        body.angularVelocity = Vector3.zero;
                    }
                }
            }
            // The second hand lets go with the first.
            VRTK_InteractGrab second = obj.SecondaryGrabber;
            if (second != null)
            {
                obj.EndSecondary(false);
                second.ClearHold();
            }
            RaiseUngrab(obj);
            if (second != null)
            {
                second.RaiseUngrab(obj);
            }
        }

        private void RaiseUngrab(VRTK_InteractableObject obj)
        {
            obj.RaiseUngrabbed(gameObject);
            if (ControllerUngrabInteractableObject != null)
            {
                ControllerUngrabInteractableObject(this, Args(obj));
            }
            VRTK_InteractTouch touch = GetComponent<VRTK_InteractTouch>();
            if (touch != null)
            {
                touch.AfterRelease(obj);
            }
        }

        private void ClearHold()
        {
            _grabbed = null;
            _secondary = false;
            _grabbedBody = null;
        }

        private ObjectInteractEventArgs Args(VRTK_InteractableObject obj)
        {
            ObjectInteractEventArgs e = new ObjectInteractEventArgs();
            e.controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject);
            e.target = obj != null ? obj.gameObject : null;
            return e;
        }
    }

    /// <summary>
    /// An object the controllers can touch, grab and use.
    /// </summary>
    public class VRTK_InteractableObject : MonoBehaviour
    {
        public bool isGrabbable;
        public bool isUsable;
        public VRTK_BaseGrabAction secondaryGrabActionScript;

        public event InteractableObjectEventHandler InteractableObjectTouched;
        public event InteractableObjectEventHandler InteractableObjectUntouched;
        public event InteractableObjectEventHandler InteractableObjectGrabbed;
        public event InteractableObjectEventHandler InteractableObjectUngrabbed;
        public event InteractableObjectEventHandler InteractableObjectUsed;
        public event InteractableObjectEventHandler InteractableObjectUnused;

        private readonly List<VRTK_InteractTouch> _touching = new List<VRTK_InteractTouch>();
        // Runtime state: [NonSerialized] so a clone of a held object is not held.
        [NonSerialized] private VRTK_InteractTouch _user;
        [NonSerialized] internal VRTK_InteractGrab PrimaryGrabber;
        [NonSerialized] internal VRTK_InteractGrab SecondaryGrabber;

        public bool IsGrabbed()
        {
            return PrimaryGrabber != null;
        }

        public bool IsUsing()
        {
            return _user != null;
        }

        /// <summary>
        /// Lets go of every grab (without a throw), use and touch on this object, at once.
        /// </summary>
        public void ForceStopInteracting()
        {
            if (PrimaryGrabber != null)
            {
                PrimaryGrabber.ForceRelease();
            }
            PrimaryGrabber = null;
            if (SecondaryGrabber != null)
            {
                SecondaryGrabber.ForceRelease();
            }
            SecondaryGrabber = null;
            if (_user != null)
            {
                _user.StopUsing();
            }
            _user = null;
            foreach (VRTK_InteractTouch touch in _touching.ToArray())
            {
                if (touch != null)
                {
                    touch.StopTouching();
                }
            }
            _touching.Clear();
        }

        /// <summary>
        /// Lets the second hand go of a two-handed grab; the first keeps holding.
        /// </summary>
        public void ForceStopSecondaryGrabInteraction()
        {
            if (SecondaryGrabber != null)
            {
                SecondaryGrabber.ForceRelease();
            }
            SecondaryGrabber = null;
        }

        protected virtual void Update()
        {
            VRTK_BaseGrabAction action = SecondaryAction();
            if (SecondaryGrabber != null && action != null)
            {
                action.ProcessUpdate();
            }
        }

        protected virtual void FixedUpdate()
        {
            VRTK_BaseGrabAction action = SecondaryAction();
            if (SecondaryGrabber != null && action != null)
            {
                action.ProcessFixedUpdate();
            }
        }

        protected virtual void OnDisable()
        {
            ForceStopInteracting();
        }

        internal VRTK_BaseGrabAction SecondaryAction()
        {
            return secondaryGrabActionScript != null ? secondaryGrabActionScript : null;
        }

        internal void BeginSecondary(VRTK_InteractGrab secondary)
        {
            SecondaryGrabber = secondary;
            SecondaryAction().Initialise(this, PrimaryGrabber, secondary);
        }

        /// <summary>
        /// Ends the two-handed grab: reset when the second hand lets go, drop when the first does.
        /// </summary>
        internal void EndSecondary(bool secondLetGo)
        {
            SecondaryGrabber = null;
            VRTK_BaseGrabAction action = SecondaryAction();
            if (action == null)
            {
                return;
            }
            if (secondLetGo)
            {
                action.ResetAction();
            }
            else
            {
                action.OnDropAction();
            }
        }

        internal void StartUse(VRTK_InteractTouch user)
        {
            _user = user;
            Raise(InteractableObjectUsed, user.gameObject);
        }

        internal void StopUse(VRTK_InteractTouch user)
        {
            if (_user != user)
            {
                return;
            }
            _user = null;
            Raise(InteractableObjectUnused, user.gameObject);
        }

        internal void AddTouching(VRTK_InteractTouch touch)
        {
            if (!_touching.Contains(touch))
            {
                _touching.Add(touch);
            }
        }

        internal void RemoveTouching(VRTK_InteractTouch touch)
        {
            _touching.Remove(touch);
        }

        internal void RaiseTouched(GameObject controller)
        {
            Raise(InteractableObjectTouched, controller);
        }

        internal void RaiseUntouched(GameObject controller)
        {
            Raise(InteractableObjectUntouched, controller);
        }

        internal void RaiseGrabbed(GameObject controller)
        {
            Raise(InteractableObjectGrabbed, controller);
        }

        internal void RaiseUngrabbed(GameObject controller)
        {
            Raise(InteractableObjectUngrabbed, controller);
        }

        private void Raise(InteractableObjectEventHandler handler, GameObject controller)
        {
            if (handler != null)
            {
                InteractableObjectEventArgs e = new InteractableObjectEventArgs();
                e.interactingObject = controller;
                handler(this, e);
            }
        }
    }

    public static class VRTK_ControllerHaptics
    {
        // No headset: pulses go nowhere.
        public static void TriggerHapticPulse(VRTK_ControllerReference controllerReference, float strength)
        {
        }

        /// <summary>
        /// This stub ignores strength, duration and interval and sends no pulse. VRTK would pulse
        /// the controller's haptics for the given duration.
        /// </summary>
        public static void TriggerHapticPulse(VRTK_ControllerReference controllerReference, float strength, float duration, float pulseInterval)
        {
        }
    }

    public static class VRTK_DeviceFinder
    {
        /// <summary>
        /// Left by name: the object or the nearest parent whose name holds "Left" or "Right".
        /// </summary>
        public static bool IsControllerLeftHand(GameObject checkController)
        {
            return HandOf(checkController) == SDK_BaseController.ControllerHand.Left;
        }

        /// <summary>
        /// The one kind of controller the stand-in offers, for any valid controller.
        /// </summary>
        public static SDK_BaseController.ControllerType GetCurrentControllerType(VRTK_ControllerReference controllerReference)
        {
            if (controllerReference == null || controllerReference.actual == null)
            {
                return SDK_BaseController.ControllerType.Undefined;
            }
            return SDK_BaseController.ControllerType.SteamVR_ViveWand;
        }

        internal static SDK_BaseController.ControllerHand HandOf(GameObject obj)
        {
            Transform t = obj != null ? obj.transform : null;
            while (t != null)
            {
                string name = t.gameObject.name;
                if (name.Contains("Left"))
                {
                    return SDK_BaseController.ControllerHand.Left;
                }
                if (name.Contains("Right"))
                {
                    return SDK_BaseController.ControllerHand.Right;
                }
                t = t.parent;
            }
            return SDK_BaseController.ControllerHand.None;
        }
    }

    public class VRTK_SDKSetup
    {
    }

    public class VRTK_SDKManager
    {
        private static readonly VRTK_SDKSetup _setup = new VRTK_SDKSetup();

        /// <summary>
        /// The setup counts as loaded while the scene has a camera rig (tag "CameraRig").
        /// </summary>
        public static VRTK_SDKSetup GetLoadedSDKSetup()
        {
            return GameObject.FindGameObjectWithTag("CameraRig") != null ? _setup : null;
        }
    }

    /// <summary>
    /// Calls ControllerReady for each controller in the scene when enabled.
    /// </summary>
    public class VRTK_SDKControllerReady : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
            foreach (string side in new[] { "Left", "Right" })
            {
                foreach (VRTK_ControllerEvents events in FindObjectsOfType<VRTK_ControllerEvents>())
                {
                    if (events.gameObject.name.Contains(side))
                    {
                        ControllerReady(VRTK_ControllerReference.GetControllerReference(events.gameObject));
                        break;
                    }
                }
            }
        }

        protected virtual void ControllerReady(VRTK_ControllerReference controllerReference)
        {
        }
    }

    /// <summary>
    /// The play area's body: collision switch and a push that sets the rig's velocity.
    /// </summary>
    public class VRTK_BodyPhysics : MonoBehaviour
    {
        /// <summary>
        /// Only stored in this stub, and nothing reads it. In VRTK, turning it off stops the play
        /// area's body colliding with the scene.
        /// </summary>
        public bool enableBodyCollisions = true;

        public void ApplyBodyVelocity(Vector3 velocity, bool forcePhysicsFloor = false, bool applyMomentum = false)
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null)
            {
                GameObject rig = GameObject.FindGameObjectWithTag("CameraRig");
                body = rig != null ? rig.GetComponent<Rigidbody>() : null;
            }
            if (body == null)
            {
                return;
            }
            body.velocity = applyMomentum ? body.velocity + velocity : velocity;
        }
    }

    // Settings holders: the game only sets these; nothing moves, turns or draws from them.
    public abstract class VRTK_ObjectControl : MonoBehaviour
    {
        public enum DirectionDevices
        {
            Headset,
            LeftController,
            RightController,
            ControlledObject
        }

        public DirectionDevices deviceForDirection = DirectionDevices.Headset;
    }

    public class VRTK_TouchpadControl : VRTK_ObjectControl
    {
        public VRTK_ControllerEvents.ButtonAlias primaryActivationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadTouch;
        public VRTK_ControllerEvents.Vector2AxisAlias coordinateAxis = VRTK_ControllerEvents.Vector2AxisAlias.Touchpad;
    }

    public class VRTK_SlideObjectControlAction : MonoBehaviour
    {
        public float maximumSpeed = 3f;
    }

    public class VRTK_RotateObjectControlAction : MonoBehaviour
    {
        public float maximumRotationSpeed = 3f;
    }

    public class VRTK_SnapRotateObjectControlAction : MonoBehaviour
    {
        public float anglePerSnap = 30f;
        public float snapDelay = 0.5f;
    }

    public class VRTK_TunnelOverlay : MonoBehaviour
    {
        public float maximumEffectSize = 0.65f;
    }

    /// <summary>
    /// This stub is empty, so nothing is cast or selected. VRTK's pointer casts a beam from the
    /// controller to select or teleport.
    /// </summary>
    public class VRTK_Pointer : MonoBehaviour
    {
    }

    public class VRTK_UIPointer : MonoBehaviour
    {
        /// <summary>
        /// No pointer beam is ever shown.
        /// </summary>
        public bool PointerActive()
        {
            return false;
        }
    }

    /// <summary>
    /// This stub draws nothing. In VRTK, this renders the pointer as a straight beam.
    /// </summary>
    public class VRTK_StraightPointerRenderer : MonoBehaviour
    {
    }

    /// <summary>
    /// This stub does nothing. In VRTK, this lets a world-space canvas be used with the UI pointer.
    /// </summary>
    public class VRTK_UICanvas : MonoBehaviour
    {
    }
}

namespace VRTK.GrabAttachMechanics
{
    public class VRTK_BaseGrabAttach : MonoBehaviour
    {
        // Scales the controller's velocity given to the object on release.
        public float throwMultiplier = 1f;
    }

    /// <summary>
    /// This stub makes no joint, so the object is grabbed like any other. In VRTK, this attach
    /// joins the grabbed object to the controller with a FixedJoint.
    /// </summary>
    public class VRTK_FixedJointGrabAttach : VRTK_BaseGrabAttach
    {
    }
}

namespace VRTK.SecondaryControllerGrabActions
{
    /// <summary>
    /// What a second hand does to an object already held: the object calls these while both
    /// hands hold it.
    /// </summary>
    public class VRTK_BaseGrabAction : MonoBehaviour
    {
        [NonSerialized] protected VRTK_InteractableObject grabbedObject;
        [NonSerialized] protected VRTK_InteractGrab primaryGrabbingObject;
        [NonSerialized] protected VRTK_InteractGrab secondaryGrabbingObject;

        public virtual void Initialise(VRTK_InteractableObject currentGrabbedObject, VRTK_InteractGrab currentPrimaryGrabbingObject, VRTK_InteractGrab currentSecondaryGrabbingObject)
        {
            grabbedObject = currentGrabbedObject;
            primaryGrabbingObject = currentPrimaryGrabbingObject;
            secondaryGrabbingObject = currentSecondaryGrabbingObject;
        }

        public virtual void ResetAction()
        {
            grabbedObject = null;
            primaryGrabbingObject = null;
            secondaryGrabbingObject = null;
        }

        public virtual void ProcessUpdate()
        {
        }

        public virtual void ProcessFixedUpdate()
        {
        }

        public virtual void OnDropAction()
        {
        }
    }
}

// Kept for the game's using directives; the game uses nothing from these namespaces.
namespace VRTK.UnityEventHelper
{
    public class VRTK_InteractableObject_UnityEvents : MonoBehaviour
    {
    }
}

namespace VRTK.Controllables.ArtificialBased
{
    public class VRTK_ArtificialRotator : MonoBehaviour
    {
    }
}
