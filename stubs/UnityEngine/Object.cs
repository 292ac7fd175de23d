// Stand-in for Unity's object model: Object, GameObject, Component, Transform, RectTransform,
// Behaviour and MonoBehaviour, with parents, active state, tags, layers and cloning.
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
        internal virtual bool IsDestroyed { get { return destroyed; } }
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && IsDestroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone(null);
            Component c = (Component)original;
            GameObject clone = c.gameObject.Clone(null);
            return clone.components[c.gameObject.components.IndexOf(c)];
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once and no OnDestroy is called, unlike Unity, which
            // delays Destroy until after the current frame's Update and sends OnDestroy.
            if (obj is null) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && !(c is Transform)) c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        public static void DestroyImmediate(Object obj) { Destroy(obj); }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        private static Object FindObjectOfType(Type type)
        {
            return PlayerLoop.ActiveComponents(type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Component> found = PlayerLoop.ActiveComponents(type);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            AttachTransform(new Transform());
            PlayerLoop.objects.Add(this);
        }

        private GameObject(string name, bool register)
        {
            this.name = name;
            if (register) PlayerLoop.objects.Add(this);
        }

        private void AttachTransform(Transform t)
        {
            t.gameObject = this;
            components.Insert(0, t);
            transform = t;
        }

        public bool activeSelf { get { return active; } }
        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public void SetActive(bool value)
        {
            // Sends no OnEnable or OnDisable, unlike Unity; turning an object on only runs Awake
            // on behaviours that have not had it.
            active = value;
            if (value) PlayerLoop.Awaken(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T));
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform, keeping its links.
                t.CopyLinks(transform);
                components.Remove(transform);
                AttachTransform(t);
                return c;
            }
            c.gameObject = this;
            components.Add(c);
            PlayerLoop.Awaken(this);
            return c;
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy) CollectInChildren(found);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found)
        {
            foreach (Component c in components) if (c is T t) found.Add(t);
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf) child.gameObject.CollectInChildren(found);
        }

        public static GameObject Find(string name)
        {
            // A name with '/' is compared whole here, unlike Unity, which reads it as a path
            // through parents.
            return PlayerLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object has gives an empty array in this stub, unlike Unity, which
            // throws for a tag that is not defined.
            return PlayerLoop.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(parent == null ? name + "(Clone)" : name, true);
            clone.tag = tag;
            clone.layer = layer;
            clone.active = active;
            foreach (Component c in components)
            {
                Component copy = c.CloneFor(clone);
                if (copy is Transform t)
                {
                    clone.transform = t;
                    t.children = new List<Transform>();
                    t.parentTransform = parent;
                    if (parent != null) parent.children.Add(t);
                }
            }
            foreach (Transform child in transform.children) child.gameObject.Clone(clone.transform);
            if (parent == null) PlayerLoop.Awaken(clone);
            return clone;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
            transform.parent = null;
            destroyed = true;
            PlayerLoop.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal override bool IsDestroyed { get { return destroyed || gameObject is null || gameObject.destroyed; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            owner.components.Add(copy);
            return copy;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        internal void CopyLinks(Transform old)
        {
            parentTransform = old.parentTransform;
            children = old.children;
            localPosition = old.localPosition;
            localScale = old.localScale;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            foreach (Transform child in children) child.parentTransform = this;
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // Keeps localPosition, so the world position moves with the new parent. Unity's
                // parent setter keeps the world position and changes localPosition.
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        internal Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null) return localScale;
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        // No rotation: world position is the parent's position plus its scale times ours.
        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPosition;
                Vector3 p = parentTransform.position, s = parentTransform.lossyScale;
                return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
            }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 p = parentTransform.position, s = parentTransform.lossyScale;
                localPosition = new Vector3((value.x - p.x) / s.x, (value.y - p.y) / s.y, (value.z - p.z) / s.z);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string childName)
        {
            // Matches direct children only, unlike Unity's Transform.Find, which also takes a path
            // such as "a/b".
            return children.FirstOrDefault(c => c.gameObject.name == childName);
        }

        public void SetAsFirstSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        /// <summary>
        /// Always at 0,0 with sizeDelta as its size here. Unity offsets the rect by the pivot, and
        /// with stretched anchors its size is not sizeDelta.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.StartRoutine(this, routine);
        }

        internal override Component CloneFor(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneFor(owner);
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
