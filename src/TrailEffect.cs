/*
 * Effect whose IsAlive always reports true, so it never counts as finished.
 */
using UnityEngine;

public class TrailEffect : Effect
{
    public override bool IsAlive()
    {
        return true;
    }
}
