// Stand-in for the rest of UnityEngine that src/ uses: Time, Application, Debug, Input (fed by the
// host), Camera (screen units are world units), renderers, audio, clips, CanvasGroup and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Time moves only when the host calls the internal Advance, by Player.FrameStep scaled by
    /// timeScale, and Reset zeroes it. Input's down and up flags and key presses stay set until
    /// EndFrame. Log calls print to the console before raising logMessageReceived.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        internal static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Player.FrameStep;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    public enum LogType
    {
        Error,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;

        internal static void Write(string text, string stackTrace, LogType type)
        {
            Console.WriteLine(text);
            logMessageReceived?.Invoke(text, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Write(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogError(object message) => Application.Write(message?.ToString(), "", LogType.Error);

        public static void LogException(Exception exception)
        {
            var at = exception.StackTrace?.Split('\n')[0].Trim();
            Application.Write($"{exception.GetType().Name}: {exception.Message}\n  {at}", exception.StackTrace, LogType.Exception);
        }
    }

    public enum KeyCode
    {
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52
    }

    /// <summary>Pointer and keys, fed by the host before each frame (down and up last one frame).</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new();

        /// <summary>The pointer; screen units are world units. Set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>The host presses or releases a mouse button for the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !held[button]) down[button] = true;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }

        /// <summary>The host presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
            keysDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            Array.Clear(held);
            mousePosition = Vector3.zero;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Array.Find(Object.FindObjectsOfType<Camera>(), c => c.enabled && c.gameObject.tag == "MainCamera");

        /// <summary>
        /// Z is always dropped to 0 here, unlike Unity, where the result depends on the camera's
        /// transform and the z passed in.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => new(position.x, position.y, 0);
    }

    public class Renderer : Component
    {
    }

    public sealed class Sprite : Object
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = Array.Empty<Vector3>();

        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>Seconds (here set by the start, as there are no curves).</summary>
        public float length { get; set; } = 1;
    }

    /// <summary>There is no sound device here: a clip played is not heard.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true;

        public float alpha { get => m_Alpha; set => m_Alpha = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { }
    }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
