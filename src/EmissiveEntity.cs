/*
 * Sets emissionColor on this renderer's own material once at start.
 */
using UnityEngine;

public class EmissiveEntity : MonoBehaviour
{
    public Color emissionColor;

    void Start()
    {
        GetComponent<Renderer>().material.SetColor("_EmissionColor", emissionColor);
    }
}
