/*
 * CustomGenerator subclass whose Generate only declares a list of identifiers. SpawnArc places
 * arcObject on a four-unit grid at height 3.
 */
using UnityEngine;

public class CustomGeneratorVacantArcs : CustomGenerator
{
    public GameObject arcObject;

    public override void Generate(WorldGeneratorEvolved wge)
    {
        string[] _vacantIdentifiers = { "GRND", "PIT", "SPIKE", "BLOCKED", "PARTOFBIGGER" };
    }

    void SpawnArc(float a, float b)
    {
        GameObject curArc = Instantiate(arcObject, transform, true);
        // Grid indices scale by 4; a = 2, b = 3 gives world position (8, 3, 12).
        curArc.transform.position = new Vector3(a * 4, 3, b* 4 );
        curArc.transform.rotation = Quaternion.Euler(0,0,0);
        print("PLACED");
    }
}
