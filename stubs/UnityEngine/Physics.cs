// Stand-in for Unity's physics: rays from the camera and ray casts. A ray cast tests the ray against
// every enabled Collider of an active GameObject, as a box given by the collider's centre and size in
// its object's local space, which the host (the scene) sets; the nearest hit wins. A collider with no
// size is never hit.
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>A ray from an origin along a direction.</summary>
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    /// <summary>What a ray cast hit.</summary>
    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest collider box that the ray meets ahead of its origin.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider collider in GameObject._all.Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<Collider>()).ToList())
            {
                if (collider.enabled && collider.size.magnitude > 0f && N.Matrix4x4.Invert(collider.transform.World, out N.Matrix4x4 toLocal)
                    && Hit(ray, toLocal, collider.center, collider.size, out float distance) && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.transform = collider.transform;
                }
            }
            return hitInfo.transform != null;
        }

        /// <summary>Slab test in the box's space; the distance is along the world ray's direction.</summary>
        private static bool Hit(Ray ray, N.Matrix4x4 toLocal, Vector3 center, Vector3 size, out float distance)
        {
            N.Vector3 origin = N.Vector3.Transform(new N.Vector3(ray.origin.x, ray.origin.y, ray.origin.z), toLocal);
            N.Vector3 direction = N.Vector3.TransformNormal(new N.Vector3(ray.direction.x, ray.direction.y, ray.direction.z), toLocal);
            float[] o = { origin.X, origin.Y, origin.Z }, d = { direction.X, direction.Y, direction.Z };
            float[] low = { center.x - size.x / 2f, center.y - size.y / 2f, center.z - size.z / 2f };
            float[] high = { center.x + size.x / 2f, center.y + size.y / 2f, center.z + size.z / 2f };
            float enter = 0f, leave = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                if (System.Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < low[axis] || o[axis] > high[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (low[axis] - o[axis]) / d[axis], t2 = (high[axis] - o[axis]) / d[axis];
                enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                leave = System.Math.Min(leave, System.Math.Max(t1, t2));
            }
            distance = enter * ray.direction.magnitude;
            return enter <= leave;
        }
    }

    /// <summary>Sound input. There is no device here: a recording is silence of the asked length.</summary>
    public static class Microphone
    {
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return new AudioClip(new float[lengthSec * frequency], 1, frequency);
        }

        public static void End(string deviceName)
        {
        }
    }
}
