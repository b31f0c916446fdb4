// Stand-in for the Unity engine (not Unity itself): the player loop, coroutines, time, input, the
// immediate-mode GUI and the application, plus the small Host API through which the start and
// the tests drive it (run frames, press a key, click a button, read what was drawn and called).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>What the last frame drew: GUI labels as they are, buttons as "[text]".</summary>
        public static readonly List<string> Labels = new List<string>();
        /// <summary>Each call made on the Android side: method name, then its arguments.</summary>
        public static readonly List<string> AndroidCalls = new List<string>();
        public static readonly List<string> LoadedLevels = new List<string>();
        public static bool QuitCalled { get; internal set; }

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<string> clicks = new List<string>();
        internal static KeyCode pressed;
        internal static string pendingLevel;

        /// <summary>Delivers a message as UnitySendMessage does, to the active object of that name.</summary>
        public static void SendMessage(string objectName, string method, string argument) =>
            GameObject.Find(objectName)?.SendMessage(method, argument);

        /// <summary>The key counts as released during the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed = key;

        /// <summary>The next frame's GUI.Button with this text returns true.</summary>
        public static void Click(string buttonText) => clicks.Add(buttonText);

        /// <summary>Destroys every object and stops every coroutine, as between two runs.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) Object.Destroy(go);
            coroutines.Clear();
            Labels.Clear();
            AndroidCalls.Clear();
            LoadedLevels.Clear();
            QuitCalled = false;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()
                .Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);

        static void Frame()
        {
            Time.time += Time.deltaTime;
            Time.frameCount++;
            foreach (var b in Behaviours())
            {
                if (!b.started)
                {
                    b.started = true;
                    b.Call("Start");
                    if (!b.enabled) continue;
                }
                b.Call("Update");
            }
            foreach (var c in coroutines.ToArray())
                if (c.startFrame != Time.frameCount && coroutines.Contains(c) && !c.Step()) coroutines.Remove(c);
            Labels.Clear();
            foreach (var b in Behaviours()) b.Call("OnGUI");
            pressed = KeyCode.None;
            clicks.Clear();
            if (pendingLevel != null)
            {
                foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.dontDestroy).ToArray()) Object.Destroy(go);
                LoadedLevels.Add(pendingLevel);
                Console.WriteLine("[Application] LoadLevel " + pendingLevel);
                pendingLevel = null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine, startFrame = Time.frameCount };
            if (c.Step()) coroutines.Add(c);
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int startFrame;
        float until;
        WWW www;

        /// <summary>Resumes the routine once what it waits for is over; false when it has ended.</summary>
        internal bool Step()
        {
            if (!owner) return false;
            if (www != null)
            {
                www.Step();
                if (!www.isDone) return true;
                www = null;
            }
            if (Time.time < until) return true;
            if (!routine.MoveNext()) return false;
            if (routine.Current is WaitForSeconds w) until = Time.time + w.seconds;
            www = routine.Current as WWW;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>A fixed frame time of 1/60 s.</summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) => key == Host.pressed;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) => Host.Labels.Add(text);

        public static bool Button(Rect position, string text)
        {
            Host.Labels.Add("[" + text + "]");
            return Host.clicks.Remove(text);
        }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static bool isPlaying => true;
        public static string version => "1.0.0";
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>The folder that the PERSISTENT_DATA_PATH setting names, else PersistentData beside the program.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>At the end of the frame, destroys the scene's objects but those kept with DontDestroyOnLoad.</summary>
        public static void LoadLevel(string name) => Host.pendingLevel = name;

        public static void Quit()
        {
            Console.WriteLine("[Application] Quit");
            Host.QuitCalled = true;
        }
    }
}
