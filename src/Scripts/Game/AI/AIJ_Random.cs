/*
 * Aims a jumper enemy at a uniformly random angle within the current state's range.
 */
using UnityEngine;
[RequireComponent(typeof(JumperEnemy))]
public class AIJ_Random : AIJ_Base
{
    protected override Vector2 GetNextAimDir(float minAngle, float maxAngle)
    {
        return AngleToDir(UnityEngine.Random.Range(minAngle, maxAngle));
    }
}
