// Stand-in for the Unity engine's object model: Object (deferred Destroy, destroyed == null,
// Instantiate that deep-clones a hierarchy), GameObject, Component, Behaviour, MonoBehaviour and
// Transform. Scene membership, waking and coroutines are run by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        public virtual string name { get => objectName; set => objectName = value; }
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyQueue.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c) FixReferences(c, map);
            Engine.sceneRoots.Add(copy);
            Engine.Wake(copy);
            return map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { activeSelf = source.activeSelf, tag = source.tag };
            map[source] = copy;
            if (source.transform is RectTransform) copy.AddComponent(typeof(RectTransform));
            foreach (Component c in source.components)
            {
                Component cc = c is Transform ? copy.transform : c.CloneComponent();
                if (c is Transform t) ((Transform)cc).CopyLocal(t);
                else { cc.gameObject = copy; copy.components.Add(cc); }
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = Clone(child.gameObject, map);
                cg.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cg.transform);
            }
            return copy;
        }

        static void FixReferences(Component c, Dictionary<Object, Object> map)
        {
            if (c is Transform) return;
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is IList list && !(v is Array) && f.FieldType.IsGenericType &&
                             typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list)
                            copy.Add(item is Object io && map.TryGetValue(io, out Object m) ? m : item);
                        f.SetValue(c, copy);
                    }
                }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool awake;
        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; } = true;
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (inScene) Engine.sceneRoots.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

        internal bool inScene => Engine.sceneRoots.Contains(transform.root.gameObject);

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                var rect = new RectTransform();
                rect.CopyLocal(transform);
                rect.gameObject = this;
                    rect.parentTransform = transform.parentTransform;
                rect.children.AddRange(transform.children);
                foreach (Transform child in rect.children) child.parentTransform = rect;
                if (rect.parentTransform != null)
                    rect.parentTransform.children[rect.parentTransform.children.IndexOf(transform)] = rect;
                components[components.IndexOf(transform)] = rect;
                transform = rect;
                return rect;
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (awake && activeInHierarchy) Engine.Enable(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.sceneRoots.ToArray())
            {
                GameObject found = FindActive(root, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindActive(GameObject go, string name)
        {
            if (!go.activeSelf || go.destroyed) return null;
            if (go.name == name) return go;
            foreach (Transform child in go.transform.children)
            {
                GameObject found = FindActive(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        /// <summary>A shallow copy of the serialised state; references are pointed at the clone afterwards.</summary>
        internal virtual Component CloneComponent()
        {
            var c = (Component)MemberwiseClone();
            c.destroyed = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal int frame;
        internal bool finished;
    }

    public class YieldInstruction { }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool started;
        internal bool awoken;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.finished = true;
            coroutines.Clear();
        }

        /// <summary>
        /// The copy takes every non-readonly public field, shared by reference whatever its type,
        /// plus private fields only of types in this assembly. Unity instead copies only
        /// serialisable fields, which includes private fields marked SerializeField, so a script's
        /// private serialised state is dropped here and non-serialisable public fields are carried
        /// over.
        /// </summary>
        internal override Component CloneComponent()
        {
            var c = (MonoBehaviour)Activator.CreateInstance(GetType());
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || t.Assembly == typeof(Object).Assembly))
                        f.SetValue(c, f.GetValue(this));
            c.enabled = enabled;
            return c;
        }
    }
}
