/*
 * Base type whose two methods ButtonActivator calls on press and on release.
 */
using UnityEngine;

public abstract class ButtonReceiver : MonoBehaviour
{
    public abstract void OnReceivePressed();
    public abstract void OnReceiveReleased();
}
