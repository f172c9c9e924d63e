// Stand-in for UnityEngine.GameObject: name, activity, layer, tag, components and messages; lives in the stand-in's registry (Engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool asset;
        internal bool placeholder;
        internal HashSet<Type> absent; // the game's components its content says it holds none of
        internal bool keepOnLoad;
        internal bool dying;

        public GameObject() : this("New Game Object", false)
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            var t = new Transform();
            t.go = this;
            components.Add(t);
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Only the strings are compared, so a tag that is not defined simply gives false here,
        /// while Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var p = transform.parentT;
                return activeSelfValue && !destroyed && (p != null ? p.gameObject.activeInHierarchy : !asset);
            }
        }

        internal bool ActiveInOwnTree(GameObject top)
        {
            for (var g = this; g != null; g = g == top ? null : g.transform.parentT?.gameObject)
            {
                if (!g.activeSelfValue)
                {
                    return false;
                }
            }
            return true;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            var was = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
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
            // What a placeholder's prefab held: an engine component (AudioSource, Renderer, ...), an NGUI widget (UIWidget,
            // UISprite, UILabel, ...), a list's UIScrollView, a web view template's UniWebView or an effect's RenderQueueModifier (no
            // caller tests for them) or the game's view holder (*Accessor); other types stay absent, as callers test for them.
            var type = typeof(T);
            var held = type.Assembly == typeof(GameObject).Assembly || type.Name.EndsWith("Accessor") || type.Name == "UIScrollView" || type.Name == "UniWebView"
                || type.Name == "RenderQueueModifier";
            for (var t = type; t != null && !held; t = t.BaseType)
            {
                held = t.Name == "UIWidget";
            }
            return placeholder && held ? (T)(object)Engine.Sibling(this, type) : default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public Component GetComponent(string type)
        {
            return components.Find(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(this, list, true, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive, true);
            return list.ToArray();
        }

        /// <summary>
        /// Inactive parents are searched too, and each step goes through GetComponent&lt;T&gt;, so
        /// a placeholder's sibling can be returned; Unity's form without includeInactive skips
        /// inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        void Collect<T>(GameObject g, List<T> list, bool includeInactive, bool deep)
        {
            if (!includeInactive && !g.ActiveInOwnTree(this))
            {
                return;
            }
            foreach (var c in g.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            if (deep)
            {
                foreach (var child in g.transform.children)
                {
                    Collect(child.gameObject, list, includeInactive, true);
                }
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Engine.Send(this, methodName, null, options, 0);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Engine.Send(this, methodName, value, options, 0);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Engine.Send(this, methodName, value, options, -1);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Engine.Send(this, methodName, value, options, 1);
        }

        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            var rootOnly = name.StartsWith("/");
            foreach (var go in Engine.objects.ToArray())
            {
                var first = rootOnly ? path[1] : path[0];
                if (go.destroyed || go.name != first || !go.activeInHierarchy || (rootOnly && go.transform.parentT != null))
                {
                    continue;
                }
                var rest = string.Join("/", path, rootOnly ? 2 : 1, path.Length - (rootOnly ? 2 : 1));
                var found = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }
    }
}
