// Stand-in for the Unity host (not Unity itself): it keeps the scene, wakes the scripts, copies
// objects and runs frames. The example and the tests drive it in place of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        static bool loaded;
        static Dictionary<Tuple<Type, string>, MethodInfo[]> methods = new Dictionary<Tuple<Type, string>, MethodInfo[]>();

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => g.inScene && !g.destroyed).ToList();
        }

        // Unloads the scene as Unity does (OnDisable, OnDestroy), drops the assets, and resets time,
        // input, PlayerPrefs and the random seed.
        public static void Reset()
        {
            objects.Where(g => g.transform.parent == null).ToList().ForEach(DestroyNow);
            foreach (GameObject g in assets.Values.OfType<GameObject>())
            {
                Subtree(g).ForEach(o => { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); });
            }
            objects.Clear();
            assets.Clear();
            routines.Clear();
            destroyQueue.Clear();
            Physics.Reset();
            Input.down.Clear();
            Input.next.Clear();
            PlayerPrefs.DeleteAll();
            Time.now = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Random.seed = 0;
            loaded = false;
        }

        // The scene is loaded: every object made so far wakes, in the order it was made.
        public static void LoadScene()
        {
            loaded = true;
            foreach (GameObject g in objects.ToList())
            {
                Refresh(g, false);
            }
        }

        // Takes an object out of the scene as a prefab: never ticked, found or hit.
        public static GameObject MakePrefab(GameObject go)
        {
            Subtree(go).ForEach(g => { g.inScene = false; g.isPrefab = true; objects.Remove(g); });
            return go;
        }

        public static void AddAsset(string path, Object asset) { assets[path] = asset; }

        // The key counts as pressed during the next frame.
        public static void PressKey(KeyCode key) { Input.next.Add(key); }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Seconds(float seconds)
        {
            Frames((int)Math.Ceiling(seconds / 0.02f - 1e-4));
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.now += Time.deltaTime;
            Input.down = Input.next;
            Input.next = new HashSet<KeyCode>();
            foreach (MonoBehaviour b in Live().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start", null);
            }
            // FixedUpdate runs exactly once per frame here, and every frame lasts a fixed 0.02
            // seconds times timeScale; Unity runs FixedUpdate zero or more times per frame, so
            // that its fixed step keeps pace with frames of varying length.
            Tick("FixedUpdate");
            Physics.Step();
            Tick("Update");
            foreach (Coroutine c in routines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                }
                else if (!c.done && Time.frameCount >= c.resumeFrame && Time.now >= c.resumeAt)
                {
                    c.Step();
                }
            }
            routines.RemoveAll(c => c.done);
            foreach (GameObject g in SceneObjects().Where(g => g.activeInHierarchy))
            {
                g.components.OfType<Animator>().Where(a => a.enabled).ToList().ForEach(a => a.Advance());
                g.components.OfType<Animation>().Where(a => a.enabled).ToList().ForEach(a => a.Advance());
            }
            Tick("LateUpdate");
            foreach (Object o in destroyQueue.ToList())
            {
                DestroyNow(o);
            }
            destroyQueue.Clear();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.live).ToList();
        }

        static void Tick(string message)
        {
            foreach (MonoBehaviour b in Live())
            {
                if (b.live)
                {
                    Call(b, message, null);
                }
            }
        }

        static void DestroyNow(Object o)
        {
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = o as Component;
                if (c == null || c.destroyed)
                {
                    return;
                }
                Finish(c);
                c.gameObject.components.Remove(c);
                return;
            }
            if (go.destroyed)
            {
                return;
            }
            List<GameObject> all = Subtree(go);
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            foreach (GameObject g in all)
            {
                g.components.ForEach(Finish);
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        static void Finish(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.live)
            {
                b.live = false;
                Call(b, "OnDisable", null);
            }
            if (b != null && b.awoken)
            {
                Call(b, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            foreach (Transform t in go.transform.children.ToList())
            {
                list.AddRange(Subtree(t.gameObject));
            }
            return list;
        }

        // Awake, OnEnable and OnDisable follow the object's activity and each behaviour's enabled.
        internal static void Refresh(GameObject root, bool subtree)
        {
            foreach (GameObject g in subtree ? Subtree(root) : new List<GameObject> { root })
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    bool active = loaded && g.inScene && !g.destroyed && g.activeInHierarchy;
                    if (active && !b.awoken)
                    {
                        b.awoken = true;
                        Call(b, "Awake", null);
                    }
                    bool live = active && b.enabled && g.activeInHierarchy;
                    if (live && !b.live)
                    {
                        b.live = true;
                        Call(b, "OnEnable", null);
                    }
                    else if (!live && b.live)
                    {
                        b.live = false;
                        Call(b, "OnDisable", null);
                    }
                }
            }
        }

        // Calls the behaviour's method of that name, public or private, with the argument when it
        // takes one; returns whether there was one.
        internal static bool Call(MonoBehaviour b, string name, object arg)
        {
            Tuple<Type, string> key = Tuple.Create(b.GetType(), name);
            MethodInfo[] found;
            if (!methods.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(d => d.GetParameters().Length == m.GetParameters().Length)));
                }
                methods[key] = found = list.ToArray();
            }
            if (found.Length == 0)
            {
                return false;
            }
            MethodInfo method = found.FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1)) ?? found[0];
            ParameterInfo[] ps = method.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
            try
            {
                object result = method.Invoke(b, args);
                if (result is IEnumerator)
                {
                    b.StartCoroutine((IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a script message is rethrown here and ends the whole
                // frame, unlike Unity, which logs it and goes on calling the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        // Instantiate: copies the hierarchy; references inside it point at the copy.
        internal static Object Clone(Object original, Tuple<Vector3, Quaternion> pose)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is MonoBehaviour)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.name = src.name + "(Clone)";
            copy.transform.position = pose != null ? pose.Item1 : src.transform.position;
            copy.transform.rotation = pose != null ? pose.Item2 : src.transform.rotation;
            Refresh(copy, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(src.name) { active = src.active, layer = src.layer, tag = src.tag };
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = src.transform.localPosition;
            copy.transform.localRotation = src.transform.localRotation;
            copy.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components.Where(c => !(c is Transform)))
            {
                Component n;
                if (c is MonoBehaviour)
                {
                    n = (Component)Activator.CreateInstance(c.GetType(), true);
                    ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                }
                else
                {
                    n = (Component)c.ShallowCopy();
                    n.OnCloned();
                }
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        // Unity copies the serialized fields: public ones, Objects re-pointed into the copy.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            // Only public fields are copied, so a private field marked SerializeField keeps
            // whatever the new instance's constructor gave it, unlike Unity, which copies such
            // fields too.
            foreach (FieldInfo f in src.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly)
                {
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            Array array = value as Array;
            if (o != null)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is string))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
