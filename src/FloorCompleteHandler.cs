/*
 * Toggles an open and a closed child object, starting closed; SetOpen always shows exactly one of
 * the two.
 */
using UnityEngine;

public class FloorCompleteHandler : MonoBehaviour
{
    [Header("Configuration")]
    public GameObject openPart;
    public GameObject closedPart;
    
    private void Start()
    {
        openPart.SetActive(false);
        closedPart.SetActive(true);
    }
    public void SetOpen(bool _open)
    {
        openPart.SetActive(_open);
        closedPart.SetActive(!_open);
    }
}
