// Stand-in for UnityEngine.Input, Screen, Camera and the 2D renderers: input state set by the host, an orthographic camera on a fixed screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new();
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Host side: a press or release seen during the next frame.</summary>
        public static void SetButton(int button, bool pressed)
        {
            if (held[button] == pressed) return;
            held[button] = pressed;
            (pressed ? down : up)[button] = true;
        }

        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            for (var i = 0; i < 3; i++) down[i] = up[i] = false;
            keysDown.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed here, while Unity reports the current window size.
        /// </summary>
        public const int width = 1920, height = 1080;
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new();
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => !c);
                // Falls back to the first registered camera when none is tagged MainCamera and
                // ignores whether cameras are enabled; Unity gives null without an enabled tagged
                // camera.
                return cameras.Find(c => c.tag == "MainCamera") ?? (cameras.Count > 0 ? cameras[0] : null);
            }
        }

        void Awake() => cameras.Add(this);

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var unit = orthographicSize / (Screen.height / 2f);
            var p = transform.position;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * unit, p.y + (screen.y - Screen.height / 2f) * unit, screen.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var unit = orthographicSize / (Screen.height / 2f);
            var p = transform.position;
            // z is always 0 here; Unity gives the point's distance from the camera.
            return new Vector3((world.x - p.x) / unit + Screen.width / 2f, (world.y - p.y) / unit + Screen.height / 2f, 0);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        /// <summary>Size of the sprite in world units at scale 1.</summary>
        public Vector2 size = Vector2.one;
        public Bounds bounds => new Bounds { center = transform.position, size = Vector3.Scale(transform.lossyScale, size) };
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}
