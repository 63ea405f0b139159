using UnityEngine;

/// <summary>
/// Base for weapons; adds nothing yet to ItemBase.
/// </summary>
public class WeaponBase : ItemBase
{
    
    // Start is called before the first frame update
    public virtual void Start()
    {

        
    }
}
