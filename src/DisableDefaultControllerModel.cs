/*
 * Hides its own GameObject on Start by deactivating it.
 */
using VRTK;
using UnityEngine;

public class DisableDefaultControllerModel : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
