// Stand-in for the Unity engine (namespace UnityEngine): objects in a scene tree, components,
// positions, input and timing, only the members that CoteriesAccess and its host call.
// It is not Unity's code; it keeps plain state so the mod can run outside the game.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private bool _destroyed;

        public int GetInstanceID() => _id;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => _id;

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            obj._destroyed = true;
            if (obj is Component component) component.gameObject.Components.Remove(component);
            if (!(obj is GameObject go)) return;
            GameObject.Live.Remove(go);
            foreach (Component c in go.Components) c._destroyed = true;
            for (int i = go.transform.childCount - 1; i >= 0; i--) Destroy(go.transform.GetChild(i).gameObject);
            go.transform.parent = null;
        }

        // The first component of type T on a live, active object.
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.Live)
            {
                if (!go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();

        public string name;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // UI objects carry a RectTransform; the stand-in gives one to every object.
            transform = AddComponent<RectTransform>();
            Live.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        // This object first, then its children depth first in sibling order.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.Components.OfType<T>());
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                value?._children.Add(this);
            }
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public Transform root => _parent == null ? this : _parent.root;

        public bool IsChildOf(Transform ancestor)
        {
            for (Transform t = this; t != null; t = t._parent)
                if (t == ancestor) return true;
            return false;
        }

        // Positions add up along the parent chain (no rotation or scale).
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = position + localPosition;
            return _parent == null ? p : _parent.TransformPoint(p);
        }
    }

    public class RectTransform : Transform { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Screen
    {
        public static int height => 1080;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Component { }

    public class Canvas : Component
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class CanvasGroup : Component { }

    public static class RectTransformUtility
    {
        // A world point is already in screen pixels here: every camera sees the screen as is.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }

    public enum KeyCode { F1, F2, F3, F12, H, I, K, O, U }

    public static class Input
    {
        // The keys pressed in this frame: the host fills the set before a frame and clears it after.
        public static readonly HashSet<KeyCode> keysDownThisFrame = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keysDownThisFrame.Contains(key);
    }

    public sealed class WaitForSeconds
    {
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }

        // Read by the coroutine runner: true until that many seconds have elapsed.
        public bool keepWaiting => _clock.Elapsed.TotalSeconds < _seconds;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public float topY;
    }

    public class TextGenerator
    {
        private const float LineHeight = 20f;
        private readonly List<UILineInfo> _lines = new List<UILineInfo>();

        // Lays the text out one line per line break, each line one line height below the last.
        internal TextGenerator(string text)
        {
            string s = text ?? string.Empty;
            int start = 0;
            while (true)
            {
                _lines.Add(new UILineInfo { startCharIdx = start, topY = -_lines.Count * LineHeight });
                int lineBreak = s.IndexOf('\n', start);
                if (lineBreak < 0) break;
                start = lineBreak + 1;
            }
        }

        public int lineCount => _lines.Count;
        public IList<UILineInfo> lines => _lines;
    }
}
