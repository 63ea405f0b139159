/*
 * On press, permanently deactivates every listed spike; release does nothing, so the button cannot
 * undo it.
 */
using UnityEngine;

public class ButtonReceiverSpikes : ButtonReceiver 
{
    public Spikes[] spikes;
    public override void OnReceivePressed()
    {
        foreach (Spikes spike in spikes)
        {
            spike.DeactivatePermanently();
        }
    }

    public override void OnReceiveReleased()
    {

    }
}
