// Stand-in for the engine's plain components and services (UnityEngine, UnityEngine.UI): camera,
// renderers, animator, input, screen, PlayerPrefs, Application, Debug and the device bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        public Color backgroundColor;
        public bool orthographic;
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// Always projects orthographically, whatever orthographic holds, unlike Unity, which uses
        /// a perspective projection when it is false.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(transform.position + transform.right * ((position.x - Screen.width / 2f) * UnitsPerPixel)
                + transform.up * ((position.y - Screen.height / 2f) * UnitsPerPixel), transform.forward);

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 d = position - transform.position;
            return new Vector3(Vector3.Dot(d, transform.right) / UnitsPerPixel + Screen.width / 2f,
                Vector3.Dot(d, transform.up) / UnitsPerPixel + Screen.height / 2f, Vector3.Dot(d, transform.forward));
        }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1280 by 720 and settable here; in Unity these report the real screen and cannot
        /// be set.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public class Material : Object {
        public Color color = Color.white;
        public Vector2 mainTextureScale = new Vector2(1, 1);
        internal Renderer owner;

        public Material() { }
        public Material(Material source) {
            name = source.name;
            color = source.color;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Renderer : Component {
        public bool enabled = true;
        Material _material;

        // Each renderer works on its own copy of the material it was given.
        public Material material {
            get {
                if (_material == null || _material.owner != this) _material = new Material(_material ?? new Material()) { owner = this };
                return _material;
            }
            set => _material = value;
        }
    }

    public class TrailRenderer : Renderer {
        public float time;
    }

    public class ParticleSystem : Component {
        public float startLifetime;
    }

    public class Sprite : Object { }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    // Holds what the scripts set on it.
    public class Animator : Behaviour {
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public float lookAtWeight;
        public Vector3 lookAtPosition;
        public Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
        public Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();
        public Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        public Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 position) => lookAtPosition = position;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikPositionWeights[goal] = value;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikRotationWeights[goal] = value;
        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) => ikPositions[goal] = position;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) => ikRotations[goal] = rotation;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public Vector2 position;
        public TouchPhase phase;
    }

    // Set by the host: the mouse and the touches of this frame.
    public static class Input {
        /// <summary>
        /// Settable here; in Unity mousePosition is read-only and follows the real device.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool mouseHeld;
        internal static bool mouseHeldLastFrame;
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && !mouseHeldLastFrame;
    }

    // Kept in a text file, one "key<TAB>type<TAB>value" a line.
    public static class PlayerPrefs {
        internal static Dictionary<string, object> values;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.prefs";

        static Dictionary<string, object> Values {
            get {
                if (values == null) {
                    values = new Dictionary<string, object>();
                    if (File.Exists(Path)) {
                        foreach (string[] f in File.ReadAllLines(Path).Select(l => l.Split('\t')).Where(f => f.Length == 3)) {
                            values[f[0]] = f[1] == "int" ? int.Parse(f[2], CultureInfo.InvariantCulture)
                                : f[1] == "float" ? float.Parse(f[2], CultureInfo.InvariantCulture) : (object)f[2];
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save() {
            File.WriteAllLines(Path, Values.Select(kv => kv.Key + "\t" + (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t"
                + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
        }
    }

    public static class Application {
        public static bool quitRequested;
        /// <summary>
        /// Only raises a flag that the host's input loop checks, unlike Unity, where Quit closes
        /// the built player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Gizmos {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    // The device bridge: only what Utility.GetAndroidAdMobID asks of it.
    public class AndroidJavaObject {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) {
            this.className = className;
        }

        /// <summary>
        /// Calls no Java: Call and GetStatic return a new object named after the method or field,
        /// unlike Unity, which invokes it on the device.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject(methodName);

        public T CallStatic<T>(string methodName, params object[] args) {
            // Only the android_id lookup is answered, from the ANDROID_ID environment variable;
            // any other static call throws.
            if (className == "android.provider.Settings$Secure" && methodName == "getString" && (string)args[1] == "android_id") {
                return (T)(object)Environment.GetEnvironmentVariable("ANDROID_ID");
            }
            throw new NotSupportedException(className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(fieldName);
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }

    public class Image : Behaviour {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
