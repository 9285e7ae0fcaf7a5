// Stand-in for the Unity player's own part, which no script calls: the frame loop, a fresh scene,
// assets for Resources, and the taps and keys that reach Input. The host program (example/) uses it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal sealed class Routine { public MonoBehaviour owner; public string name; public IEnumerator body; public double time; public long frame; public bool stopped; }
        internal sealed class Call { public MonoBehaviour owner; public string name; public double time; }

        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Routine> _routines = new List<Routine>();
        internal static readonly List<Call> _calls = new List<Call>();
        internal static readonly List<Object> _doomed = new List<Object>();
        internal static readonly List<KeyValuePair<string, Object>> _assets = new List<KeyValuePair<string, Object>>();
        internal static long _frame;
        internal static double _now;

        public static bool HasQuit { get; internal set; }

        // Destroys every object and asset, and sets the screen size.
        public static void Reset(int width, int height)
        {
            _objects.ForEach(Kill);
            _objects.Clear();
            _behaviours.Clear();
            _routines.Clear();
            _calls.Clear();
            _doomed.Clear();
            _assets.Clear();
            Input._held.Clear();
            Input._up.Clear();
            Input._mouseDown = false;
            AudioListener.volume = 1;
            HasQuit = false;
            Screen.width = width;
            Screen.height = height;
        }

        // Holds an asset in a Resources folder; a GameObject held so gets no messages.
        public static T Asset<T>(string folder, T asset) where T : Object
        {
            if (asset is GameObject gameObject) gameObject._asset = true;
            _assets.Add(new KeyValuePair<string, Object>(folder, asset));
            return asset;
        }

        public static void Tap(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
            Input._mouseDown = true;
        }

        public static void Press(KeyCode key) => Input._held.Add(key);

        public static void Release(KeyCode key)
        {
            if (Input._held.Remove(key)) Input._up.Add(key);
        }

        // One frame: Start for new scripts, Update, coroutines, due Invokes, then Destroy.
        public static void Frame()
        {
            _frame++;
            _now += Time.deltaTime;
            for (var i = 0; i < _behaviours.Count; i++)
                if (!_behaviours[i]._started && Alive(_behaviours[i])) { _behaviours[i]._started = true; _behaviours[i].Call("Start"); }
            foreach (var behaviour in _behaviours.ToArray())
                if (behaviour._started && Alive(behaviour)) behaviour.Call("Update");
            foreach (var routine in _routines.ToArray())
                if (!routine.stopped && routine.frame <= _frame && routine.time <= _now + 1e-6) Step(routine);
            _routines.RemoveAll(r => r.stopped || !Alive(r.owner));
            foreach (var call in _calls.ToArray())
                if (call.time <= _now + 1e-6 && _calls.Remove(call) && Alive(call.owner)) call.owner.Call(call.name);
            // As in Unity, a destroyed object also leaves the hierarchy.
            foreach (var doomed in _doomed) { Kill(doomed); (doomed as GameObject)?.transform.SetParent(null); }
            _doomed.Clear();
            _behaviours.RemoveAll(b => !Alive(b));
            Input._up.Clear();
            Input._mouseDown = false;
        }

        static bool Alive(MonoBehaviour behaviour) => null != behaviour && !behaviour.gameObject._destroyed;

        static void Kill(Object obj)
        {
            obj._destroyed = true;
            if (!(obj is GameObject gameObject)) return;
            gameObject._components.ForEach(c => c._destroyed = true);
            gameObject.transform._children.ForEach(c => Kill(c.gameObject));
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
            behaviour.Call("Awake");
        }

        // A coroutine runs at once up to its first yield.
        internal static void Run(Routine routine)
        {
            _routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.body.MoveNext()) { routine.stopped = true; return; }
            routine.frame = _frame + 1;
            routine.time = routine.body.Current is WaitForSeconds wait ? _now + wait._seconds : 0;
        }

        // Copies a GameObject and its children; scripts start fresh, as only their fields' defaults
        // are kept, while the engine's components keep their values.
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original._components.GetRange(1, original._components.Count - 1))
            {
                var made = component is MonoBehaviour ? (Component)System.Activator.CreateInstance(component.GetType()) : component.Copy();
                made.gameObject = copy;
                copy._components.Add(made);
            }
            foreach (var child in original.transform._children) Copy(child.gameObject, copy.transform);
            return copy;
        }
    }
}
