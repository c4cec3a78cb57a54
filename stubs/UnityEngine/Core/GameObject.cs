// Stand-in for Unity's GameObject: components, activation with the lifecycle calls, lookup and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeFlag = true;
        internal bool dontDestroyOnLoad;
        readonly Transform ownTransform;

        /// <summary>
        /// Any int is taken as a layer in this stub; Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;
        public Transform transform => ownTransform;
        public Renderer renderer => GetComponent<Renderer>();
        /// <summary>
        /// Always the active scene in this stub; Unity gives the scene the object belongs to, which
        /// differs after DontDestroyOnLoad or an additive load.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = new Transform();
            ownTransform.Attach(this);
            components.Add(ownTransform);
            all.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeFlag)
                    return false;
                Transform p = ownTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        [Obsolete]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (value == activeFlag || destroyed)
                return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy)
                HierarchyActivation(!was);
        }

        // Runs Awake/OnEnable or OnDisable down the hierarchy after its active state changed.
        internal void HierarchyActivation(bool nowActive)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null)
                    continue;
                if (nowActive)
                    mb.Activate();
                else
                    mb.Deactivate();
            }
            foreach (Transform child in ownTransform.children.ToArray())
                if (child.gameObject.activeFlag)
                    child.gameObject.HierarchyActivation(nowActive);
        }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            Component c;
            if (componentType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                c = (Component)Activator.CreateInstance(componentType, true);
            else
            {
                // The engine makes a script whose only constructors take arguments without calling them; its engine part is still set up.
                c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(componentType);
                Type engineType = componentType;
                while (engineType.Assembly != typeof(Component).Assembly)
                    engineType = engineType.BaseType;
                engineType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(c, null);
            }
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
                mb.Activate();
            return c;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        internal IEnumerable<GameObject> SelfAndChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            yield return this;
            foreach (Transform child in ownTransform.children.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndChildren(includeInactive))
                    yield return go;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return SelfAndChildren(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            for (Transform t = ownTransform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(t.gameObject.GetComponents(type));
            return found.ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentsInParent(type, false).FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && Lifecycle.Call(mb, methodName, value))
                    received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored in this stub, so nothing is logged when no object
            // receives the message; Unity logs an error for that with RequireReceiver.
            foreach (GameObject go in SelfAndChildren(false).ToArray())
                go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                foreach (GameObject root in all.Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy).ToArray())
                {
                    Transform t = path == first ? root.transform : root.transform.Find(path.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined just matches nothing in this stub, unlike Unity, which
            // throws.
            return all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        internal override Object CloneObject(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(parent, map, name + "(Clone)");
            if (copy.activeInHierarchy)
                copy.HierarchyActivation(true);
            return copy;
        }

        // Copies this hierarchy without running any lifecycle call; references inside it are pointed at the copies.
        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map, string copyName)
        {
            GameObject copy = CopyTree(parent, map, copyName);
            foreach (Object o in map.Values.ToArray())
                if (o is Component c && !(c is Transform))
                    Cloning.Remap(c, map);
            return copy;
        }

        GameObject CopyTree(Transform parent, Dictionary<Object, Object> map, string copyName)
        {
            var go = new GameObject(copyName) { activeFlag = false, layer = layer, tag = tag };
            map[this] = go;
            map[ownTransform] = go.ownTransform;
            go.ownTransform.CopyLocalFrom(ownTransform);
            if (parent != null)
                go.ownTransform.SetParentSilently(parent);
            foreach (Component c in components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component cc = c.ComponentCopy();
                cc.Attach(go);
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in ownTransform.children.ToArray())
                child.gameObject.CopyTree(go.ownTransform, map, child.name);
            go.activeFlag = activeFlag;
            return go;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            if (activeInHierarchy)
                HierarchyActivation(false);
            foreach (Transform child in ownTransform.children.ToArray())
                child.gameObject.DestroyNow();
            // Scripts get OnDestroy while the other components are still there, as in the engine.
            foreach (Component c in components.OrderBy(c => c is MonoBehaviour ? 0 : 1).ToArray())
                if (!c.destroyed)
                    c.Teardown();
            ownTransform.SetParentSilently(null);
            all.Remove(this);
            base.DestroyNow();
        }
    }
}
