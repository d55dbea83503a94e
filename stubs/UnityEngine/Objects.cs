// Stand-in for the Unity engine: objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool gone;
        internal virtual bool Gone => gone;

        static bool Missing(Object o) => o is null || o.Gone;
        public static implicit operator bool(Object o) => !Missing(o);
        public static bool operator ==(Object a, Object b) => Missing(a) ? Missing(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original) {
            var copies = new Dictionary<object, object>();
            GameObject copy = Copy(original, copies);
            // References into the copied tree are pointed at the copy.
            foreach (Component component in copies.Values.OfType<Component>())
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is object value && copies.TryGetValue(value, out object target))
                            field.SetValue(component, target);
            Engine.Enter(copy.Tree());
            return copy;
        }

        public static Object Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> copies) {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
            Transform from = original.transform, to = copy.transform;
            (to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
            copies[original] = copy;
            copies[from] = to;
            foreach (Component component in original.components.Skip(1)) {
                // This is a shallow copy of every field, including private ones and the started
                // flag. Unity copies only serialized fields and gives the copy its own arrays and
                // lists.
                var clone = (Component) component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in from.children)
                Copy(child.gameObject, copies).transform.SetParent(to, false);
            return copy;
        }

        /// <summary>
        /// Only a GameObject can be destroyed here, since any other Object fails the cast; Unity
        /// also destroys single components.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject) obj);
    }

    public class GameObject : Object {
        public int layer;
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);

        // Arrays start empty, as the engine gives them to serialized fields.
        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            foreach (FieldInfo field in typeof(T).GetFields())
                if (field.FieldType.IsArray && field.GetValue(component) == null)
                    field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
            components.Add(component);
            return component;
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        IEnumerable<GameObject> Parents() {
            for (Transform t = transform; t; t = t.parent)
                yield return t.gameObject;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInParent<T>() => Parents().SelectMany(o => o.components.OfType<T>()).FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Inactive descendants are included here, whereas Unity's default leaves them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class Component : Object {
        public GameObject gameObject;
        internal override bool Gone => gameObject.gone;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public Coroutine StartCoroutine(string methodName) => Engine.Run(this, Engine.Call(this, methodName));
    }

    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new();

        public Vector3 position {
            // Parent scale is not applied here; Unity's position also scales localPosition by each
            // parent's scale.
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 eulerAngles {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles {
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
        public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers);
        public void Translate(Vector3 translation) => position += rotation * translation;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays) {
            (Vector3 oldPosition, Quaternion oldRotation) = (position, rotation);
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) {
                (position, rotation) = (oldPosition, oldRotation);
            }
        }
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60;
    }

    public class AudioSource : Behaviour {
        public float pitch = 1;
        /// <summary>
        /// This starts as playing and has no Play method, whereas a Unity AudioSource without a
        /// clip is not playing.
        /// </summary>
        public bool isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Canvas : Behaviour {
    }

    public class NavMeshAgent : Behaviour {
        public Vector3 destination;
        public float speed = 3.5f;
    }

    public class ExecuteInEditMode : Attribute {
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
        public Color color;
    }

    public class Image : Behaviour {
        public Color color;
    }
}
