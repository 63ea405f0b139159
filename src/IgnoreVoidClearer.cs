/*
 * Component whose Start and Update are empty, so it has no behaviour.
 */
using UnityEngine;

public class IgnoreVoidClearer : MonoBehaviour
{
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
