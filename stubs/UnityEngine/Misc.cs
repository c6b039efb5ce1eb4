// Stand-in for the rest of the Unity API the game calls (not Unity itself): no sound is heard,
// nothing is drawn; state is kept so that it can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        // For the host: the clips played once, in order.
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        /// <summary>
        /// isPlaying stays true until Stop is called, unlike Unity, where it turns false once a
        /// clip that does not loop has finished.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { oneShots.Add(c); }
    }

    public class ParticleEmitter : Component
    {
        public void Emit() { }
        public void Emit(int count) { }
    }

    public class ParticleSystem : Component
    {
        public void Play(bool withChildren) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Host.SceneObjects().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }
    }

    public enum KeyCode { None, D = 100, H = 104, R = 114, T = 116 }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are cleared by Host.Reset, unlike Unity, which keeps
        /// PlayerPrefs on disk between runs.
        /// </summary>
        internal static Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? (int)values[key] : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return HasKey(key) ? (float)values[key] : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    // Nothing is drawn: there is no renderer.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Time
    {
        static float scale = 1f;
        internal static double now;
        internal static int frameCount;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return 0.02f * scale; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        // A registered asset, else a text file Resources/<path>.* beside the program, else null.
        public static Object Load(string path)
        {
            Object asset;
            if (Host.assets.TryGetValue(path, out asset))
            {
                return asset;
            }
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }
}
