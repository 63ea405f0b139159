using System.Collections.Generic;
using UnityEngine;
using VRTK;

/// <summary>
/// Base for everything the player can touch, grab and use. Wires the object's
/// VRTK_InteractableObject events to virtual handlers and keeps which hand holds the item.
/// </summary>
public class BaseInteract : MonoBehaviour
{
    [Header("Interaction")]
    public bool canBePutInInventory = true;

    [Header("Runtime Variables")]
    public bool isInInventory;
    public List<GameObject> lastTouchingControllerObjects = new List<GameObject>();
    /// <summary>
    /// The controller holding the item; null while nothing holds it.
    /// </summary>
    public VRTK_ControllerReference controllerReference;

    protected VRTK_InteractableObject vrtkObj;

    private bool _subscribed;
    private List<Collider> _disabledColliders = new List<Collider>();

    /// <summary>
    /// Objects without a VRTK_InteractableObject (the physics hands) keep vrtkObj null.
    /// </summary>
    public virtual void OnEnable()
    {
        if (vrtkObj == null)
        {
            vrtkObj = GetComponent<VRTK_InteractableObject>();
        }
        Subscribe();
    }

    public virtual void OnDisable()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        if (vrtkObj == null || _subscribed)
        {
            return;
        }
        vrtkObj.InteractableObjectTouched += OnTouch;
        vrtkObj.InteractableObjectUntouched += OnUntouch;
        vrtkObj.InteractableObjectGrabbed += OnGrab;
        vrtkObj.InteractableObjectUngrabbed += OnUngrab;
        vrtkObj.InteractableObjectUsed += OnUse;
        vrtkObj.InteractableObjectUnused += OnUnUse;
        _subscribed = true;
    }

    private void Unsubscribe()
    {
        if (vrtkObj == null || !_subscribed)
        {
            return;
        }
        vrtkObj.InteractableObjectTouched -= OnTouch;
        vrtkObj.InteractableObjectUntouched -= OnUntouch;
        vrtkObj.InteractableObjectGrabbed -= OnGrab;
        vrtkObj.InteractableObjectUngrabbed -= OnUngrab;
        vrtkObj.InteractableObjectUsed -= OnUse;
        vrtkObj.InteractableObjectUnused -= OnUnUse;
        _subscribed = false;
    }

    #region VRTK events
    /// <summary>
    /// Remembers the grabbing controller and puts the item into that hand's slot of GameHandler.
    /// </summary>
    public virtual void OnGrab(object sender, InteractableObjectEventArgs e)
    {
        controllerReference = VRTK_ControllerReference.GetControllerReference(e.interactingObject);
        if (GameHandler.instance != null)
        {
            if (VRTK_DeviceFinder.IsControllerLeftHand(e.interactingObject))
            {
                GameHandler.instance.itemInLeftController = this;
            }
            else
            {
                GameHandler.instance.itemInRightController = this;
            }
        }
        OnGrab();
    }

    /// <summary>
    /// Clears the releasing hand's slot, only if it still holds this item.
    /// </summary>
    public virtual void OnUngrab(object sender, InteractableObjectEventArgs e)
    {
        if (GameHandler.instance != null)
        {
            bool _left = VRTK_DeviceFinder.IsControllerLeftHand(e.interactingObject);
            if (_left && GameHandler.instance.itemInLeftController == this)
            {
                GameHandler.instance.itemInLeftController = null;
            }
            else if (!_left && GameHandler.instance.itemInRightController == this)
            {
                GameHandler.instance.itemInRightController = null;
            }
        }
        controllerReference = null;
        OnUngrab();
    }

    public virtual void OnTouch(object sender, InteractableObjectEventArgs e)
    {
        if (e.interactingObject != null && !lastTouchingControllerObjects.Contains(e.interactingObject))
        {
            lastTouchingControllerObjects.Add(e.interactingObject);
        }
        OnTouch();
    }

    public virtual void OnUntouch(object sender, InteractableObjectEventArgs e)
    {
        lastTouchingControllerObjects.Remove(e.interactingObject);
        OnUnTouch();
    }

    public virtual void OnUse(object sender, InteractableObjectEventArgs e)
    {
        OnUse();
    }

    public virtual void OnUnUse(object sender, InteractableObjectEventArgs e)
    {
        OnUnUse();
    }
    #endregion

    #region Hooks for subclasses
    public virtual void OnGrab()
    {
    }

    public virtual void OnUngrab()
    {
    }

    public virtual void OnTouch()
    {
    }

    public virtual void OnUnTouch()
    {
    }

    public virtual void OnUse()
    {
    }

    public virtual void OnUnUse()
    {
    }

    public virtual void OnPutInSlot()
    {
        isInInventory = true;
    }

    public virtual void OnTakeFromSlot()
    {
        isInInventory = false;
    }
    #endregion

    /// <summary>
    /// A short pulse on the controller holding the item; nothing when it is not held.
    /// </summary>
    public virtual void DoHapticPulse()
    {
        if (controllerReference != null && GameHandler.instance != null)
        {
            GameHandler.instance.DoHapticPulse(controllerReference);
        }
    }

    /// <summary>
    /// Turns the solid colliders into triggers: the item no longer pushes anything, but a
    /// controller can still touch and grab it. EnableColliders turns back exactly those.
    /// </summary>
    public void DisableColliders()
    {
        foreach (Collider _c in GetComponentsInChildren<Collider>())
        {
            if (!_c.isTrigger)
            {
                _c.isTrigger = true;
                _disabledColliders.Add(_c);
            }
        }
    }

    public void EnableColliders()
    {
        foreach (Collider _c in _disabledColliders)
        {
            if (_c != null)
            {
                _c.isTrigger = false;
            }
        }
        _disabledColliders.Clear();
    }

    /// <summary>
    /// Lets go of the item (the ungrab handlers run) and stops listening to its VRTK events.
    /// </summary>
    public void UnregisterFromVRTK()
    {
        if (vrtkObj == null)
        {
            return;
        }
        vrtkObj.ForceStopInteracting();
        Unsubscribe();
    }

    /// <summary>
    /// Releases the item from any hand before destroying it, so no controller keeps holding a
    /// destroyed object.
    /// </summary>
    public void SafeDestroy()
    {
        if (vrtkObj != null)
        {
            vrtkObj.ForceStopInteracting();
        }
        Destroy(gameObject);
    }
}
