/*
 * Maps one serialized axis choice (up, right or forward) onto a Transform, so the same setting can
 * either rotate a transform to point that axis along a vector or read that axis back in world
 * space; Up instead returns the matching fixed world axis.
 */
using UnityEngine;

[System.Serializable]
public class AI_Direction
{
    public enum Direction
    {
        Up, Right, Forward
    }

    [SerializeField]
    private Direction _direction;

    /// <summary>
    /// Assigning to a Transform's up, right or forward rotates it so that local axis points along
    /// directionValue; every call is also logged.
    /// </summary>
    public void SetDirection(Transform toSet, Vector3 directionValue)
    {
        Debug.LogFormat("Setting the direction of {0} with {1}", toSet, directionValue);
        switch (_direction)
        {
            case Direction.Up:
                toSet.up = directionValue;
                break;
            case Direction.Right:
                toSet.right = directionValue;
                break;
            case Direction.Forward:
                toSet.forward = directionValue;
                break;
        }
    }

    public Vector3 GetDirection(Transform toGet)
    {
        switch (_direction)
        {
            case Direction.Up:
                return toGet.up;
            case Direction.Right:
                return toGet.right;
            case Direction.Forward:
                return toGet.forward;
        }

        return Vector3.zero;
    }

    public Vector3 Up
    {
        get
        {
            switch (_direction)
            {
                case Direction.Forward:
                    return Vector3.forward;
                case Direction.Right:
                    return Vector3.right;
                case Direction.Up:
                    return Vector3.up;
            }

            return Vector3.up;
        }
    }
}
