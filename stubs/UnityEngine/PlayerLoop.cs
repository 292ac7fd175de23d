// Stand-in for Unity's player loop, driven by the start program: the scene's objects, Awake,
// Start and Update, coroutines, messages, pointer input and the clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static bool booted;
        private static int frame;
        public static bool QuitRequested { get; internal set; }

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public float until;
        }

        /// <summary>Ends the scene that ran before and sets up an empty one on the data folder.</summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject o in objects) o.destroyed = true;
            objects.Clear();
            routines.Clear();
            booted = false;
            frame = 0;
            Time.time = 0f;
            Input.down = Input.held = Input.up = Input.escape = false;
            QuitRequested = false;
            RenderTexture.active = null;
            Application.persistentDataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            PlayerPrefs.Load();
        }

        /// <summary>As a scene load does: Awake on every active object once the whole scene is built.</summary>
        public static void Boot()
        {
            booted = true;
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList()) Awaken(o);
        }

        internal static void Awaken(GameObject o)
        {
            if (!booted || !o.activeInHierarchy) return;
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) continue;
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Transform child in o.transform.children.ToList()) Awaken(child.gameObject);
        }

        internal static List<Component> ActiveComponents(Type type)
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(type.IsInstanceOfType).ToList();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        public static void Press(float x, float y) { Input.down = Input.held = true; Move(x, y); }

        public static void Move(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Frame(); }

        public static void Release() { Input.up = true; Input.held = false; Frame(); }

        public static void Escape() { Input.escape = true; Frame(); }

        /// <summary>
        /// One frame: OnMouseDown to the collider under a new press, Start before the first
        /// Update, Update, then the coroutines whose wait is over.
        /// </summary>
        public static void Frame()
        {
            frame++;
            Time.time += FrameTime;
            if (Input.down) MouseDown();
            List<MonoBehaviour> behaviours = ActiveComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(b => b.awoken).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && b.enabled && Alive(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.enabled && Alive(b)) Call(b, "Update");
            foreach (Routine r in routines.ToList())
            {
                if (!Alive(r.owner)) routines.Remove(r);
                else if (r.until > 0 ? Time.time >= r.until - 1e-4f : frame > r.frame) Step(r);
            }
            Input.down = Input.up = Input.escape = false;
        }

        private static bool Alive(MonoBehaviour b)
        {
            return b != null && b.gameObject.activeInHierarchy;
        }

        private static void MouseDown()
        {
            // The hit is picked by the sprite's bounds, then the highest sorting layer and order.
            // Unity casts a ray against the collider's own shape.
            GameObject hit = ActiveComponents(typeof(BoxCollider2D)).Select(c => c.gameObject.GetComponent<SpriteRenderer>())
                .Where(r => r != null && r.bounds.Contains(Input.mousePosition))
                .OrderByDescending(r => r.sortingLayerID).ThenByDescending(r => r.sortingOrder)
                .Select(r => r.gameObject).FirstOrDefault();
            if (hit != null)
                foreach (MonoBehaviour b in hit.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnMouseDown");
        }

        /// <summary>Sends a message, such as OnApplicationPause(true), to every active behaviour.</summary>
        public static void Send(string message, object argument)
        {
            foreach (MonoBehaviour b in ActiveComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>()) Call(b, message, argument);
        }

        private static void Call(MonoBehaviour target, string method, params object[] args)
        {
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) return;
            try
            {
                if (m.Invoke(target, args) is IEnumerator routine) StartRoutine(target, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Step(r);
        }

        private static void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.steps.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame;
            // Any yield other than WaitForSeconds resumes on the next frame here, including an
            // end-of-frame wait, which Unity resumes later in the same frame.
            r.until = r.steps.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }
    }
}
