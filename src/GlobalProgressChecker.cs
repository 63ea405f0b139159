/*
 * Compares the player's GlobalProgress with value using checkType; ApplyProgressCheck shows
 * objToDisableEnable only while that comparison holds. Progress is the left operand, so GREATER
 * means progress > value. Without a target object nothing changes.
 */
using UnityEngine;

public class GlobalProgressChecker : MonoBehaviour
{
    public int value;
    public CHECK_TYPE checkType;

    public enum CHECK_TYPE
    {
        GREATER,
        EQUAL,
        LESS,
        GREATEREQUAL,
        LESSEQUAL
    }

    [Space(10)]
    public GameObject objToDisableEnable;

    public void ApplyProgressCheck()
    {
        if (objToDisableEnable)
        {
            objToDisableEnable.SetActive(IsProgressUnlocked());
        }
    }

    public bool IsProgressUnlocked()
    {
        int _globalProgressPlayer = GameHandler.instance.playerLiving.GlobalProgress;

        switch (checkType)
        {
            case CHECK_TYPE.GREATER:
                return _globalProgressPlayer > value;
            case CHECK_TYPE.EQUAL:
                return _globalProgressPlayer == value;
            case CHECK_TYPE.LESS:
                return _globalProgressPlayer < value;
            case CHECK_TYPE.GREATEREQUAL:
                return _globalProgressPlayer >= value;
            case CHECK_TYPE.LESSEQUAL:
                return _globalProgressPlayer <= value;
            // Only a value outside the declared members reaches this case, and it counts as
            // locked.
            default:
                return false;
        }
    }
}
