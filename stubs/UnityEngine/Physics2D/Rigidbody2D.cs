// Stand-in for UnityEngine.Rigidbody2D: a body that integrates velocity, gravity, forces and moves in the physics step.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7
    }

    public sealed class Rigidbody2D : Component
    {
        private RigidbodyType2D _bodyType = RigidbodyType2D.Dynamic;
        private Vector2 _velocity;
        private float _angularVelocity;
        private float _mass = 1f;
        private float _rotation;
        private Vector2? _customCenterOfMass;
        private Vector2 _force;
        private float _torque;
        private Vector2? _moveTarget;
        private float? _rotateTarget;
        private bool _sleeping;
        internal Vector2 _stepVelocity;

        public Rigidbody2D() { PhysicsWorld2D.Register(this); }

        public RigidbodyType2D bodyType
        {
            get { return _bodyType; }
            set
            {
                if (_bodyType == value) return;
                _bodyType = value;
                _force = Vector2.zero; _torque = 0f;
                if (value == RigidbodyType2D.Static) { _velocity = Vector2.zero; _angularVelocity = 0f; }
                _sleeping = false;
            }
        }
        public bool isKinematic
        {
            get { return _bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get { return _mass; } set { _mass = Mathf.Max(value, 0.0001f); } }
        public RigidbodyConstraints2D constraints { get; set; }
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { if (_bodyType == RigidbodyType2D.Static) return; _velocity = value; if (value != Vector2.zero) _sleeping = false; }
        }
        public float angularVelocity
        {
            get { return _angularVelocity; }
            set { if (_bodyType == RigidbodyType2D.Static) return; _angularVelocity = value; if (value != 0f) _sleeping = false; }
        }

        public Vector2 position
        {
            // Reads and writes go straight to the Transform here; Unity keeps the body's own
            // position and copies it to the Transform only after the next physics step, so a set
            // does not show in the Transform until then.
            get { return transform.position; }
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }

        // Unity keeps the body's angle unbounded; it follows the Transform when a script turned it.
        public float rotation
        {
            get
            {
                float z = transform.eulerAngles.z;
                if (Mathf.Abs(Mathf.DeltaAngle(z, _rotation)) > 0.01f) _rotation = z;
                return _rotation;
            }
            set
            {
                _rotation = value;
                Vector3 e = transform.eulerAngles;
                bool flat = Mathf.Abs(Mathf.DeltaAngle(e.x, 0f)) < 1e-3f && Mathf.Abs(Mathf.DeltaAngle(e.y, 0f)) < 1e-3f;
                transform.rotation = flat ? Quaternion.Euler(0f, 0f, value) : Quaternion.Euler(e.x, e.y, value);
            }
        }

        public Vector2 centerOfMass
        {
            get
            {
                if (_customCenterOfMass.HasValue) return _customCenterOfMass.Value;
                ComputeMass(out Vector2 com, out float _);
                return com;
            }
            set { _customCenterOfMass = value; }
        }
        public Vector2 worldCenterOfMass { get { return position + Rotate(centerOfMass, rotation); } }

        public bool IsSleeping() { return _sleeping; }
        public void Sleep()
        {
            _sleeping = true;
            _velocity = Vector2.zero; _angularVelocity = 0f; _force = Vector2.zero; _torque = 0f;
        }
        public void WakeUp() { _sleeping = false; }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (_bodyType != RigidbodyType2D.Dynamic) return;
            _sleeping = false;
            if (mode == ForceMode2D.Impulse) _velocity += force / _mass;
            else _force += force;
        }
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (_bodyType != RigidbodyType2D.Dynamic) return;
            AddForce(force, mode);
            AddTorque(Shape2D.Cross(position - worldCenterOfMass, force), mode);
        }
        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (_bodyType != RigidbodyType2D.Dynamic) return;
            _sleeping = false;
            if (mode == ForceMode2D.Impulse) _angularVelocity += torque * InverseInertia() * Mathf.Rad2Deg;
            else _torque += torque;
        }

        public void MovePosition(Vector2 position) { _moveTarget = position; _sleeping = false; }
        public void MoveRotation(float angle) { _rotateTarget = angle; _sleeping = false; }

        internal static Vector2 Rotate(Vector2 v, float degrees)
        {
            float c = Mathf.Cos(degrees * Mathf.Deg2Rad), s = Mathf.Sin(degrees * Mathf.Deg2Rad);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }

        internal bool IsDynamic { get { return _bodyType == RigidbodyType2D.Dynamic; } }
        internal bool IsLive { get { return Alive(this) && simulated && _gameObject != null && _gameObject.IsLive; } }
        internal float InverseMass { get { return IsDynamic ? 1f / _mass : 0f; } }

        private float InverseInertia()
        {
            ComputeMass(out Vector2 _, out float i);
            return i > 1e-9f ? 1f / i : 0f;
        }

        // Mass spread over the attached colliders by area: local centre of mass and inertia about it.
        private void ComputeMass(out Vector2 localCom, out float inertia)
        {
            float totalArea = 0f;
            Vector2 weighted = Vector2.zero;
            var parts = new System.Collections.Generic.List<(float area, Vector2 c, float i)>();
            foreach (Collider2D col in _gameObject.GetComponentsInChildren<Collider2D>())
            {
                if (!col.enabled || col.attachedRigidbody != this) continue;
                Shape2D s = col.WorldShape();
                if (!s.isCircle && s.verts.Length < 3) continue;
                s.MassData(out float area, out Vector2 c, out float ip);
                parts.Add((area, c, ip));
                totalArea += area;
                weighted += c * area;
            }
            Vector2 pos = position;
            if (totalArea <= 1e-9f) { localCom = Vector2.zero; inertia = _mass * 0.5f; return; }
            Vector2 worldCom = weighted / totalArea;
            inertia = 0f;
            foreach (var p in parts) inertia += _mass * (p.area / totalArea) * (p.i + (p.c - worldCom).sqrMagnitude);
            localCom = Rotate(worldCom - pos, -rotation);
            if (_customCenterOfMass.HasValue) localCom = _customCenterOfMass.Value;
        }

        // One fixed step of integration; the result goes to the Transform.
        internal void Integrate(float dt, Vector2 gravity)
        {
            Vector2 start = position;
            float startAngle = rotation;
            if (_bodyType == RigidbodyType2D.Static || _sleeping && !_moveTarget.HasValue && !_rotateTarget.HasValue)
            {
                _stepVelocity = Vector2.zero;
                _moveTarget = null; _rotateTarget = null;
                return;
            }
            // Bodies here fall asleep only through Sleep(); Unity also puts slow bodies to sleep
            // on its own, as set by sleepMode.
            if (_bodyType == RigidbodyType2D.Dynamic && !_sleeping)
            {
                _velocity += dt * (gravity * gravityScale + _force / _mass);
                _velocity *= 1f / (1f + dt * drag);
                _angularVelocity += dt * _torque * InverseInertia() * Mathf.Rad2Deg;
                _angularVelocity *= 1f / (1f + dt * angularDrag);
                if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) _velocity.x = 0f;
                if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) _velocity.y = 0f;
                if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) _angularVelocity = 0f;
            }
            _force = Vector2.zero; _torque = 0f;
            Vector2 target = _moveTarget ?? start + _velocity * dt;
            float angle = _rotateTarget ?? startAngle + _angularVelocity * dt;
            _moveTarget = null; _rotateTarget = null;
            if (target.x != start.x || target.y != start.y) position = target;
            if (angle != startAngle) rotation = angle;
            _stepVelocity = (target - start) / dt;
        }

        internal void Separate(Vector2 delta)
        {
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) delta.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) delta.y = 0f;
            if (delta.x != 0f || delta.y != 0f) position += delta;
        }

        internal void RemoveVelocityAlong(Vector2 normal, float amount)
        {
            _velocity -= normal * amount;
        }
    }
}
