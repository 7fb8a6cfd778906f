/*
 * Moves this object to a followed transform plus an offset after each Update, and can also copy
 * its rotation. With no target set, Awake searches by tag and disables the component if nothing is
 * found. Follow re-enables the component. Losing the target raises OnLostFollowee and disables the
 * component.
 */
using UnityEngine;


public class FollowTransform : MonoBehaviour {

    public delegate void DelFollowTransformEvent();

    public event DelFollowTransformEvent OnLostFollowee;

    public Vector3 positionOffset;

    public Transform follow;

    [Header("Location")]
    public bool ignoreX;
    public bool ignoreY;
    public bool ignoreZ;

    [Header("Rotation")]

    public bool useRotationAsRotation;
    public bool useRotationAsLocalRotation;
    public Vector3 rotationOffset;

    /// <summary>
    /// Awake searches by this tag only when no target is assigned; an empty string skips the
    /// search.
    /// </summary>
    public string tagToFollow = "Player";

    void Awake ()
    {
        if (follow == null)
        {
            if (tagToFollow != string.Empty)
                this.SearchTag();

            if (follow == null)
            {
                this.enabled = false;
                return;
            }
        }
            
        // Applies the follow once right away instead of waiting for the first LateUpdate.
        this.LateUpdate();
    }

    void SearchTag()
    {
        var p = GameObject.FindGameObjectWithTag(tagToFollow);
        if (p)
            this.Follow(p.transform);

    }

    public void Follow(Transform who)
    {
        this.follow = who;

        if (follow != null && !enabled)
            this.enabled = true;

    }

    void LateUpdate()
    {
        if (follow == null)
        {
            if (OnLostFollowee != null)
                OnLostFollowee();
            enabled = false;
            return;
        }
        Vector3 newPos = follow.position+ positionOffset;

        // Ignored axes keep this object's current value: target (2,5,0), zero offset, own y 1 and
        // ignoreY give (2,1,0).
        if (ignoreX)
            newPos.x = transform.position.x;

        if (ignoreY)
            newPos.y = transform.position.y;

        if (ignoreZ)
            newPos.z = transform.position.z;

        transform.position = newPos;

        if (useRotationAsRotation)
        {
            transform.rotation = follow.rotation;
            // Offset is applied as Euler degrees on top, in local space by Transform.Rotate's
            // default.
            transform.Rotate(rotationOffset);
        }
        else if (useRotationAsLocalRotation)
        {
            transform.localRotation = follow.rotation;
            transform.Rotate(rotationOffset);
        }
    }
}
