/*
 * Empty component with no fields or behaviour; attaching it only adds its type.
 */
using UnityEngine;

public class ConsiderDuringWallDeco : MonoBehaviour
{
}
