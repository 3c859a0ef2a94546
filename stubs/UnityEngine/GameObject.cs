// Stand-in for UnityEngine.GameObject (Unity is not here): name, tag, layer, a Transform, active state,
// and components found by class or interface; AddComponent honours [RequireComponent].
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds a GameObject's components in a list and answers type lookups from it, skipping
    /// destroyed components, while creation, registration and activation changes go to Engine;
    /// child lookups skip inactive objects unless includeInactive is set, and parent lookups always
    /// skip them.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true, prefabRoot, keep;
        internal readonly int seq = Engine.NextSeq();
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            tr = (Transform)Engine.Create(this, Array.Exists(components, t => typeof(Transform).IsAssignableFrom(t))
                ? Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) : typeof(Transform));
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(tr)) return tr;
                return Engine.Create(this, type); // a RectTransform takes the Transform's place
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    Type add = req == typeof(Collider) ? typeof(BoxCollider) : req;
                    if (req != null && GetComponent(req) == null && !add.IsAbstract) AddComponent(add);
                }
            Component c = Engine.Create(this, type);
            Engine.Sync(this, false);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        internal object[] Collect(Type type, bool children, bool includeInactive)
        {
            var list = new List<object>();
            void Walk(GameObject go)
            {
                if (!includeInactive && !go.activeInHierarchy) return;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
                if (children)
                    foreach (Transform ch in go.tr.children.ToArray()) Walk(ch.gameObject);
            }
            if (children) Walk(this);
            else foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            object[] all = Collect(type, true, includeInactive);
            return all.Length > 0 ? (Component)all[0] : null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Array.ConvertAll(Collect(typeof(T), true, includeInactive), o => (T)o);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Array.ConvertAll(Collect(type, true, includeInactive), o => (Component)o);

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = tr; t != null; t = t.parentT)
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }
    }
}
