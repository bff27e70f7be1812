/*
 * Spawn manager variant whose DistanceCheck always passes, so points may spawn enemies at any
 * distance from the player.
 */
using UnityEngine;

public class RespawnManagerZD1 : RespawnManagerMain
{

    public override void Init()
    {
        base.Init();
    }

    protected override bool DistanceCheck(Vector3 playerPosition, Vector3 pointPosition)
    {
        return true;
    }
}
