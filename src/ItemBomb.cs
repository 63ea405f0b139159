/*
 * An obsolete item whose use runs only the base item behaviour.
 */
using System;
using UnityEngine;

[Obsolete("Keine Items mehr")]
public class ItemBomb : ItemBase
{
    public override void OnUse()
    {
        base.OnUse();
    }
}
