// Stand-in for the game engine (UnityEngine): the scene list and frame loop the host drives,
// the engine's services (time, input, random, sound, preferences, application, screenshots).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using DG.Tweening;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();

        internal static List<GameObject> destroys = new List<GameObject>();
        internal static OrderedDictionary<string, Action> scenes = new OrderedDictionary<string, Action>();
        internal static string loaded;

        private static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
        private static float time;

        public static void register(string name, Action build)
        {
            scenes[name] = build;
        }

        // the old scene's objects, tweens and coroutines go; the new one is built
        internal static void load(string name)
        {
            objects.ForEach(obj => obj.destroyed = true);
            objects.Clear();
            destroys.Clear();
            started.Clear();
            coroutines.Clear();
            DOTween.clear();
            loaded = name;
            Console.WriteLine("scene: " + name);
            scenes[name]();
        }

        // takes an object and its children out of the scene, to be copied by Instantiate
        public static GameObject prefab(GameObject obj)
        {
            objects.Remove(obj);
            obj.transform.children.ForEach(child => prefab(child.gameObject));
            return obj;
        }

        // a touch at screen point x y, seen in the next frame
        public static void tap(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.tapped = true;
        }

        public static void frame(float dt)
        {
            Time.deltaTime = dt;
            time += dt;

            List<MonoBehaviour> behaviours = live<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(started.Add))
            {
                if (send(behaviour, "Start") is IEnumerator routine)
                {
                    step(behaviour, routine);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.live))
            {
                send(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToList().Where(c => c.at <= time && c.owner.gameObject.live))
            {
                coroutines.Remove(coroutine);
                step(coroutine.owner, coroutine.routine);
            }

            DOTween.update(dt);
            Physics2D.step(dt);

            foreach (GameObject obj in destroys)
            {
                remove(obj);
            }
            destroys.Clear();
            Input.tapped = false;
        }

        internal static List<T> live<T>() => objects.Where(obj => obj.live).SelectMany(obj => obj.GetComponents<T>()).ToList();

        // calls a message method found by name, private ones too
        internal static object send(Component target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(target, args);
        }

        private static void step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                float wait = routine.Current is WaitForSeconds seconds ? seconds.seconds : 0;
                coroutines.Add((owner, routine, time + wait));
            }
        }

        private static void remove(GameObject obj)
        {
            obj.destroyed = true;
            objects.Remove(obj);
            obj.transform.children.ForEach(child => remove(child.gameObject));
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool tapped;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0 ever reports a press, and only in the frame after Engine.tap; Unity
        /// reports buttons 1 and 2 as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && tapped;
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);

        /// <summary>
        /// The maximum is never returned here, since NextDouble stays below 1; Unity's float Range
        /// includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("log: " + message);
        }
    }

    public class Animator : Component
    {
        public float speed = 1;

        private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            this.bools[name] = value;
        }

        public bool GetBool(string name) => this.bools.GetValueOrDefault(name);
    }

    public class AudioSource : Component
    {
        public string clip;

        /// <summary>
        /// Prints the clip name instead of playing audio.
        /// </summary>
        public void Play()
        {
            Console.WriteLine("sound: " + this.clip);
        }
    }

    // kept as a file in persistentDataPath
    public static class PlayerPrefs
    {
        private static string file => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, string> read() =>
            File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue) => int.Parse(GetString(key, defaultValue.ToString()));

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue) => read().GetValueOrDefault(key, defaultValue);

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = read();
            prefs[key] = value;
            // Every set writes the file at once, while Unity keeps changes in memory and writes
            // them on Save or when the application quits.
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }
    }

    public enum SystemLanguage
    {
        English,
        Japanese
    }

    public static class Application
    {
        /// <summary>
        /// The working folder, where Unity gives a per-application data folder.
        /// </summary>
        public static string persistentDataPath => Directory.GetCurrentDirectory();

        /// <summary>
        /// Only English or Japanese is ever reported; Unity distinguishes many more languages.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;

        public static int loadedLevel => Engine.scenes.IndexOf(Engine.loaded);

        public static void LoadLevel(int index)
        {
            Engine.load(Engine.scenes.GetAt(index).Key);
        }

        // the browser's stand-in
        public static void OpenURL(string url)
        {
            Console.WriteLine("browser: " + url);
        }
    }

    // the renderer's stand-in: a blank 1 x 1 image
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
            Console.WriteLine("screenshot: " + path);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            // The old scene is torn down and the new one built before this returns, whereas Unity
            // loads the scene in the next frame.
            Engine.load(sceneName);
        }
    }
}
