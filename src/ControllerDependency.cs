/*
 * Runs inspector-configured UnityEvents when a VRTK controller becomes ready. The ready callback
 * looks up the controller's current type and invokes every dependency entry whose type matches, so
 * several entries can fire for one controller.
 */
using VRTK;
using UnityEngine;
using UnityEngine.Events;

public class ControllerDependency : VRTK_SDKControllerReady
{
    [System.Serializable]
    public class Dependency
    {
        public SDK_BaseController.ControllerType controllerType;
        public UnityEvent onThisController;
    }

    public Dependency[] dependencies;

    protected override void ControllerReady(VRTK_ControllerReference controllerReference)
    {
        // Nothing fires while no SDK setup is loaded or while this object is inactive in the
        // hierarchy.
        if (VRTK_SDKManager.GetLoadedSDKSetup() != null && gameObject.activeInHierarchy)
        {
            SDK_BaseController.ControllerType currentType = VRTK_DeviceFinder.GetCurrentControllerType(controllerReference);
            foreach (Dependency d in dependencies)
            {
                if(d.controllerType == currentType)
                {
                    d.onThisController.Invoke();
                }
            }
        }
    }
}
