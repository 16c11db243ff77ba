// Stand-in for the Unity engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name;
        internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _id;
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.destroyed;
            var bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        /// <summary>A GameObject is cloned with its children and components, references inside the clone remapped; a ScriptableObject with its fields.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var clone = go.CloneTree(null, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component from)
                    {
                        Serialized.CopyFields(from, pair.Value, typeof(Component), map);
                    }
                }
                clone.name = go.name + "(Clone)";
                clone.EnterScene();
                return (T)(Object)clone;
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Serialized.CopyFields(original, copy, typeof(Object), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        /// <summary>The clone is made on the next frame, or at once by WaitForCompletion.</summary>
        public static AsyncInstantiateOperation InstantiateAsync(Object original)
        {
            return new AsyncInstantiateOperation(original);
        }

        /// <summary>Inside a frame the object goes at the end of the frame, outside one at once; with a delay, at the end of the first frame past it.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            // Outside a frame a zero delay destroys the object at once, unlike Unity, which always
            // defers destruction until after the current frame's update.
            if (t <= 0f && !EngineLoop.inTick)
            {
                DestroyImmediate(obj);
                return;
            }
            EngineLoop.destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree();
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.Destroyed(c.gameObject.activeInHierarchy);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// <summary>The first component of type T on an active object in the scene.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineLoop.scene)
            {
                if (go.activeInHierarchy && go.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        /// <summary>An asset (prefab): not in the scene, gets no messages; its clones are in the scene.</summary>
        internal bool isAsset;

        /// <summary>With typeof(RectTransform) among the types, the object's transform is a RectTransform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(rect ? new RectTransform() : new Transform());
            EngineLoop.scene.Add(this);
            foreach (var type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        /// <summary>A prefab asset (for the asset readers): no messages run on it; Instantiate gives the scene copy.</summary>
        internal static GameObject CreateAsset(string name, Type[] components)
        {
            var go = new GameObject(name);
            EngineLoop.scene.Remove(go);
            go.isAsset = true;
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            var was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy)
            {
                ActiveChanged(!was);
            }
        }

        internal void ActiveChanged(bool nowActive)
        {
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.ActiveChanged(nowActive);
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.ActiveChanged(nowActive);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.ActiveChanged(true);
            }
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        /// <summary>Calls the method named methodName (private too) on every behaviour of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A name that no behaviour has does nothing here, unlike Unity, whose default
            // SendMessage logs an error when there is no receiver.
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    mb.Send(methodName, value);
                }
            }
        }

        internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(name);
            EngineLoop.scene.Remove(go);
            go._activeSelf = _activeSelf;
            go.isAsset = true;
            map[this] = go;
            map[transform] = CloneTransform(go);
            go.transform.SetParent(parent, false);
            for (var i = 1; i < components.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(components[i].GetType(), true);
                go.Attach(c);
                map[components[i]] = c;
            }
            foreach (var child in transform.children)
            {
                child.gameObject.CloneTree(go.transform, map);
            }
            return go;
        }

        private Transform CloneTransform(GameObject go)
        {
            if (transform is RectTransform rect)
            {
                var r = new RectTransform { sizeDelta = rect.sizeDelta, pivot = rect.pivot, gameObject = go };
                go.components[0] = r;
            }
            var t = go.transform;
            t.localPosition = transform.localPosition;
            t.localScale = transform.localScale;
            t.localEulerAngles = transform.localEulerAngles;
            return t;
        }

        /// <summary>Puts a clone tree into the scene and runs Awake/OnEnable where active.</summary>
        internal void EnterScene()
        {
            isAsset = false;
            EngineLoop.scene.Add(this);
            foreach (var child in transform.children)
            {
                child.gameObject.EnterScene();
            }
            if (transform.parent == null && activeInHierarchy)
            {
                ActiveChanged(true);
            }
        }

        internal void DestroyTree()
        {
            var wasActive = activeInHierarchy;
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (var c in components.ToArray())
            {
                c.Destroyed(wasActive);
            }
            destroyed = true;
            EngineLoop.scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>Components of type T on this object and its active descendants, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> list)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            foreach (var c in t.gameObject.components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (var child in t.children)
            {
                Collect(child, list);
            }
        }

        internal virtual void Destroyed(bool wasActive)
        {
            destroyed = true;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        /// <summary>Parents compose by offset only (no rotation or scale of the parent applied).</summary>
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 eulerAngles
        {
            // Angles are added per axis, unlike Unity, which composes the parent's rotation with
            // the local one as quaternions.
            get { return _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            var was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            // Only the position is kept here, unlike Unity, where worldPositionStays also keeps
            // the world rotation and scale.
            if (worldPositionStays)
            {
                position = world;
            }
            if (was != gameObject.activeInHierarchy)
            {
                gameObject.ActiveChanged(!was);
            }
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, unlike Unity, which also reorders root objects
            // in the scene.
            if (_parent == null)
            {
                return;
            }
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Min(index, _parent.children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>The local position's x and y (anchors at the parent's pivot).</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(localPosition.x - sizeDelta.x * pivot.x, localPosition.y - sizeDelta.y * pivot.y); }
            set
            {
                var d = value - offsetMin;
                sizeDelta = sizeDelta - d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(localPosition.x + sizeDelta.x * (1 - pivot.x), localPosition.y + sizeDelta.y * (1 - pivot.y)); }
            set
            {
                var d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    mb.Send(value ? "OnEnable" : "OnDisable", null);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken;
        internal bool started;

        internal void ActiveChanged(bool nowActive)
        {
            if (nowActive)
            {
                if (!awoken)
                {
                    awoken = true;
                    EngineLoop.behaviours.Add(this);
                    Send("Awake", null);
                }
                if (enabled && !destroyed && gameObject.activeInHierarchy)
                {
                    Send("OnEnable", null);
                }
            }
            else if (enabled && awoken)
            {
                Send("OnDisable", null);
            }
        }

        internal override void Destroyed(bool wasActive)
        {
            if (awoken)
            {
                if (wasActive && enabled)
                {
                    Send("OnDisable", null);
                }
                Send("OnDestroy", null);
            }
            destroyed = true;
        }

        /// <summary>Calls the named method (private too, found up the class chain) with value if it takes one; exceptions are logged.</summary>
        internal void Send(string methodName, object value)
        {
            var type = GetType();
            MethodInfo method;
            if (!Methods.TryGetValue((type, methodName), out method))
            {
                for (var t = type; t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == methodName && m.GetParameters().Length <= 1)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                Methods[(type, methodName)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even on an inactive object, unlike Unity, which logs an error
            // and does not start it.
            var co = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    /// <summary>The engine's copy of serialized fields: public, not [NonSerialized] or readonly; objects inside the copy remapped, [Serializable] classes, lists, arrays and curves copied.</summary>
    internal static class Serialized
    {
        internal static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != stop && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only public fields are copied, unlike Unity, which also copies private
                    // fields marked [SerializeField].
                    if (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                    {
                        f.SetValue(to, Copy(f.GetValue(from), map));
                    }
                }
            }
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            // Delegates keep the same reference in the copy, while Unity does not serialize plain
            // delegate fields, so a Unity clone keeps its initial value for them.
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
            {
                return value;
            }
            // An instance already copied reuses its copy, so fields sharing one [Serializable]
            // object share one copy; Unity serializes such objects inline and gives each field its
            // own.
            if (map.TryGetValue(value, out var mapped) || value is Object)
            {
                return mapped ?? value;
            }
            var type = value.GetType();
            if (value is Array array)
            {
                var a = (Array)array.Clone();
                for (var i = 0; i < a.Length; i++)
                {
                    a.SetValue(Copy(array.GetValue(i), map), i);
                }
                return a;
            }
            if (value is IList list && type.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    l.Add(Copy(item, map));
                }
                return l;
            }
            // Objects of classes without [Serializable] are shared with the original, unlike
            // Unity, which skips such fields and leaves them at their initial values in the clone.
            if (!type.IsDefined(typeof(SerializableAttribute), false) && !(value is AnimationCurve))
            {
                return value;
            }
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = copy;
            CopyFields(value, copy, typeof(object), map);
            return copy;
        }
    }
}
