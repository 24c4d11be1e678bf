// Stand-in for UnityEngine.Transform: parent and children (Find by slash path, foreach), and local
// position, Euler angles and scale composed with the parents' into world values as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>Place of a GameObject in the tree and in space.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localEulerAngles;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public int childCount => _children.Count;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        /// <summary>Each angle is kept in [0, 360).</summary>
        public Vector3 localEulerAngles
        {
            get => _localEulerAngles;
            set => _localEulerAngles = new Vector3(Normalize(value.x), Normalize(value.y), Normalize(value.z));
        }

        public Vector3 position
        {
            get => ToUnity(World.Translation);
            set => localPosition = _parent == null ? value : ToUnity(N.Vector3.Transform(ToNumerics(value), Invert(_parent.World)));
        }

        public Vector3 forward => Direction(new N.Vector3(0f, 0f, 1f));

        public Vector3 right => Direction(new N.Vector3(1f, 0f, 0f));

        /// <summary>Local to world, for row vectors: scale, then rotation Z, X, Y, then the offset, then the parent's.</summary>
        internal N.Matrix4x4 World
        {
            get
            {
                const float toRadians = (float)(Math.PI / 180.0);
                N.Matrix4x4 local = N.Matrix4x4.CreateScale(ToNumerics(localScale))
                    * N.Matrix4x4.CreateFromYawPitchRoll(_localEulerAngles.y * toRadians, _localEulerAngles.x * toRadians, _localEulerAngles.z * toRadians)
                    * N.Matrix4x4.CreateTranslation(ToNumerics(localPosition));
                return _parent == null ? local : local * _parent.World;
            }
        }

        /// <summary>The child at the slash-separated path of names below this one, or null.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current._children.Find(c => c.gameObject._name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                yield return _children[i];
            }
        }

        /// <summary>Moves this transform under a new parent, keeping its world place when asked to.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            N.Matrix4x4 world = World;
            _parent?._children.Remove(this);
            _parent = parent;
            _parent?._children.Add(this);
            if (worldPositionStays)
            {
                SetWorld(world);
            }
        }

        /// <summary>Sets the local values so that the world matrix becomes the given one.</summary>
        internal void SetWorld(N.Matrix4x4 world)
        {
            N.Matrix4x4 local = _parent == null ? world : world * Invert(_parent.World);
            if (!N.Matrix4x4.Decompose(local, out N.Vector3 scale, out N.Quaternion q, out N.Vector3 translation))
            {
                localPosition = ToUnity(local.Translation);
                return;
            }
            const float toDegrees = (float)(180.0 / Math.PI);
            float x = (float)Math.Asin(Math.Clamp(2f * (q.W * q.X - q.Y * q.Z), -1f, 1f));
            float y = (float)Math.Atan2(2f * (q.W * q.Y + q.X * q.Z), 1f - 2f * (q.X * q.X + q.Y * q.Y));
            float z = (float)Math.Atan2(2f * (q.W * q.Z + q.X * q.Y), 1f - 2f * (q.X * q.X + q.Z * q.Z));
            localScale = ToUnity(scale);
            localEulerAngles = new Vector3(x * toDegrees, y * toDegrees, z * toDegrees);
            localPosition = ToUnity(translation);
        }

        internal void CopyLocal(Transform source)
        {
            localPosition = source.localPosition;
            _localEulerAngles = source._localEulerAngles;
            localScale = source.localScale;
        }

        private Vector3 Direction(N.Vector3 axis) => ToUnity(N.Vector3.Normalize(N.Vector3.TransformNormal(axis, World)));

        private static N.Matrix4x4 Invert(N.Matrix4x4 matrix)
        {
            N.Matrix4x4.Invert(matrix, out N.Matrix4x4 inverse);
            return inverse;
        }

        private static float Normalize(float angle)
        {
            angle %= 360f;
            angle = angle < 0f ? angle + 360f : angle;
            return angle >= 360f ? 0f : angle;
        }

        private static N.Vector3 ToNumerics(Vector3 v) => new N.Vector3(v.x, v.y, v.z);

        private static Vector3 ToUnity(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }
}
