// Stand-in for the Unity engine's player loop: the host drives it. It builds scenes, runs the
// MonoBehaviour life cycle, invokes, coroutines and tweens in simulated time (1/60 s a frame),
// delivers the Android shell's messages, and clones and destroys objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<(string obj, string method, string arg)> messages = new List<(string, string, string)>();
        private static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        private static int building, orderCounter;

        internal static int NextOrder() => orderCounter++;

        /// <summary>The host registers the builder of each scene by name.</summary>
        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>As Android's UnitySendMessage: delivered on the next frame.</summary>
        public static void UnitySendMessage(string objectName, string methodName, string message) =>
            messages.Add((objectName, methodName, message));

        internal static void LoadScene(string name)
        {
            // An unregistered name throws at once here. Unity's SceneManager.LoadScene logs an
            // error instead of throwing.
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            pendingScene = name;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Step();
        }

        public static void Step()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            if (pendingScene != null) BuildScene();
            var delivered = messages.ToList();
            messages.Clear();
            foreach (var m in delivered) GameObject.Find(m.obj)?.SendMessage(m.method, m.arg);
            var behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours.Where(b => b.on && !b.started))
            {
                b.started = true;
                Call(b, "Start", null);
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.on && b.started)) Call(b, "Update", null);
            foreach (MonoBehaviour b in Behaviours()) RunInvokes(b);
            // Coroutines advance only for scripts that are on. A script disabled while its object
            // stays active therefore pauses its coroutines. In Unity they keep running until the
            // object goes inactive or the script is destroyed.
            foreach (MonoBehaviour b in Behaviours().Where(b => b.on))
            {
                foreach (Coroutine co in b.coroutines.ToList()) if (!co.done && Ready(co)) Advance(b, co);
            }
            LeanTween.Update();
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        /// <summary>Drops every object, message, tween and timer: a fresh start for the host.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            messages.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            LeanTween.tweens.Clear();
            Resources.prefabs.Clear();
            Time.time = 0;
            Time.timeScale = 1;
        }

        private static List<MonoBehaviour> Behaviours() =>
            objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();

        private static void BuildScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.dontDestroy && !o.isAsset).ToList()) DestroyNow(go);
            int first = orderCounter;
            building++;
            try
            {
                scenes[name]();
                Resources.FillPrefabs();
                Fill(objects.Where(o => o.order >= first).ToList());
            }
            finally
            {
                building--;
            }
            foreach (GameObject root in objects.Where(o => o.order >= first && o.transform.parent == null).ToList()) Refresh(root);
        }

        // ---------------------------------------------------------------- life cycle

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToList()) UpdateState(c);
            foreach (Transform child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        internal static void UpdateState(Component c)
        {
            if (c is not MonoBehaviour b || b.destroyed || building > 0) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            bool on = !b.destroyed && b.awoken && b.gameObject.activeInHierarchy && b.enabled;
            if (on && !b.on)
            {
                b.on = true;
                Call(b, "OnEnable", null);
            }
            else if (!on && b.on)
            {
                b.on = false;
                if (!b.gameObject.activeInHierarchy) b.StopAllCoroutines();
                Call(b, "OnDisable", null);
            }
        }

        /// <summary>Calls a method by name, private ones and those of base classes too, as Unity's messages do.</summary>
        internal static object Call(MonoBehaviour b, string methodName, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), methodName);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null
                : ps[0].ParameterType == typeof(object[]) ? new object[] { new object[] { arg } }
                : new[] { arg };
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            }
            return methods[(type, name)] = m;
        }

        private static void RunInvokes(MonoBehaviour b)
        {
            foreach (var inv in b.invocations.Where(i => i.time <= Time.time).ToList())
            {
                if (!b.invocations.Contains(inv)) continue;
                if (inv.repeat >= 0) inv.time += inv.repeat; else b.invocations.Remove(inv);
                Call(b, inv.method, null);
            }
        }

        /// <summary>
        /// Anything else that is yielded, such as an IEnumerator or a custom yield instruction,
        /// waits only one frame. The nested routine is never run and keepWaiting is never polled,
        /// whereas Unity runs the one and polls the other.
        /// </summary>
        private static bool Ready(Coroutine co) => co.routine.Current switch
        {
            WaitForSeconds _ => Time.time >= co.resumeAt,
            AsyncOperation op => op.isDone,
            Coroutine inner => inner.done,
            _ => true,
        };

        internal static void Advance(MonoBehaviour b, Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.routine.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            if (!more || co.done)
            {
                co.done = true;
                b.coroutines.Remove(co);
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        private static void DestroyNow(Object obj)
        {
            if (obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.parentValue?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else
            {
                DestroyComponent((Component)obj);
                ((Component)obj).gameObject.components.Remove((Component)obj);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.on)
                {
                    b.on = false;
                    Call(b, "OnDisable", null);
                }
                if (b.awoken) Call(b, "OnDestroy", null);
                b.invocations.Clear();
                b.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- scene fields

        private static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Fields of a script that the scene sets: public or [SerializeField], not [HideInInspector].
        /// </summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector))
                        && !f.IsDefined(typeof(NonSerializedAttribute))));
            }
            return serialized[type] = list.ToArray();
        }

        /// <summary>
        /// Every scene reference a script leaves null gets a blank child named after the field,
        /// carrying the field's type; arrays keep the length the scene gave them (none: empty).
        /// </summary>
        internal static void Fill(List<GameObject> gos)
        {
            // In Unity a serialized reference left unassigned stays null. Here every such field of
            // a non-engine script is filled before Awake runs. Scripts defined in this stub
            // assembly are skipped.
            var work = new Queue<Component>(gos.SelectMany(g => g.components));
            while (work.Count > 0)
            {
                Component c = work.Dequeue();
                if (c.GetType().Assembly == typeof(Engine).Assembly) continue;
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        var arr = (Array)f.GetValue(c) ?? Array.CreateInstance(ft.GetElementType(), 0);
                        for (int i = 0; i < arr.Length; i++)
                        {
                            if (arr.GetValue(i) == null) arr.SetValue(Placeholder(ft.GetElementType(), f.Name + i, c, work), i);
                        }
                        f.SetValue(c, arr);
                    }
                    else if (typeof(Object).IsAssignableFrom(ft) && f.GetValue(c) == null)
                    {
                        f.SetValue(c, Placeholder(ft, f.Name, c, work));
                    }
                }
            }
        }

        private static Object Placeholder(Type type, string name, Component owner, Queue<Component> work)
        {
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero, name);
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                var o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                return o;
            }
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            Component c = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
            foreach (Component added in go.components) work.Enqueue(added);
            return c;
        }

        // ---------------------------------------------------------------- clone

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CloneTree(src, map);
                foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
                copy.transform.SetParent(parent, false);
            }
            finally
            {
                building--;
            }
            Refresh(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            // Every copy keeps its source's name. Unity's Instantiate adds a "(Clone)" suffix to
            // the root copy's name.
            var go = new GameObject(src.name) { tag = src.tag, activeSelfValue = src.activeSelfValue };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            go.transform.rotation = src.transform.rotation;
            ((RectTransform)go.transform).sizeDelta = ((RectTransform)src.transform).sizeDelta;
            foreach (Component c in src.components.Where(c => c is not Transform))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            bool engineType = src.GetType().Assembly == typeof(Engine).Assembly;
            var fields = new List<FieldInfo>();
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                fields.AddRange(engineType
                    ? t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    : SerializedFields(t).Where(f => f.DeclaringType == t));
            }
            // Only Object references, arrays, strings, nulls and value types are copied. A List or
            // serializable-class field keeps whatever the new instance's constructor gave it,
            // whereas Unity's Instantiate copies those serialized values too.
            foreach (FieldInfo f in fields)
            {
                object v = f.GetValue(src);
                if (v is Object o) f.SetValue(dst, map.TryGetValue(o, out Object m) ? m : o);
                else if (v is Array a)
                {
                    var na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++)
                    {
                        if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) na.SetValue(me, i);
                    }
                    f.SetValue(dst, na);
                }
                else if (v == null || v is string || f.FieldType.IsValueType) f.SetValue(dst, v);
            }
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
        }
    }
}
