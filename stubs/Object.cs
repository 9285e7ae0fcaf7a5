// Stand-in for UnityEngine's scene objects (Object, GameObject, Component, Transform): a plain
// hierarchy with no drawing, kept by Host; only what the game's scripts and its host call.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public string name { get; set; }

        static bool Alive(Object o) => !(o is null) && !o._destroyed;

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Host.Copy(original, parent);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>()) Host.Wake(behaviour);
            return copy;
        }

        public static void Destroy(Object obj) => Host._doomed.Add(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _asset;

        public GameObject(string name)
        {
            this.name = name;
            _components.Add(transform = new Transform { gameObject = this });
            Host._objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// This stub changes only the flag, while Unity also sends OnEnable or OnDisable to the
        /// object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            // Components of an asset held by Resources get no messages.
            if (component is MonoBehaviour behaviour && !transform.root.gameObject._asset) Host.Wake(behaviour);
            return component;
        }

        public T GetComponent<T>() where T : Component => _components.Find(c => c is T) as T;

        /// <summary>
        /// This stub collects components of inactive children as well, unlike Unity, which skips
        /// inactive objects unless includeInactive is passed.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        internal void Collect<T>(List<T> found) where T : Component
        {
            foreach (var component in _components) if (component is T t) found.Add(t);
            foreach (var child in transform._children) child.gameObject.Collect(found);
        }

        // Calls the named method on every script of this object, as Unity's SendMessage does.
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in _components.ToArray())
                if (component is MonoBehaviour behaviour) behaviour.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => gameObject.GetComponentsInChildren<T>();
        public void GetComponentsInChildren<T>(List<T> result) where T : Component => gameObject.Collect(result);

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Transform root => null == parent ? this : parent.root;

        public Vector3 position
        {
            // This stub ignores the parent's scale, while Unity's world position also applies each
            // parent's scale.
            get => null == parent ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = null == parent ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => null == parent ? localRotation : parent.rotation * localRotation;
            set => localRotation = null == parent ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        /// <summary>
        /// This stub keeps the local position, so the world position moves, while Unity's SetParent
        /// keeps the world position by default.
        /// </summary>
        public void SetParent(Transform value)
        {
            parent?._children.Remove(this);
            parent = value;
            value?._children.Add(this);
        }

        public Transform GetChild(int index) => _children[index];

        // Takes a path of child names, "a/b".
        public Transform Find(string path)
        {
            var found = this;
            foreach (var part in path.Split('/'))
                if (null == (found = found._children.Find(c => c.name == part))) return null;
            return found;
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
    }
}
