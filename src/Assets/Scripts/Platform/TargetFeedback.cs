/*
 * Only holds a Transform called follow and adds no behaviour of its own.
 */
using UnityEngine;

public class TargetFeedback : MonoBehaviour {
    public Transform follow;
}
