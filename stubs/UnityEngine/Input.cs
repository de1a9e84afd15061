// Stand-in for the Unity engine's input: mouse, axes and touches, as the host feeds them each frame.
using EngineStandIn;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Host.MousePosition;
        public static bool GetMouseButton(int button) => Host.MouseHeld[button];
        public static bool GetMouseButtonDown(int button) => Host.MouseHeld[button] && !Host.MouseHeldBefore[button];
        public static bool GetMouseButtonUp(int button) => !Host.MouseHeld[button] && Host.MouseHeldBefore[button];
        public static int touchCount => Host.Touches.Count;
        public static Touch GetTouch(int index) => Host.Touches[index];

        /// <summary>Mouse X and Y: this frame's pointer move in pixels x 0.1.</summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Mouse X" => Host.MouseDelta.x * 0.1f,
            "Mouse Y" => Host.MouseDelta.y * 0.1f,
            "Mouse ScrollWheel" => Host.ScrollDelta,
            _ => 0f,
        };
    }
}
