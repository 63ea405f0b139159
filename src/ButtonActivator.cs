/*
 * A pressure button counts the player-tagged, Bullet or Enemy colliders inside its trigger. When
 * the count goes from zero to one it tells every receiver it was pressed and moves down; when the
 * count falls back to zero it reports a release and returns to rest.
 */
using UnityEngine;

public class ButtonActivator : MonoBehaviour
{
    [Header("Configuration")]
    public bool pressOnce;

    bool pressedOnce;
    int currentlyPressed = 0;
    public ButtonReceiver[] receivers;

    void Start()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // With pressOnce the flag is set by the first counted collider only.
        if(pressedOnce)
        {
            return;
        }

        if (!Util.IsPlayerTag(other.tag) && other.tag != "Bullet" && other.tag != "Enemy")
        {
            return;
        }

        if (pressOnce)
        {
            pressedOnce = true;
        }
        // Only the first collider reaches the receivers; later ones just raise the count, so
        // overlapping bodies do not press twice.
        currentlyPressed++;
        if (currentlyPressed > 1)
        {
            return;
        }
        foreach (ButtonReceiver activatorReceiver in receivers)
        {
            activatorReceiver.OnReceivePressed();
        }
        transform.localPosition = new Vector3(0, -0.0625f, 0);
    }

    void OnTriggerExit(Collider other)
    {
        // A once-only button never releases: exits are ignored and it stays lowered.
        if (pressOnce)
        {
            return;
        }
        if (!Util.IsPlayerTag(other.tag) && other.tag != "Bullet" && other.tag != "Enemy")
        {
            return;
        }
        currentlyPressed--;
        if (currentlyPressed != 0)
        {
            return;
        }
        foreach (ButtonReceiver activatorReceiver in receivers)
        {
            activatorReceiver.OnReceiveReleased();
        }
        transform.localPosition = Vector3.zero;
    }
}
