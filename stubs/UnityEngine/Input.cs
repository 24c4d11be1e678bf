// Stand-in for Unity's input (UnityEngine.Input, Touch): the host sets the mouse position, its left
// button and the keys held (UnityStub.HostInput), as a desktop's mouse and keyboard would. A press or
// release of the button shows in the next frame, and only in that one frame; a key is held for the
// next frame. There is no touch screen, so no touch ever comes.
using UnityStub;

namespace UnityEngine
{
    /// <summary>Device input, as the host sets it.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => HostInput.MousePosition;

        public static int touchCount => 0;

        /// <summary>There are no touches to get.</summary>
        public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");

        /// <summary>By Unity's key name: "a", "1", "up", "space".</summary>
        public static bool GetKey(string name) => HostInput._keyFrame == PlayerLoop.FrameCount && HostInput._key == name;

        public static bool GetKey(KeyCode key) => GetKey(key.ToString().ToLowerInvariant());

        public static bool GetMouseButtonDown(int button) => button == 0 && HostInput._downFrame == PlayerLoop.FrameCount;

        public static bool GetMouseButtonUp(int button) => button == 0 && HostInput._upFrame == PlayerLoop.FrameCount;

        public static float GetAxis(string axisName) => 0f;
    }

    /// <summary>One finger on the touch screen.</summary>
    public struct Touch
    {
        public TouchPhase phase { get; }

        public Vector2 position { get; }

        public Vector2 deltaPosition { get; }
    }

    /// <summary>Stage of a touch.</summary>
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>Keyboard keys.</summary>
    public enum KeyCode
    {
        Space = 32
    }
}

namespace UnityStub
{
    /// <summary>
    /// The host's mouse and keyboard: what it sets between frames, Input reports from the next frame.
    /// </summary>
    public static class HostInput
    {
        internal static int _downFrame = -1;
        internal static int _upFrame = -1;
        internal static int _keyFrame = -1;
        internal static string _key;

        /// <summary>Screen pixels, the origin at the bottom left.</summary>
        public static UnityEngine.Vector3 MousePosition { get; set; }

        /// <summary>Presses (true) or releases the left mouse button.</summary>
        public static void SetLeftButton(bool down)
        {
            if (down)
            {
                _downFrame = PlayerLoop.FrameCount + 1;
            }
            else
            {
                _upFrame = PlayerLoop.FrameCount + 1;
            }
        }

        /// <summary>Holds the key of that name for one frame.</summary>
        public static void HoldKey(string name)
        {
            _key = name;
            _keyFrame = PlayerLoop.FrameCount + 1;
        }
    }
}
