// Stand-in for the Unity engine: time, input, screen, application, player prefs, log, resources, assets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0.05f;
        public static float time { get; internal set; }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool touchSupported { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>The wheel delta for the coming frame.</summary>
        public static float scrollWheel { get; set; }

        /// <summary>
        /// Only the "Mouse ScrollWheel" axis is read here, from scrollWheel, and every other axis
        /// name gives 0; Unity reads its input settings and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scrollWheel : 0f;

        internal static void EndFrame() => scrollWheel = 0;
        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            touches = new Touch[0];
            scrollWheel = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 800;
        public static float dpi { get; set; } = 96;
        /// <summary>
        /// The safe area is always the whole screen here; on devices with a notch or rounded
        /// corners Unity gives a smaller one.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static string persistentDataPath { get; set; } = ".";
        public static string lastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept only in memory for this run; Unity's PlayerPrefs are saved to storage
        /// and survive a restart.
        /// </summary>
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Log(object message, Object context) => Console.Error.WriteLine(message);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Texture : Object { }

    public class Sprite : Object
    {
        public Rect rect { get; }
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            rect = new Rect(0, 0, width, height);
        }
    }

    /// <summary>Loads files under the Resources folder beside the program: X/Y.txt as a text asset,
    /// X/Y.png as a sprite the size of the image.</summary>
    public static class Resources
    {
        public static string RootFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var basePath = Path.Combine(RootFolder, path);
            if (systemTypeInstance != typeof(Sprite) && File.Exists(basePath + ".txt"))
                return new TextAsset(File.ReadAllText(basePath + ".txt")) { name = Path.GetFileName(path) };
            if (systemTypeInstance != typeof(TextAsset) && File.Exists(basePath + ".png"))
            {
                var bytes = File.ReadAllBytes(basePath + ".png");
                int w = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                int h = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
                return new Sprite(Path.GetFileName(path), w, h);
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 startSize3D;
            public Color startColor;
        }

        private Particle[] _particles = new Particle[0];
        public int particleCount => _particles.Length;
        public Particle[] Particles => _particles;

        public void SetParticles(Particle[] particles, int size)
        {
            _particles = new Particle[size];
            Array.Copy(particles, _particles, size);
        }
    }
}
