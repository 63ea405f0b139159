/*
 * Switches the listed fire traps: Start sets them to the deactivate value, a press sets the
 * opposite value, and a release restores the deactivate value.
 */
using UnityEngine;

public class ButtonReceiverShootTrap : ButtonReceiver 
{

    [Header("Configuration")]
    public bool deactivate;
    public FireShootingTrap[] traps;

    void Start()
    {
        foreach (FireShootingTrap trap in traps)
        {
            // With deactivate false, the traps start off and fire only while the button is held.
            trap.SetFiring(deactivate);
        }
    }

    public override void OnReceivePressed()
    {
        foreach (FireShootingTrap trap in traps)
        {
            trap.SetFiring(!deactivate);
        }
    }

    public override void OnReceiveReleased()
    {
        foreach (FireShootingTrap trap in traps)
        {
            trap.SetFiring(deactivate);
        }
    }
}
