// Stand-in for Unity's input (UnityEngine.Input, Touch): this host has no mouse, keyboard or touch
// screen for the engine, so nothing is ever pressed or touched.
namespace UnityEngine
{
    /// <summary>Device input, all at rest.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => new Vector3();

        public static int touchCount => 0;

        /// <summary>There are no touches to get.</summary>
        public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");

        public static bool GetKey(string name) => false;

        public static bool GetKey(KeyCode key) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static bool GetMouseButtonUp(int button) => false;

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
