// Stand-in for the game engine (UnityEngine): objects, components and the transform tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        internal bool destroyed;

        // true unless null or destroyed
        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        // copies the object with its children into the scene; references inside it point at the copies
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = original.copy(copies);
            foreach (Object made in copies.Values)
            {
                if (made is GameObject madeObject)
                {
                    Engine.objects.Add(madeObject);
                    continue;
                }
                for (Type type = made.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(made) is Object value && copies.TryGetValue(value, out Object inside))
                        {
                            field.SetValue(made, inside);
                        }
                    }
                }
            }
            // Only the position is applied: the rotation argument is ignored, whereas Unity gives
            // the copy that rotation.
            copy.transform.position = position;
            return copy;
        }

        // the object leaves the scene at the end of the frame
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here, since the cast throws for a component;
            // Unity's Destroy also removes single components.
            Engine.destroys.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        public string tag;

        public bool activeSelf { get; private set; } = true;

        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            this.AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)this.components[0];

        public GameObject gameObject => this;

        internal bool live => this.activeSelf && !this.destroyed && (this.transform.parent == null || this.transform.parent.gameObject.live);

        public void SetActive(bool value)
        {
            this.activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            this.components.Add(component);
            return component;
        }

        public T GetComponent<T>() => this.GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => this.components.OfType<T>().ToArray();

        internal GameObject copy(Dictionary<Object, Object> copies)
        {
            var copy = (GameObject)this.MemberwiseClone();
            copies[this] = copy;
            copy.components = this.components.Select(component =>
            {
                Component made = component.copy();
                copies[component] = made;
                return made;
            }).ToList();
            copy.transform.children = this.transform.children.Select(child => child.gameObject.copy(copies).transform).ToList();
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => this.gameObject.transform;

        public T GetComponent<T>() => this.gameObject.GetComponent<T>();

        internal Component copy() => (Component)this.MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        /// <summary>
        /// Scale and rotation are plain fields that children do not follow, unlike Unity, where a
        /// child inherits its parent's scale and rotation.
        /// </summary>
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        private Vector3 place;
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        // children move with their parent
        public Vector3 position
        {
            get => this.place;
            set
            {
                Vector3 move = value - this.place;
                this.place = value;
                foreach (Transform child in this.children)
                {
                    child.position += move;
                }
            }
        }

        public Transform parent
        {
            get => this.parentTransform;
            set
            {
                this.parentTransform?.children.Remove(this);
                this.parentTransform = value;
                value?.children.Add(this);
            }
        }
    }
}
