/*
 * Abstract component whose subclasses implement Generate for a WorldGeneratorEvolved.
 */
using UnityEngine;

public abstract class CustomGenerator : MonoBehaviour
{
    public abstract void Generate(WorldGeneratorEvolved wge);
}
