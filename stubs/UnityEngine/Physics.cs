// Stand-in for the Unity engine: plain physics (Rigidbody, box colliders, raycasts, triggers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Force and Acceleration are defined here; Unity's ForceMode also has Impulse and
    /// VelocityChange.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5
    }

    public enum QueryTriggerInteraction
    {
        /// <summary>
        /// In this stub, UseGlobal acts as Collide and there is no queriesHitTriggers setting.
        /// Unity reads Physics.queriesHitTriggers for UseGlobal, and that setting defaults to true.
        /// </summary>
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    /// <summary>
    /// This stub has no constructor and no GetPoint, unlike Unity's Ray, which has Ray(origin,
    /// direction) and GetPoint.
    /// </summary>
    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        public Vector3 origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public Vector3 direction
        {
            get { return _direction; }
            set { _direction = value.normalized; }
        }
    }

    /// <summary>
    /// Only point, distance, collider and transform are filled here. Unity's RaycastHit also has
    /// normal, rigidbody and other members, which this stub lacks.
    /// </summary>
    public struct RaycastHit
    {
        private Vector3 _point;
        private float _distance;
        private Collider _collider;

        internal RaycastHit(Vector3 point, float distance, Collider collider)
        {
            _point = point;
            _distance = distance;
            _collider = collider;
        }

        public Vector3 point { get { return _point; } }
        public float distance { get { return _distance; } }
        public Collider collider { get { return _collider; } }

        // As in Unity: the rigidbody's transform when the collider has one.
        public Transform transform
        {
            get
            {
                Rigidbody body = _collider != null ? _collider.attachedRigidbody : null;
                if (body != null)
                {
                    return body.transform;
                }
                return _collider != null ? _collider.transform : null;
            }
        }
    }

    public class Collider : Component
    {
        private bool _enabled = true;
        private bool _isTrigger;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The world oriented box; false when the collider has no volume shape.
        internal virtual bool GetBox(out Physics.Box box)
        {
            box = default(Physics.Box);
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private Vector3 _size = Vector3.one;

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 size { get { return _size; } set { _size = value; } }

        internal override bool GetBox(out Physics.Box box)
        {
            Transform t = transform;
            Quaternion rot = t.rotation;
            Vector3 scale = t.lossyScale;
            box.Center = t.position + rot * Vector3.Scale(_center, scale);
            box.X = rot * Vector3.right;
            box.Y = rot * Vector3.up;
            box.Z = rot * Vector3.forward;
            box.Half = new Vector3(Math.Abs(_size.x * scale.x), Math.Abs(_size.y * scale.y), Math.Abs(_size.z * scale.z)) * 0.5f;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Gravity is fixed here. Unity reads Physics.gravity, which scripts can change, and this
        /// stub has no such property.
        /// </summary>
        private static readonly Vector3 _gravity = new Vector3(0f, -9.81f, 0f);

        private Vector3 _velocity;
        private Vector3 _angularVelocity;
        private float _mass = 1f;
        // Unity's default drags, set like serialized fields.
        private float _drag;
        private float _angularDrag = 0.05f;
        private float _maxAngularVelocity = 7f;
        private bool _useGravity = true;
        private bool _isKinematic;
        private Vector3 _centerOfMass;
        // Accelerations from forces, applied at the next step.
        private Vector3 _acceleration;
        private Vector3 _angularAcceleration;

        public Vector3 velocity { get { return _velocity; } set { _velocity = value; } }
        public Vector3 angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }
        public float mass { get { return _mass; } set { _mass = Math.Max(value, 1e-7f); } }
        public float maxAngularVelocity { get { return _maxAngularVelocity; } set { _maxAngularVelocity = value; } }
        public bool useGravity { get { return _useGravity; } set { _useGravity = value; } }
        public Vector3 centerOfMass { get { return _centerOfMass; } set { _centerOfMass = value; } }

        public bool isKinematic
        {
            get { return _isKinematic; }
            set
            {
                _isKinematic = value;
                if (value)
                {
                    ClearForces();
                }
            }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic)
            {
                return;
            }
            _acceleration += mode == ForceMode.Acceleration ? force : force / _mass;
        }

        // Torque acts over mass, a plain stand-in for the inertia tensor.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic)
            {
                return;
            }
            _angularAcceleration += mode == ForceMode.Acceleration ? torque : torque / _mass;
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        // Pushes away from the explosion, falling off linearly to zero at the radius (radius 0: no falloff).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            explosionPosition.y -= upwardsModifier;
            Vector3 away = WorldCenterOfMass() - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = distance > 1e-6f ? away / distance : Vector3.up;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        private Vector3 WorldCenterOfMass()
        {
            Transform t = transform;
            return t.position + t.rotation * _centerOfMass;
        }

        private void ClearForces()
        {
            _acceleration = Vector3.zero;
            _angularAcceleration = Vector3.zero;
        }

        // One step: forces and drag change the velocities, then the transform moves.
        internal void Integrate(float dt)
        {
            if (_useGravity)
            {
                _acceleration += _gravity;
            }
            _velocity = (_velocity + _acceleration * dt) * Math.Max(0f, 1f - _drag * dt);
            _angularVelocity = (_angularVelocity + _angularAcceleration * dt)
                * Math.Max(0f, 1f - _angularDrag * dt);
            if (_angularVelocity.magnitude > _maxAngularVelocity)
            {
                _angularVelocity = _angularVelocity.normalized * _maxAngularVelocity;
            }
            ClearForces();

            Transform t = transform;
            t.position += _velocity * dt;
            float speed = _angularVelocity.magnitude;
            if (speed > 1e-7f)
            {
                // The rotation setter normalizes.
                t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, _angularVelocity / speed) * t.rotation;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = ~0;

        // Collider pairs that overlapped after the last step (rigidbody collider, trigger).
        private static HashSet<(Collider, Collider)> _triggerPairs = new HashSet<(Collider, Collider)>();

        // An oriented box in world space: center, unit axes and half extents along them.
        internal struct Box
        {
            public Vector3 Center;
            public Vector3 X;
            public Vector3 Y;
            public Vector3 Z;
            public Vector3 Half;

            public Vector3 Axis(int i) { return i == 0 ? X : i == 1 ? Y : Z; }
            public float Extent(int i) { return i == 0 ? Half.x : i == 1 ? Half.y : Half.z; }

            // Half the length of the box's shadow on an axis, times the axis's length.
            public float Reach(Vector3 axis)
            {
                return Math.Abs(Vector3.Dot(X, axis)) * Half.x + Math.Abs(Vector3.Dot(Y, axis)) * Half.y + Math.Abs(Vector3.Dot(Z, axis)) * Half.z;
            }
        }

        #region Raycasts
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(LiveColliders(), origin, direction, maxDistance, layerMask, queryTriggerInteraction, null);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(LiveColliders(), origin, direction, maxDistance, layerMask, queryTriggerInteraction, null).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        // All hits sorted by distance. A ray that starts inside a box does not hit it, as in Unity.
        private static List<RaycastHit> Cast(List<Collider> colliders, Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction query, Func<Collider, bool> skip)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-7f)
            {
                return hits;
            }
            direction /= length;
            foreach (Collider collider in colliders)
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0
                    || (collider.isTrigger && query == QueryTriggerInteraction.Ignore)
                    || (skip != null && skip(collider)))
                {
                    continue;
                }
                Box box;
                if (!collider.GetBox(out box))
                {
                    continue;
                }
                float distance;
                if (RayBox(origin, direction, box, out distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit(origin + direction * distance, distance, collider));
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool RayBox(Vector3 origin, Vector3 direction, Box box, out float distance)
        {
            distance = 0f;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            Vector3 offset = origin - box.Center;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(offset, box.Axis(i));
                float d = Vector3.Dot(direction, box.Axis(i));
                if (Math.Abs(d) < 1e-9f)
                {
                    if (Math.Abs(o) > box.Extent(i))
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-box.Extent(i) - o) / d;
                float t2 = (box.Extent(i) - o) / d;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                }
                exit = Math.Min(exit, t2);
            }
            if (enter > exit || enter < 0f || float.IsInfinity(enter))
            {
                return false;
            }
            distance = enter;
            return true;
        }
        #endregion

        #region Simulation
        // One fixed step, called by the frame loop after FixedUpdate.
        internal static void Simulate(float step)
        {
            List<Collider> colliders = LiveColliders();
            Dictionary<Collider, Rigidbody> owners = new Dictionary<Collider, Rigidbody>();
            foreach (Collider collider in colliders)
            {
                owners[collider] = collider.attachedRigidbody;
            }

            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic)
                {
                    continue;
                }
                // A body without gravity only integrates, so it passes through every collider. In
                // Unity, such a body still collides.
                if (!body.useGravity)
                {
                    body.Integrate(step);
                    continue;
                }
                float bottom;
                float oldMiddle;
                BodyExtent(body, colliders, owners, out bottom, out oldMiddle);
                body.Integrate(step);
                // Resting sends no OnCollisionEnter or any other collision message, unlike Unity.
                RestOnGround(body, oldMiddle, colliders, owners);
            }

            UpdateTriggers(colliders, owners);
        }

        // Lowest point and middle height of the body's own solid boxes; its pivot when it has none.
        private static void BodyExtent(Rigidbody body, List<Collider> colliders, Dictionary<Collider, Rigidbody> owners,
            out float bottom, out float middle)
        {
            bottom = float.PositiveInfinity;
            float top = float.NegativeInfinity;
            foreach (Collider collider in colliders)
            {
                Box box;
                if (collider.isTrigger || owners[collider] != body || !collider.GetBox(out box))
                {
                    continue;
                }
                float reach = box.Reach(Vector3.up);
                bottom = Math.Min(bottom, box.Center.y - reach);
                top = Math.Max(top, box.Center.y + reach);
            }
            if (float.IsInfinity(bottom))
            {
                bottom = body.transform.position.y;
                top = bottom;
            }
            middle = (bottom + top) * 0.5f;
        }

        // A falling body stops on the first solid collider under it; no other collision response.
        private static void RestOnGround(Rigidbody body, float oldMiddle, List<Collider> colliders, Dictionary<Collider, Rigidbody> owners)
        {
            float bottom;
            float middle;
            BodyExtent(body, colliders, owners, out bottom, out middle);
            // From a little above the middle (also the old one, so a fast fall does not pass through).
            Vector3 origin = body.transform.position;
            origin.y = Math.Max(oldMiddle, middle) + 0.001f;
            List<RaycastHit> hits = Cast(colliders, origin, Vector3.down, float.PositiveInfinity, AllLayers, QueryTriggerInteraction.Ignore,
                c => owners[c] == body);
            if (hits.Count == 0 || bottom >= hits[0].point.y)
            {
                return;
            }
            body.transform.position += Vector3.up * (hits[0].point.y - bottom);
            Vector3 velocity = body.velocity;
            if (velocity.y < 0f)
            {
                velocity.y = 0f;
                body.velocity = velocity;
            }
        }

        // Sends OnTriggerEnter/OnTriggerExit for rigidbody colliders that start or stop overlapping a trigger.
        private static void UpdateTriggers(List<Collider> colliders, Dictionary<Collider, Rigidbody> owners)
        {
            // No OnTriggerStay is ever sent here. Unity sends it every physics step while a pair
            // overlaps.
            Dictionary<Collider, Box> boxes = new Dictionary<Collider, Box>();
            foreach (Collider collider in colliders)
            {
                Box box;
                if (collider.GetBox(out box))
                {
                    boxes[collider] = box;
                }
            }
            HashSet<(Collider, Collider)> current = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            foreach (KeyValuePair<Collider, Box> a in boxes)
            {
                if (owners[a.Key] == null)
                {
                    continue;
                }
                foreach (KeyValuePair<Collider, Box> b in boxes)
                {
                    // Two triggers on two bodies make one pair.
                    if (!b.Key.isTrigger || owners[a.Key] == owners[b.Key] || current.Contains((b.Key, a.Key))
                        || !Overlap(a.Value, b.Value))
                    {
                        continue;
                    }
                    (Collider, Collider) pair = (a.Key, b.Key);
                    current.Add(pair);
                    if (!_triggerPairs.Contains(pair) && !_triggerPairs.Contains((b.Key, a.Key)))
                    {
                        entered.Add(pair);
                    }
                }
            }

            // A pair that ended because a collider was disabled, deactivated or destroyed sends no exit, as in Unity.
            List<(Collider, Collider)> exited = new List<(Collider, Collider)>();
            foreach ((Collider, Collider) pair in _triggerPairs)
            {
                if (!current.Contains(pair) && !current.Contains((pair.Item2, pair.Item1))
                    && boxes.ContainsKey(pair.Item1) && boxes.ContainsKey(pair.Item2))
                {
                    exited.Add(pair);
                }
            }
            _triggerPairs = current;

            foreach ((Collider, Collider) pair in exited)
            {
                Notify("OnTriggerExit", pair.Item1, pair.Item2);
                Notify("OnTriggerExit", pair.Item2, pair.Item1);
            }
            foreach ((Collider, Collider) pair in entered)
            {
                Notify("OnTriggerEnter", pair.Item1, pair.Item2);
                Notify("OnTriggerEnter", pair.Item2, pair.Item1);
            }
        }

        // The message goes to the collider's object and to its rigidbody's object.
        private static void Notify(string message, Collider self, Collider other)
        {
            if (self == null || other == null)
            {
                return;
            }
            GameObject target = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            target.SendMessage(message, other);
            if (body != null && body.gameObject != target)
            {
                body.gameObject.SendMessage(message, other);
            }
        }

        // Separating axis test of two oriented boxes.
        private static bool Overlap(Box a, Box b)
        {
            Vector3 between = b.Center - a.Center;
            if (between.magnitude > a.Half.magnitude + b.Half.magnitude)
            {
                return false;
            }
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
                if (axis.sqrMagnitude < 1e-10f)
                {
                    continue;
                }
                if (Math.Abs(Vector3.Dot(between, axis)) > a.Reach(axis) + b.Reach(axis))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        // Enabled colliders of live, active objects.
        private static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled)
                {
                    live.Add(collider);
                }
            }
            return live;
        }
    }
}
