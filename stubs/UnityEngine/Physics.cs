// Stand-in for Unity's physics: rays from the camera and ray casts. There are no colliders in this
// stand-in's world, so a ray cast hits nothing.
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
        /// <summary>Nothing is hit: no collider exists here.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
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
