// Stand-in for the Unity engine: the value types, engine services and built-in components that
// the game's scripts use. Nothing is drawn, simulated or played: each prints or keeps what it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 v, float d)
        {
            return new Vector2(v.x * d, v.y * d);
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Identity here is the all-zero default value, unlike Unity, where it is (0, 0, 0, 1).
        /// </summary>
        public static readonly Quaternion identity = new Quaternion();
    }

    public enum KeyCode { Escape }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// The same seed gives the same sequence.
        /// </summary>
        public static int seed
        {
            set { generator = new System.Random(value); }
        }

        public static int Range(int min, int max) => generator.Next(min, max);
        /// <summary>
        /// The result stays below max because NextDouble is under 1, unlike Unity's float Range,
        /// which can also return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, timeSinceLevelLoad;
        public static float timeScale = 1;
    }

    public static class Input
    {
        public static bool simulateMouseWithTouches;
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static RuntimePlatform platform;
        public static string loadedLevelName;

        /// <summary>
        /// At the end of the frame every object not kept is destroyed and the named scene is built.
        /// </summary>
        public static void LoadLevel(string name)
        {
            EngineHost.sceneToLoad = name;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("[social] score " + score + " to " + board);
            // The score is only printed and the callback gets success at once, unlike Unity, which
            // hands it to the active social platform.
            callback(true);
        }

        public static void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Debug.Log("[social] achievement " + achievementId + " " + progress);
            callback(true);
        }
    }

    /// <summary>
    /// Kept in one key=value file whose path the host opens; with none, in memory only.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string path;
        private static Dictionary<string, string> values = new Dictionary<string, string>();

        public static void Open(string file)
        {
            path = file;
            values = file != null && File.Exists(file)
                ? File.ReadAllLines(file).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
                : new Dictionary<string, string>();
        }

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value.ToString();
        public static void SetString(string key, string value) => values[key] = value;

        public static void Save()
        {
            if (path != null)
            {
                File.WriteAllLines(path, values.Select(pair => pair.Key + "=" + pair.Value));
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats;

        public Material()
        {
            floats = new Dictionary<string, float>();
        }

        public Material(Material source)
        {
            floats = new Dictionary<string, float>(source.floats);
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Each renderer holds its material in a plain field and reading it makes no copy, unlike
        /// Unity, where reading material first gives the renderer its own instance.
        /// </summary>
        public Material material = new Material();
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
    }

    /// <summary>
    /// No particles are simulated.
    /// </summary>
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Clear()
        {
        }
    }

    public class CircleCollider2D : Behaviour
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// No physics is simulated: forces are taken and have no effect.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public bool isKinematic;

        public void AddForce(Vector2 force)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Prints the clip's name where it would be heard.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;

        public void Play() => PlayOneShot(clip);

        public void PlayOneShot(AudioClip sound)
        {
            if (!mute)
            {
                Debug.Log("[sound] " + sound.name);
            }
        }
    }
}
