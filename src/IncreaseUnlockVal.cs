/*
 * With ON_DEATH selected, Start subscribes to the given LivingBase's death, which adds one to the
 * pots-destroyed unlock counter when increasePotsDestroyed is set.
 */
using UnityEngine;

public class IncreaseUnlockVal : MonoBehaviour {

    public INCREASE_TYPE increaseType;

    public LivingBase livingBase;

    public bool increasePotsDestroyed;
	void Start () {
	    if(increaseType == INCREASE_TYPE.ON_DEATH)
        {
            livingBase.DeathEvent += LivingBase_DeathEvent;
        }
	}

    private void LivingBase_DeathEvent()
    {
        if(increasePotsDestroyed)
        {
            GameHandler.instance.unlockHandler.PotsDestroyed += 1;
        }
    }

    public enum INCREASE_TYPE
    {
        ON_DEATH,
    }
}
