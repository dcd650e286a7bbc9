// Stand-in for the Unity engine's runtime (UnityEngine): game objects, components and the transform
// hierarchy, the MonoBehaviour life cycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy),
// coroutines, Invoke, SendMessage, Instantiate, scenes, time and input. Nothing is drawn; the host
// drives the frame loop through Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Like Unity, a destroyed object compares equal to null.
        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (other as Object);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject or a Component can be copied here, because Engine.Clone casts
            // anything else to Component and throws, whereas Unity's Instantiate also copies other
            // Objects such as meshes.
            return (T)Engine.Clone(original);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.activeInHierarchy && !Engine.IsPrefab(go))
                {
                    foreach (Component c in go.components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool prefab;
        internal bool keepOnLoad;
        readonly Transform trans;

        public GameObject(string name)
        {
            this.name = name;
            trans = new Transform();
            trans.go = this;
            components.Add(trans);
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return trans; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (trans.parentT == null || trans.parentT.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Engine.SyncTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.Add(this, typeof(T), true);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            Engine.Send(this, methodName, value, true);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            Engine.Send(go, methodName, value, true);
        }
    }

    public class MonoBehaviour : Component
    {
        // onEnabled: OnEnable was called and OnDisable not since, i.e. the behaviour is running.
        internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = Engine.Find(GetType(), methodName, value != null);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        // Like Unity, this stops only coroutines that were started by name.
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Engine.coroutines)
            {
                if (co.owner == this && co.name == methodName)
                {
                    co.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            Engine.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, name = methodName, due = Engine.time + time });
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        internal object wait;
        internal int frame;
        internal double until;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, where
            // Unity throws a UnityException saying the child is out of bounds.
            return children[index];
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint(value); }
        }

        internal Quaternion worldRotation
        {
            get { return parentT == null ? localRotation : Quaternion.Multiply(parentT.worldRotation, localRotation); }
        }

        internal Vector3 lossyScale
        {
            get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentT == null ? local : parentT.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = Quaternion.Multiply(localRotation, Quaternion.Euler(eulers.x, eulers.y, eulers.z));
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT))
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = worldRotation;
            Vector3 scale = lossyScale;
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                localRotation = p == null ? rot : Quaternion.Multiply(Quaternion.Inverse(p.worldRotation), rot);
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0f ? scale.x : scale.x / ps.x, ps.y == 0f ? scale.y : scale.y / ps.y, ps.z == 0f ? scale.z : scale.z / ps.z);
            }
            Engine.SyncTree(go);
        }
    }

    public class Camera : Component
    {
        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        // Screen pixels map one to one onto world units centred on the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            // position.z is handed back as the world z, while Unity reads it as the distance in
            // front of the camera; the camera's rotation is not applied either.
            return new Vector3(position.x - pixelWidth / 2f + c.x, position.y - pixelHeight / 2f + c.y, position.z);
        }
    }

    public class Collider : Component
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.time; }
        }

        public static float deltaTime
        {
            // Every frame lasts exactly FrameTime, 1/30 s, so deltaTime never varies, unlike
            // Unity's measured frame time.
            get { return Player.FrameTime; }
        }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        V = 118,
        KeypadEnter = 271,
        RightControl = 305,
        LeftControl = 306,
        RightCommand = 309,
        LeftCommand = 310,
        Menu = 319
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        static Vector3 mouse;
        static bool held, downPending, upPending, downNow, upNow;
        static GameObject entered;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetKey(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is tracked, so any other button number gives false, whereas Unity also
            // reports the right and middle buttons.
            return button == 0 && (held || downNow);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && upNow;
        }

        // Host side: during the next frame GetKeyDown, GetKey and GetKeyUp are all true for the key.
        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        public static void SetMousePosition(Vector3 position)
        {
            mouse = position;
        }

        // Host side: button 0 is held from now on and GetMouseButton(0) is true during the next
        // frame; the target gets OnMouseDown now. PointerEnter moves the pointer onto a target
        // (OnMouseExit to the previous one, OnMouseEnter to it); PointerUp releases the button,
        // and GetMouseButtonUp(0) is true during the next frame.
        public static void PointerDown(GameObject target)
        {
            held = true;
            downPending = true;
            if (target != null)
            {
                // OnMouseDown, like OnMouseEnter and OnMouseExit below, goes to the target whether
                // or not it has a Collider, and no ray is cast; in Unity these messages need a
                // collider under the pointer.
                Engine.Send(target, "OnMouseDown", null, false);
            }
        }

        public static void PointerEnter(GameObject target)
        {
            if (entered != null)
            {
                Engine.Send(entered, "OnMouseExit", null, false);
            }
            entered = target;
            if (target != null)
            {
                Engine.Send(target, "OnMouseEnter", null, false);
            }
        }

        public static void PointerUp()
        {
            held = false;
            upPending = true;
        }

        internal static void BeginFrame()
        {
            frameKeys.UnionWith(pendingKeys);
            pendingKeys.Clear();
            downNow = downPending;
            upNow = upPending;
            downPending = upPending = false;
        }

        internal static void EndFrame()
        {
            frameKeys.Clear();
            downNow = upNow = false;
        }

        internal static void Reset()
        {
            EndFrame();
            pendingKeys.Clear();
            mouse = new Vector3(0f, 0f, 0f);
            held = downPending = upPending = false;
            entered = null;
        }
    }

    // The host's side of the engine: scenes, the frame loop, quitting and pausing, prefabs, and a
    // reset that makes the next run start like a fresh process.
    public static class Player
    {
        public const float FrameTime = 1f / 30f;

        internal static event Action OnFrame;
        internal static event Action OnReset;

        public static bool HasQuit { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            Engine.scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            Action build;
            if (!Engine.scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered.");
                return;
            }
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.transform.parentT == null && !go.destroyed && !go.keepOnLoad && !go.prefab)
                {
                    Engine.Destroy(go);
                }
            }
            Engine.activeScene = name;
            // As in a loaded scene, Awake and OnEnable wait until every object of it exists.
            Engine.building++;
            try
            {
                build();
            }
            finally
            {
                Engine.building--;
            }
            foreach (MonoBehaviour b in Engine.behaviours.ToArray())
            {
                Engine.Sync(b);
            }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !HasQuit; i++)
            {
                Frame();
            }
        }

        public static void Run(float seconds)
        {
            double end = Engine.time + seconds - 1e-6;
            while (!HasQuit && Engine.time < end)
            {
                Frame();
            }
        }

        public static void Quit()
        {
            if (!HasQuit)
            {
                Engine.SendToAll("OnApplicationQuit", false, null);
                HasQuit = true;
            }
        }

        public static void Pause(bool paused)
        {
            Engine.SendToAll("OnApplicationPause", true, paused);
        }

        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            Engine.SyncTree(go);
            return go;
        }

        public static void Reset(params Assembly[] gameAssemblies)
        {
            foreach (GameObject go in Engine.objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.scenes.Clear();
            Engine.pendingScene = null;
            Engine.activeScene = string.Empty;
            Engine.time = 0;
            Engine.frame = 0;
            Engine.phase = 0;
            Engine.building = 0;
            Engine.quitRequested = false;
            HasQuit = false;
            Input.Reset();
            PlayerPrefs.Load();
            Application.targetFrameRate = -1;
            Screen.fullScreen = false;
            Screen.sleepTimeout = -2;
            QualitySettings.vSyncCount = 1;
            Random.InitState(Environment.TickCount);
            OnReset?.Invoke();
            List<Type> types = new List<Type>();
            foreach (Assembly assembly in gameAssemblies)
            {
                types.AddRange(Array.FindAll(assembly.GetTypes(), t => !t.ContainsGenericParameters));
            }
            foreach (Type type in types)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    }
                }
            }
            foreach (Type type in types)
            {
                RunStaticInitializer(type);
            }
        }

        // TypeInitializer.Invoke does nothing once a type is initialized, so the initializer is
        // called from a small generated method instead.
        static void RunStaticInitializer(Type type)
        {
            ConstructorInfo initializer = type.TypeInitializer;
            if (initializer != null)
            {
                DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, type.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, initializer);
                il.Emit(OpCodes.Ret);
                rerun.CreateDelegate<Action>()();
            }
        }

        static void Frame()
        {
            Engine.frame++;
            Engine.time += FrameTime;
            Engine.phase = 1;
            if (Engine.pendingScene != null)
            {
                string scene = Engine.pendingScene;
                Engine.pendingScene = null;
                LoadScene(scene);
            }
            Input.BeginFrame();
            MonoBehaviour[] list = Engine.behaviours.ToArray();
            foreach (MonoBehaviour b in list)
            {
                if (!b.started && b.onEnabled && !b.destroyed)
                {
                    b.started = true;
                    Engine.Call(b, "Start", false, null);
                }
            }
            foreach (MonoBehaviour b in list)
            {
                if (b.started && b.onEnabled && !b.destroyed)
                {
                    Engine.Call(b, "Update", false, null);
                }
            }
            // No FixedUpdate or LateUpdate pass runs and those methods are never called here,
            // while Unity calls FixedUpdate at its fixed steps and LateUpdate after each Update
            // pass.
            Engine.Resume(false);
            foreach (Engine.PendingInvoke pending in Engine.invokes.ToArray())
            {
                if (Engine.time + 1e-5 >= pending.due && Engine.invokes.Remove(pending) && !pending.owner.destroyed)
                {
                    if (!Engine.Call(pending.owner, pending.name, false, null))
                    {
                        Debug.LogError("Trying to Invoke method: " + pending.owner.GetType().Name + "." + pending.name + " couldn't be called.");
                    }
                }
            }
            try
            {
                OnFrame?.Invoke();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            Engine.phase = 2;
            Engine.Resume(true);
            Engine.phase = 0;
            Input.EndFrame();
            Engine.objects.RemoveAll(o => o.destroyed);
            Engine.behaviours.RemoveAll(b => b.destroyed);
            if (Engine.quitRequested)
            {
                Quit();
            }
        }
    }

    // The engine's own state and the work behind the public API.
    internal static class Engine
    {
        internal sealed class PendingInvoke
        {
            internal MonoBehaviour owner;
            internal string name;
            internal double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static double time;
        internal static int frame;
        // 0 between frames, 1 during a frame, 2 while end-of-frame coroutines run.
        internal static int phase;
        internal static int building;
        internal static bool quitRequested;
        internal static string pendingScene;
        internal static string activeScene = string.Empty;

        internal static bool IsPrefab(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parentT)
            {
                if (t.go.prefab)
                {
                    return true;
                }
            }
            return false;
        }

        internal static Component Add(GameObject go, Type type, bool sync)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (sync)
                {
                    Sync(b);
                }
            }
            return c;
        }

        // Brings a behaviour's callbacks in line with whether its object is live.
        internal static void Sync(MonoBehaviour b)
        {
            if (building > 0)
            {
                return;
            }
            // There is no per-behaviour enabled flag: only the object's active state and the
            // prefab mark decide, whereas Unity also needs the component itself enabled before it
            // calls OnEnable.
            bool live = !b.destroyed && b.go.activeInHierarchy && !IsPrefab(b.go);
            if (live && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", false, null);
                live = !b.destroyed && b.go.activeInHierarchy && !IsPrefab(b.go);
            }
            if (live && !b.onEnabled)
            {
                b.onEnabled = true;
                Call(b, "OnEnable", false, null);
            }
            else if (!live && b.onEnabled)
            {
                b.onEnabled = false;
                Call(b, "OnDisable", false, null);
            }
            if (!live)
            {
                StopAll(b);
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Sync(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SyncTree(child.go);
            }
        }

        /// <summary>
        /// Teardown happens at once: OnDisable and OnDestroy run and the object compares equal to
        /// null before this returns, whereas Unity's Object.Destroy waits until the end of the
        /// current frame.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go);
                Transform t = go.transform;
                if (t.parentT != null)
                {
                    t.parentT.children.Remove(t);
                    t.parentT = null;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                c.go.components.Remove(c);
                Kill(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Kill(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.go);
            }
            go.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopAll(b);
                invokes.RemoveAll(i => i.owner == b);
                if (b.onEnabled)
                {
                    b.onEnabled = false;
                    Call(b, "OnDisable", false, null);
                }
                if (b.awoken)
                {
                    Call(b, "OnDestroy", false, null);
                }
            }
            c.destroyed = true;
        }

        // A deep copy of the original's object tree; references into the tree point into the copy.
        internal static Object Clone(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<MonoBehaviour> created = new List<MonoBehaviour>();
            GameObject copy = CopyTree(source, null, map, created);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            foreach (MonoBehaviour b in created)
            {
                Sync(b);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<MonoBehaviour> created)
        {
            GameObject go = new GameObject(source.name);
            go.active = source.active;
            Transform t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            map[source] = go;
            map[source.transform] = t;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component n = Add(go, c.GetType(), false);
                    map[c] = n;
                    if (n is MonoBehaviour b)
                    {
                        created.Add(b);
                    }
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.go, t, map, created);
            }
            return go;
        }

        // Copies what Unity serializes: public fields without [NonSerialized] and [SerializeField] ones.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), false);
                    if (serialized && !f.IsInitOnly)
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Any other reference value, such as an instance of a plain [Serializable] class or a
            // Dictionary, ends up shared by original and copy, while Unity gives the copy its own
            // serialized values and skips types it can't serialize.
            return value;
        }

        // A method by name, private ones and base classes' included, with no parameter or one.
        internal static MethodInfo Find(Type type, string name, bool withArgument)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name, withArgument), out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && count <= 1 && (found == null || count == (withArgument ? 1 : 0)))
                    {
                        found = m;
                    }
                }
            }
            methods[(type, name, withArgument)] = found;
            return found;
        }

        // Calls a method by name; exceptions are logged, as Unity does. False if there is no such method.
        internal static bool Call(MonoBehaviour b, string name, bool withArgument, object argument)
        {
            MethodInfo m = Find(b.GetType(), name, withArgument);
            if (m == null)
            {
                return false;
            }
            // A missing argument reaches a value type parameter as its default.
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { argument };
            try
            {
                m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            return true;
        }

        internal static void Send(GameObject go, string name, object argument, bool requireReceiver)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    received |= Call(b, name, argument != null, argument);
                }
            }
            if (!received && requireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        internal static void SendToAll(string name, bool withArgument, object argument)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.go.activeInHierarchy && !IsPrefab(b.go))
                {
                    Call(b, name, withArgument, argument);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner)
                {
                    co.done = true;
                }
            }
        }

        // Runs a coroutine to its next yield and notes what it waits for.
        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.Log(e.ToString());
            }
            if (co.done)
            {
                return;
            }
            // Any yielded value other than WaitForSeconds, WaitForEndOfFrame or a WWW waits one
            // frame, and that includes a Coroutine or an IEnumerator, which Unity would wait on
            // until it finishes.
            co.wait = co.routine.Current;
            co.frame = frame + 1;
            if (co.wait is WaitForSeconds w)
            {
                co.until = time + w.seconds;
            }
            else if (co.wait is WaitForEndOfFrame && phase == 1)
            {
                co.frame = frame;
            }
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || frame < co.frame || (co.wait is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                if (co.wait is WaitForSeconds && time + 1e-5 < co.until)
                {
                    continue;
                }
                if (co.wait is WWW www && !www.isDone)
                {
                    continue;
                }
                Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }
    }
}
