// Stand-in for the Unity engine, which cannot be had here: only the members that the plugin and the host call.
// GUILayout renders nothing; each control adds a text line that the host reads, and the host can press or type.
using System; using System.Collections.Generic; using System.Linq; using System.Reflection; using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;
        public virtual string name { get; set; } = "";
        /// <summary>False when null or destroyed, as the engine's objects compare.</summary>
        public static implicit operator bool(Object value) => value is { destroyed: false };
        /// <summary>A GameObject takes its components with it; each component's OnDestroy runs.</summary>
        public static void Destroy(Object value)
        {
            if (!value) return;
            if (value is GameObject owner) { foreach (var part in owner.components.ToArray()) Destroy(part); GameObject.All.Remove(owner); }
            value.destroyed = true;
            if (value is Component component) { component.gameObject.components.Remove(component); component.SendMessage("OnDestroy"); }
        }
        public static T[] FindObjectsOfType<T>() where T : Component => GameObject.All.SelectMany(o => o.components).OfType<T>().ToArray();
    }
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        /// <summary>Calls this component's method of that name, private too: the host's way to run Awake, Update and OnDestroy.</summary>
        public void SendMessage(string methodName) => GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }
    public class MonoBehaviour : Component { }
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new(); internal readonly List<Component> components = new();
        public GameObject(string name) { this.name = name; All.Add(this); }
        public Scene scene => new(this);
        /// <summary>Attaches the component and calls its Awake, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new() { var part = new T { gameObject = this }; components.Add(part); part.SendMessage("Awake"); return part; }
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }
    public static class Time { public static float time { get; set; } }
    public static class Mathf { public static float Min(float a, float b) => Math.Min(a, b); }
    public struct Vector2 { }
    public sealed class GUIStyle { }
    public static class GUI { public static bool enabled { get; set; } = true; }
    public static class GUILayout
    {
        private static readonly List<string> lines = new(); private static int field;
        /// <summary>Text that the next draw presses: the first enabled button or toggle whose text starts with it.</summary>
        public static string Press { get; set; }
        /// <summary>Text that the next draw types into text field N, counted from 1.</summary>
        public static Dictionary<int, string> Typing { get; } = new();
        /// <summary>Runs one draw and returns its lines; pending presses and typing end with it.</summary>
        public static List<string> Draw(Action draw)
        {
            lines.Clear(); field = 0;
            try { draw(); return lines.ToList(); } finally { Press = null; Typing.Clear(); }
        }
        public static void Label(string text, GUIStyle style) => lines.Add(text);
        public static bool Button(string text, GUIStyle style) { lines.Add(GUI.enabled ? "[" + text + "]" : "(" + text + ")"); return Pressed(text); }
        public static bool Toggle(bool value, string text, GUIStyle style) { if (Pressed(text)) value = !value; lines.Add((value ? "[x] " : "[ ] ") + text); return value; }
        public static string TextField(string text, GUIStyle style) { if (Typing.TryGetValue(++field, out var typed)) text = typed; lines.Add("#" + field + ": " + text); return text; }
        public static Vector2 BeginScrollView(Vector2 position) => position;
        public static void EndScrollView() { }
        private static bool Pressed(string text)
        {
            if (!GUI.enabled || Press == null || !text.StartsWith(Press, StringComparison.Ordinal)) return false;
            Press = null; return true;
        }
    }
}
namespace UnityEngine.SceneManagement
{
    public readonly struct Scene
    {
        private readonly GameObject owner;
        internal Scene(GameObject owner) => this.owner = owner;
        /// <summary>Valid and loaded while its object lives.</summary>
        public bool IsValid() => owner;
        public bool isLoaded => owner;
    }
}
