// Stand-in for the Unity engine, not Unity itself: animator, sprites, sound lines, the keyboard,
// scenes, UI, texts and preferences, each doing the plain work the game asks of it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> values = new();
        readonly Dictionary<string, (string name, float length)> clips = new();
        internal readonly List<(string name, float due)> events = new();

        public void SetBool(string name, bool value) => values[name] = value;
        public bool GetBool(string name) => values.TryGetValue(name, out bool value) && value;
        public void ResetTrigger(string name) => values[name] = false;

        public void SetTrigger(string name)
        {
            // A trigger with a clip starts it at once and is used up; the clip raises its event at the end.
            if (clips.TryGetValue(name, out var clip)) events.Add((clip.name, Time.time + clip.length));
            else values[name] = true;
        }

        /// <summary>Host: the clip of this trigger raises the animation event after the given seconds.</summary>
        public void Clip(string trigger, string animationEvent, float seconds) => clips[trigger] = (animationEvent, seconds);
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept; the sample count, channels, frequency and stream flag are
        /// ignored, while Unity builds a clip with that data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// No sound plays: each call only writes an [audio] line to the console, unlike Unity,
        /// which plays the clip.
        /// </summary>
        public void Play() => Console.WriteLine("[audio] " + clip?.name + (loop ? " (loop)" : ""));
        public void Stop() => Console.WriteLine("[audio] stop " + clip?.name);

        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine("[audio] " + oneShot?.name);
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the shape in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static void Quit() => Host.quit = true;
        public static bool CanStreamedLevelBeLoaded(string levelName) => Host.scenes.Exists(s => s.name == levelName);
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> ints = new();
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void Save() { } // kept in memory for the run: nothing to write
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => Host.scenes[buildIndex].name;
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Host.scenes.Count;
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.active };
        public static void LoadScene(int sceneBuildIndex) => Host.pending = sceneBuildIndex;
        public static void LoadScene(string sceneName) => Host.pending = Host.scenes.FindIndex(s => s.name == sceneName);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// The lower bound is fixed at 0, while Unity's Slider has a settable minValue.
        /// </summary>
        float current, max = 1;
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Math.Clamp(value, 0, max); }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
