using UnityEngine;

/// <summary>
/// Base of every enemy brain: the messages its children extend and the small helpers they share.
/// </summary>
public abstract class AI_Agent : MonoBehaviour
{
    #region Unity Methods
    protected virtual void Awake() { }

    protected virtual void OnEnable() { }

    protected virtual void OnDisable() { }

    protected virtual void Reset() { }
    #endregion

    #region Helpers
    /// <summary>
    /// How far the target is from this agent along an axis (the projection of target - self on it).
    /// </summary>
    protected float GetDistanceInAxis(Transform target, Vector3 axis)
    {
        return Vector3.Dot(target.position - transform.position, axis.normalized);
    }
    #endregion
}
