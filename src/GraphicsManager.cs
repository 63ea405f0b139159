/*
 * An empty component with no fields or behavior of its own.
 */
using UnityEngine;
using VRTK;

public class GraphicsManager : MonoBehaviour
{
	
}
