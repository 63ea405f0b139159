/*
 * Keeps one of two objects. On the first DecideEitherOr call it activates one object and
 * immediately destroys the other, keeping obj1 when Util.IsValid accepts probabilityForFirst and
 * obj2 otherwise.
 */
using UnityEngine;

public class EitherOr : MonoBehaviour
{
    [Range(0, 1)]
    public float probabilityForFirst = 0.5f;
    public GameObject obj1;
    public GameObject obj2;

    /// <summary>
    /// Makes the decision happen only once; later calls return without changing either object.
    /// </summary>
    bool _decided;

    public void DecideEitherOr() {
        if (_decided)
            return;
        _decided = true;


        if (Util.IsValid(probabilityForFirst))
        {
            if (obj1 != null) 
                obj1.SetActive(true);
            if (obj2 != null)
                DestroyImmediate(obj2);
        }
        else
        {
            if (obj1 != null)
                DestroyImmediate(obj1);
            if (obj2 != null)
                obj2.SetActive(true);
        }
   
    }
}
