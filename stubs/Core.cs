// Stand-in for the engine's core (UnityEngine): objects, components, the transform hierarchy,
// messages, coroutines, Invoke, Instantiate and Destroy, and the frame loop that the host runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Copy(original, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Copy(original, position, rotation);
        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) {
            if (obj) Engine.pendingDestroys.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object {
            foreach (GameObject go in Engine.objects.ToArray()) {
                if (go.activeInHierarchy) {
                    T found = go.components.OfType<T>().FirstOrDefault();
                    if (found != null) return found;
                }
            }
            return null;
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene = true;
        internal Transform _transform;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, new Transform()) { }

        internal GameObject(string name, Transform transform) {
            this.name = name;
            _transform = transform;
            Attach(transform);
            Engine.objects.Add(this);
        }

        public Transform transform => _transform;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c) {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new() {
            T c = new T();
            if (c is Transform t) {
                _transform.MoveTo(t);
                components.Remove(_transform);
                _transform = t;
                Attach(t);
                return c;
            }
            Attach(c);
            if (Engine.loaded && inScene && activeInHierarchy) Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            active = value;
            if (!inScene || was == activeInHierarchy) return;
            foreach (GameObject go in Engine.Hierarchy(this)) {
                if (value && go.activeInHierarchy) {
                    foreach (Component c in go.components.ToArray()) Engine.Awake(c);
                } else if (!value) {
                    Engine.StopCoroutines(go);
                }
            }
        }

        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
    }

    public class Component : Object {
        internal GameObject _gameObject;
        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => _gameObject.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) =>
            Engine.StartCoroutine(this, (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);

        public void StopCoroutine(string methodName) {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this && c.name == methodName)) c.stopped = true;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool stopped;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        internal void MoveTo(Transform other) {
            other._localPosition = _localPosition;
            other._localRotation = _localRotation;
            other._localScale = _localScale;
            other._parent = _parent;
            other.children = children;
            if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = other;
            foreach (Transform child in children) child._parent = other;
        }

        internal void CopyLocal(Transform from) {
            _localPosition = from._localPosition;
            _localRotation = from._localRotation;
            _localScale = from._localScale;
        }

        internal void SetParentRaw(Transform parent) {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }

        public Transform parent {
            get => _parent;
            set {
                Vector3 pos = position;
                Quaternion rot = rotation;
                Vector3 scale = lossyScale;
                SetParentRaw(value);
                position = pos;
                rotation = rot;
                Vector3 p = value == null ? Vector3.one : value.lossyScale;
                _localScale = new Vector3(Div(scale.x, p.x), Div(scale.y, p.y), Div(scale.z, p.z));
            }
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        Vector3 TransformPoint(Vector3 p) {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 v = Quaternion.Inverse(_localRotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public Vector3 position {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void LookAt(Vector3 worldPosition) {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static int frameCount;
    }

    // The host's side of the engine: it builds the scene, loads it and runs its frames.
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        internal static bool loaded;
        static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset() {
            // The old scene unloads: its objects count as destroyed, so cached references re-find.
            foreach (GameObject go in objects) {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            Physics.contacts.Clear();
            loaded = false;
            Time.time = Time.deltaTime = fixedTime = 0;
            Time.frameCount = 0;
            Input.mousePosition = Vector3.zero;
            Input.mouseHeld = Input.mouseHeldLastFrame = false;
            Input.touches = new Touch[0];
            Application.quitRequested = false;
            Social.Reset();
            PlayerPrefs.values = null;
        }

        public static GameObject MakePrefab(GameObject go) {
            foreach (GameObject part in Hierarchy(go)) {
                part.inScene = false;
                objects.Remove(part);
            }
            return go;
        }

        public static void Load() {
            loaded = true;
            foreach (GameObject go in objects.ToArray()) {
                if (go.activeInHierarchy) {
                    foreach (Component c in go.components.ToArray()) Awake(c);
                }
            }
        }

        public static void Broadcast(string message, object arg) {
            foreach (MonoBehaviour mb in Behaviours()) Send(mb, message, arg);
        }

        public static void Frame(float dt) {
            Time.deltaTime = dt;
            Time.time += dt;
            List<MonoBehaviour> starting;
            while ((starting = Behaviours().Where(mb => mb.enabled && !mb.started).ToList()).Any(mb => mb.gameObject.activeInHierarchy)) {
                foreach (MonoBehaviour mb in starting) {
                    if (!mb.gameObject.activeInHierarchy || mb.destroyed) continue;
                    mb.started = true;
                    Send(mb, "Start", null);
                }
            }
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f) {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendAll("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = dt;
            SendAll("Update");
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToList()) {
                invokes.Remove(inv);
                if (inv.owner) Send(inv.owner, inv.method, null);
            }
            foreach (Coroutine c in coroutines.ToList()) {
                if (!c.stopped && Time.time >= c.resumeTime && Time.frameCount >= c.resumeFrame) Step(c);
            }
            coroutines.RemoveAll(c => c.stopped);
            SendAll("LateUpdate");
            foreach (MonoBehaviour mb in Behaviours().ToList()) {
                if (mb.enabled && mb.GetComponent<Animator>() != null) Send(mb, "OnAnimatorIK", 0);
            }
            foreach (var d in pendingDestroys.Where(d => d.time <= Time.time).ToList()) {
                pendingDestroys.Remove(d);
                DestroyNow(d.obj);
            }
            Input.mouseHeldLastFrame = Input.mouseHeld;
            Time.frameCount++;
        }

        static void SendAll(string message) {
            foreach (MonoBehaviour mb in Behaviours().ToList()) {
                if (mb.enabled && mb.started && mb.gameObject.activeInHierarchy && !mb.destroyed) Send(mb, message, null);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>().ToArray());

        internal static IEnumerable<GameObject> Hierarchy(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToArray().SelectMany(c => Hierarchy(c.gameObject)));

        internal static MethodInfo Method(Type type, string name) {
            if (!methods.TryGetValue((type, name), out MethodInfo m)) {
                for (Type t = type; t != null && m == null; t = t.BaseType) {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void Send(Component target, string message, object arg) {
            MethodInfo m = Method(target.GetType(), message);
            if (m == null) return;
            try {
                m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Awake(Component c) {
            if (c is MonoBehaviour mb && !mb.awoken) {
                mb.awoken = true;
                Send(mb, "Awake", null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
            Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
            if (!owner.gameObject.activeInHierarchy) {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c) {
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) {
                c.stopped = true;
                return;
            }
            try {
                if (!c.routine.MoveNext()) {
                    c.stopped = true;
                    return;
                }
            } catch (Exception e) {
                Console.Error.WriteLine(e);
                c.stopped = true;
                return;
            }
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            c.resumeFrame = Time.frameCount + 1;
        }

        internal static void StopCoroutines(GameObject go) {
            foreach (Coroutine c in coroutines.Where(c => c.owner.gameObject == go)) c.stopped = true;
        }

        internal static void DestroyNow(Object obj) {
            if (!obj) return;
            if (obj is Component comp) {
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            if (obj is GameObject root) {
                root.transform.SetParentRaw(null);
                foreach (GameObject go in Hierarchy(root).ToList()) {
                    StopCoroutines(go);
                    go.destroyed = true;
                    foreach (Component c in go.components) c.destroyed = true;
                    objects.Remove(go);
                }
            }
        }

        // Instantiate: copies the original's whole GameObject hierarchy, remapping fields that
        // point inside it, then runs the copies' Awake.
        internal static T Copy<T>(T original, Vector3? position, Quaternion rotation) where T : Object {
            GameObject root = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CopyObject(root, null, map, pairs);
            copy.name = root.name + "(Clone)";
            foreach (var (from, to) in pairs) {
                for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        f.SetValue(to, Map(f.GetValue(from), map));
                    }
                }
                if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            }
            if (position.HasValue) {
                copy.transform.localPosition = position.Value;
                copy.transform.localRotation = rotation;
            } else {
                copy.transform.position = root.transform.position;
                copy.transform.rotation = root.transform.rotation;
                copy.transform.localScale = root.transform.lossyScale;
            }
            if (loaded) {
                foreach (GameObject go in Hierarchy(copy).ToList()) {
                    if (go.activeInHierarchy) {
                        foreach (Component c in go.components.ToArray()) Awake(c);
                    }
                }
            }
            return (T)map[original];
        }

        static GameObject CopyObject(GameObject from, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs) {
            Transform transform = (Transform)Activator.CreateInstance(from.transform.GetType());
            GameObject to = new GameObject(from.name, transform) { tag = from.tag, layer = from.layer, active = from.active };
            map[from] = to;
            transform.CopyLocal(from.transform);
            transform.SetParentRaw(parent);
            foreach (Component c in from.components) {
                Component copy = c is Transform ? transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) to.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in from.transform.children) CopyObject(child.gameObject, transform, map, pairs);
            return to;
        }

        static object Map(object value, Dictionary<object, object> map) {
            if (value == null) return null;
            Type type = value.GetType();
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : value;
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Array array) {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsValueType && type.Namespace != "UnityEngine") {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    f.SetValue(value, Map(f.GetValue(value), map));
                }
            }
            return value;
        }
    }

    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public RequireComponent(Type type) { }
    }
}
