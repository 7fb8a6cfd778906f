// Stand-in for Unity's 2D physics results (Collision2D, ContactPoint2D, RaycastHit2D) and the 3D Collision type src names.
using System;

namespace UnityEngine
{
    public struct ContactPoint2D
    {
        internal Vector2 _point, _normal;
        internal float _separation;
        internal Collider2D _collider, _otherCollider;

        public Vector2 point { get { return _point; } }
        public Vector2 normal { get { return _normal; } }
        public float separation { get { return _separation; } }
        public Collider2D collider { get { return _collider; } }
        public Collider2D otherCollider { get { return _otherCollider; } }
    }

    // Sent to the receiver: collider/rigidbody are the other side's, otherCollider/otherRigidbody the receiver's own.
    public class Collision2D
    {
        internal Collider2D _collider, _otherCollider;
        internal Rigidbody2D _rigidbody, _otherRigidbody;
        internal ContactPoint2D[] _contacts = new ContactPoint2D[0];
        internal Vector2 _relativeVelocity;

        public Collider2D collider { get { return _collider; } }
        public Collider2D otherCollider { get { return _otherCollider; } }
        public Rigidbody2D rigidbody { get { return _rigidbody; } }
        public Rigidbody2D otherRigidbody { get { return _otherRigidbody; } }
        public GameObject gameObject { get { return _rigidbody != null ? _rigidbody.gameObject : _collider != null ? _collider.gameObject : null; } }
        public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
        public ContactPoint2D[] contacts { get { return (ContactPoint2D[])_contacts.Clone(); } }
        public Vector2 relativeVelocity { get { return _relativeVelocity; } }
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// The casts fill in _centroid, but this stub gives it no public getter, unlike Unity's
        /// RaycastHit2D, which exposes it as centroid.
        /// </summary>
        internal Vector2 _centroid, _point, _normal;
        internal float _distance, _fraction;
        internal Collider2D _collider;

        public Vector2 point { get { return _point; } }
        public Vector2 normal { get { return _normal; } }
        public float distance { get { return _distance; } }
        public float fraction { get { return _fraction; } }
        public Collider2D collider { get { return _collider; } }
        public Rigidbody2D rigidbody { get { return _collider == null ? null : _collider.attachedRigidbody; } }
        public Transform transform
        {
            get
            {
                Rigidbody2D rb = rigidbody;
                return rb != null ? rb.transform : _collider != null ? _collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit) { return hit._collider != null; }
    }

    // The 3D physics collision (RigidbodyFeedback names it); the 2D stand-in never sends 3D messages.
    public class Collision
    {
        internal Vector3 _relativeVelocity;

        public Vector3 relativeVelocity { get { return _relativeVelocity; } }
    }
}
