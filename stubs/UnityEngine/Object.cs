// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with the lifetime rules src/ relies on (Awake, OnEnable, Start,
// OnDisable, destroy at the end of the frame, Instantiate, SendMessage). Written from src/'s callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only a whole GameObject can be queued here. Unity's Destroy also takes a component or
        /// any other Object, plus an optional delay.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (obj) FrameRunner.toDestroy.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => FrameRunner.All<T>().FirstOrDefault();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Clone(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Clone(original, null, false, true);
            var t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            t.gameObject.WakeIfActive();
            return copy;
        }

        static T Clone<T>(T original, Transform parent, bool worldPositionStays, bool holdWake = false) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = source.CopyTree(map);
            foreach (var pair in map)
                if (pair.Key is Component c) Serializer.CopyFields(c, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (worldPositionStays)
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }
            if (!holdWake) copy.WakeIfActive();
            return (T)map[original];
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            FrameRunner.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Serializer.FillDefaults(c);
            if (activeInHierarchy) Lifecycle.Enable(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => ActiveTree(this).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => ActiveTree(this).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// Walks up through inactive parents as well and returns their components. Unity's default
        /// GetComponentInParent skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                foreach (var c in t.gameObject.components.OfType<T>()) return c;
            return default;
        }

        public static GameObject Find(string name) =>
            FrameRunner.roots.ToList().SelectMany(ActiveTree).FirstOrDefault(g => g.name == name);

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (!value && activeInHierarchy)
            {
                var tree = ActiveTree(this).ToList();
                active = false;
                foreach (var g in tree) foreach (var c in g.components.ToList()) Lifecycle.Disable(c);
                return;
            }
            active = value;
            WakeIfActive();
        }

        /// <summary>
        /// Sends whatever the object's active state is, and a missing receiver only gets a
        /// Debug.Log line. Unity sends no message to an inactive object and logs an error for a
        /// missing receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null,
            SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var received = false;
            foreach (var c in components.OfType<MonoBehaviour>().ToList())
                received |= Lifecycle.Call(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.Log($"SendMessage {methodName} has no receiver on {name}");
        }

        /// <summary>This object and every descendant whose own active flags are all set, parents first.</summary>
        internal static IEnumerable<GameObject> ActiveTree(GameObject g)
        {
            if (!g.active) yield break;
            yield return g;
            foreach (var child in g.transform.children.ToList())
                foreach (var d in ActiveTree(child.gameObject)) yield return d;
        }

        internal IEnumerable<GameObject> WholeTree() =>
            transform.children.ToList().SelectMany(c => c.gameObject.WholeTree()).Prepend(this);

        internal void WakeIfActive()
        {
            if (!activeInHierarchy) return;
            foreach (var g in ActiveTree(this).ToList())
                foreach (var c in g.components.ToList())
                    if (g.activeInHierarchy) Lifecycle.Enable(c);
        }

        internal GameObject CopyTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (var c in components.Where(c => c is not Transform))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children)
                child.gameObject.CopyTree(map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) SetActive(false);
            var tree = WholeTree().ToList();
            foreach (var c in tree.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.awoken))
                Lifecycle.Call(c, "OnDestroy", null);
            transform.SetParent(null, false);
            FrameRunner.roots.Remove(this);
            foreach (var g in tree)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;
        public GameObject gameObject { get => gameObjectRef; internal set => gameObjectRef = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null,
            SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it calls neither OnEnable nor OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>
        /// Runs the first step at once and then one step per frame after Update, whatever the
        /// routine yields. A yielded WaitForSeconds or nested routine gives no delay, as it would
        /// in Unity. The routine ends only when its owner is destroyed or it finishes, while Unity
        /// also stops it when the object is deactivated. Nothing is returned in place of Unity's
        /// Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (Lifecycle.Step(routine)) FrameRunner.coroutines.Add((this, routine, Time.frameCount));
        }
    }

    public class Transform : Component
    {
        [SerializeField] Vector3 localPositionValue;
        [SerializeField] Quaternion localRotationValue = Quaternion.identity;
        [SerializeField] Vector3 localScaleValue = Vector3.one;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }
        Vector3 lossyScale => parentTransform is null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Vector3 position
        {
            get => parentTransform is null ? localPositionValue
                : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPositionValue);
            set => localPositionValue = parentTransform is null ? value
                : Vector3.Unscale(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            if (parentTransform is null) FrameRunner.roots.Remove(gameObject);
            else parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent is null) FrameRunner.roots.Add(gameObject);
            else newParent.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    /// <summary>Calls the engine's messages (Awake, Update, OnDig, ...) by name, public or not.</summary>
    static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = found;
        }

        internal static bool Call(MonoBehaviour target, string name, object value)
        {
            var method = Find(target.GetType(), name);
            if (method == null) return false;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void Enable(Component c)
        {
            if (c is not MonoBehaviour m || m.destroyed) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake", null);
            }
            if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnEnable", null);
        }

        internal static void Disable(Component c)
        {
            if (c is MonoBehaviour { awoken: true, enabled: true } m) Call(m, "OnDisable", null);
        }

        internal static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }

    /// <summary>
    /// The stand-in's own frame runner, for host/ and the tests: Run plays one frame, Unload destroys
    /// every object of the scene.
    /// </summary>
    public static class FrameRunner
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> coroutines =
            new List<(MonoBehaviour, IEnumerator, int)>();

        internal static List<T> All<T>() =>
            roots.ToList().SelectMany(GameObject.ActiveTree).SelectMany(g => g.components.OfType<T>()).ToList();

        public static void Run(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            var behaviours = All<MonoBehaviour>();
            foreach (var b in behaviours.Where(b => !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                Lifecycle.Call(b, "Start", null);
            }
            CharacterController.CheckTriggers();
            foreach (var b in behaviours.Where(b => b.isActiveAndEnabled)) Lifecycle.Call(b, "Update", null);
            foreach (var c in coroutines.ToList().Where(c => c.frame < Time.frameCount))
                if (!c.owner || !Lifecycle.Step(c.routine)) coroutines.Remove(c);
            DG.Tweening.DOTween.Update(deltaTime);
            foreach (var b in behaviours.Where(b => b.isActiveAndEnabled)) Lifecycle.Call(b, "LateUpdate", null);
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var g in batch) g.DestroyNow();
            }
        }

        public static void Unload()
        {
            foreach (var g in roots.ToList()) g.DestroyNow();
            roots.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Time.time = 0;
        }
    }

    /// <summary>What Unity's serializer does for a new component and for a copy made by Instantiate.</summary>
    static class Serializer
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != typeof(Object) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t);

        internal static void FillDefaults(object target)
        {
            foreach (var f in Fields(target.GetType()).Where(f => f.GetValue(target) == null))
            {
                if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (IsSerializableClass(f.FieldType) || typeof(IList).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, Activator.CreateInstance(f.FieldType, true));
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Copy(item, map));
                    return list;
            }
            if (!IsSerializableClass(value.GetType())) return value;
            var copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
