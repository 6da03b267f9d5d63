// Stand-in for the Unity engine, not Unity itself: objects, components, coroutines and the frame
// loop, with the host calls (class Host) that Play/ and the tests use in place of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool gone;

    static object Live(Object o) => o is null || o.gone ? null : o;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Live(o) != null;

    /// <summary>
    /// Only a GameObject is accepted here: passing a component throws InvalidCastException, unlike
    /// Unity, which removes just that component.
    /// </summary>
    public static void Destroy(Object obj) => Host.doomed.Add((GameObject)obj);
    /// <summary>
    /// A component passed here throws InvalidCastException, unlike Unity, which keeps that
    /// component's GameObject.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    public static T FindAnyObjectByType<T>() where T : Object => Host.All<T>().FirstOrDefault();
    public static T FindFirstObjectByType<T>() where T : Object => FindAnyObjectByType<T>();

    /// <summary>
    /// Copies only the original's own components, not its children, and ignores rotation, unlike
    /// Unity, which clones the whole hierarchy and applies the rotation.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
        copy.transform.localScale = original.transform.localScale;
        copy.transform.position = position;
        foreach (var c in original.components.Where(c => !(c is Transform)))
        {
            // A shallow copy: reference fields such as lists are shared with the original, whereas
            // Unity gives the clone its own copies of serialised lists.
            var clone = (Component)c.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
            if (clone is MonoBehaviour b) Host.Wake(b);
        }
        return copy;
    }
}

public class GameObject : Object
{
    /// <summary>
    /// Any string is taken as a tag here; Unity throws when a tag is not defined in the project.
    /// </summary>
    public string tag = "Untagged";
    public int layer;
    internal bool kept, prefab;
    internal readonly List<Component> components = new();
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        Host.objects.Add(this);
    }

    public void SetActive(bool value)
    {
        var tree = Host.Tree(this);
        var was = tree.Select(b => b.isActiveAndEnabled).ToList();
        activeSelf = value;
        for (int i = 0; i < tree.Count; i++) Host.Switch(tree[i], was[i]);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (c is MonoBehaviour b && !prefab) Host.Wake(b);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public bool CompareTag(string value) => tag == value;
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string value) => gameObject.CompareTag(value);
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Transform parent { get; private set; }

    /// <summary>
    /// World position uses only the parent's position and scale, with no rotation, unlike Unity.
    /// </summary>
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + Scale(localPosition, parent.localScale, false);
        set => localPosition = parent == null ? value : Scale(value - parent.position, parent.localScale, true);
    }

    static Vector3 Scale(Vector3 v, Vector3 s, bool divide) =>
        divide ? new Vector3(v.x / s.x, v.y / s.y, v.z / s.z) : new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);

    public void SetParent(Transform p)
    {
        Vector3 world = position;
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
        position = world;
    }
}

public class Behaviour : Component
{
    bool on = true;
    public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    public bool enabled
    {
        get => on;
        set
        {
            bool was = isActiveAndEnabled;
            on = value;
            if (this is MonoBehaviour b) Host.Switch(b, was);
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine { owner = this, routine = routine };
        Host.routines.Add(c);
        Host.Step(c);
        return c;
    }

    public void StopCoroutine(Coroutine routine) => Host.routines.Remove(routine);
    public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));

    internal void Send(string message, params object[] args)
    {
        var m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (m != null && m.GetParameters().Length == args.Length) m.Invoke(this, args);
    }
}

public class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal float until;
    internal int frame;
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WaitForFixedUpdate { }

public static class Time
{
    public static float timeScale = 1f;
    public static float time;
    /// <summary>
    /// Every frame lasts a fixed 0.02 s times timeScale, and FixedUpdate runs once per frame,
    /// whereas in Unity frame time varies and FixedUpdate can run zero or several times a frame.
    /// </summary>
    public static float deltaTime => 0.02f * timeScale;
}

/// <summary>The Unity player's part: scenes, keyboard, frames. Only Play/ and tests call it.</summary>
public static class Host
{
    internal static List<GameObject> objects = new();
    internal static List<GameObject> doomed = new();
    internal static List<Coroutine> routines = new();
    internal static List<(MonoBehaviour b, string method, float due)> invokes = new();
    internal static HashSet<KeyCode> held = new(), down = new();
    static List<(KeyCode key, bool hold)> keys = new();
    internal static List<(string name, Action build)> scenes = new();
    internal static int active, pending = -1;
    static bool loading;
    static int frame;
    static string click;
    public static bool quit;

    public static void Reset()
    {
        objects.ForEach(g => Gone(g));
        objects.Clear(); doomed.Clear(); routines.Clear(); invokes.Clear(); scenes.Clear();
        held.Clear(); down.Clear(); keys.Clear(); PlayerPrefs.ints.Clear();
        InputSystem.InputAction.live.Clear(); Physics2D.touching.Clear();
        Time.time = 0; Time.timeScale = 1; pending = -1; quit = false; click = null;
        Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
    }

    public static void AddScene(string name, Action build) => scenes.Add((name, build));
    public static void Hold(KeyCode key) => keys.Add((key, true));
    public static void Release(KeyCode key) => keys.Add((key, false));
    public static void Click(string button) => click = button;

    public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };
    public static GameObject Find(string name) => objects.Find(g => !g.gone && !g.prefab && g.name == name);

    /// <summary>Sets a component's field by name, as a scene's serialised values do.</summary>
    public static void Set(Component c, string field, object value)
    {
        for (Type t = c.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(c, value); return; }
        }
        throw new MissingFieldException(c.GetType().Name, field);
    }

    public static void Load(int index)
    {
        foreach (var g in objects.ToList()) if (!g.kept) Gone(g, true);
        objects.RemoveAll(g => g.gone);
        active = index;
        int first = objects.Count;
        loading = true;
        scenes[index].build();
        loading = false;
        foreach (var b in objects.Skip(first).Where(g => !g.prefab).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            Wake(b);
    }

    // The components of every active object in the loaded scenes, prefabs left out.
    internal static List<T> All<T>() => objects.Where(g => !g.gone && !g.prefab && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();
    static List<MonoBehaviour> Behaviours() => All<MonoBehaviour>().Where(b => b.enabled).ToList();

    internal static List<MonoBehaviour> Tree(GameObject g) =>
        g.components.OfType<MonoBehaviour>().Concat(g.transform.children.SelectMany(c => Tree(c.gameObject))).ToList();

    internal static void Wake(MonoBehaviour b)
    {
        if (loading || !b.gameObject.activeInHierarchy) return;
        if (!b.awoken) { b.awoken = true; b.Send("Awake"); }
        if (b.isActiveAndEnabled) b.Send("OnEnable");
    }

    internal static void Switch(MonoBehaviour b, bool was)
    {
        if (loading || was == b.isActiveAndEnabled) return;
        if (was) b.Send("OnDisable");
        else Wake(b);
    }

    static void Gone(GameObject g, bool messages = false)
    {
        if (g.gone) return;
        foreach (var c in g.transform.children.ToList()) Gone(c.gameObject, messages);
        foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => messages && b.awoken))
        {
            if (b.isActiveAndEnabled) b.Send("OnDisable");
            b.Send("OnDestroy");
        }
        g.transform.parent?.children.Remove(g.transform);
        g.gone = true;
        g.components.ForEach(c => c.gone = true);
    }

    internal static void Step(Coroutine c)
    {
        c.frame = frame;
        if (!c.routine.MoveNext()) { routines.Remove(c); return; }
        if (c.routine.Current is WaitForSeconds w) c.until = Time.time + w.seconds;
    }

    static void Resume(bool fixedStep)
    {
        foreach (var c in routines.ToList())
        {
            if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { routines.Remove(c); continue; }
            if (!routines.Contains(c) || c.frame == frame || (c.routine.Current is WaitForFixedUpdate) != fixedStep) continue;
            if (c.routine.Current is WaitForSeconds && Time.time < c.until - 1e-4f) continue;
            Step(c);
        }
    }

    /// <summary>Runs one frame of 0.02 s of game time (scaled by Time.timeScale).</summary>
    public static void Frame()
    {
        frame++;
        Time.time += Time.deltaTime;
        foreach (var b in Behaviours().Where(b => !b.started)) { b.started = true; b.Send("Start"); }

        down.Clear();
        foreach (var (key, hold) in keys)
        {
            if (!hold) held.Remove(key);
            else if (held.Add(key)) down.Add(key);
        }
        keys.Clear();
        foreach (var a in InputSystem.InputAction.live.ToList()) a.Update();

        if (Time.timeScale > 0)
        {
            foreach (var b in Behaviours().Where(b => b.started)) if (b.isActiveAndEnabled) b.Send("FixedUpdate");
            Physics2D.Step();
            Resume(true);
        }
        foreach (var b in Behaviours().Where(b => b.started)) if (b.isActiveAndEnabled) b.Send("Update");
        if (click != null)
        {
            var button = All<Button>().Find(b => b.gameObject.name == click);
            if (button != null) button.onClick.Invoke();
            else Console.WriteLine("No active button named " + click);
            click = null;
        }
        Resume(false);

        foreach (var i in invokes.Where(i => Time.time >= i.due - 1e-4f).ToList())
        {
            invokes.Remove(i);
            if (i.b != null) i.b.Send(i.method);
        }
        foreach (var animator in All<Animator>())
            foreach (var e in animator.events.Where(e => Time.time >= e.due - 1e-4f).ToList())
            {
                animator.events.Remove(e);
                animator.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send(e.name));
            }

        doomed.ForEach(g => Gone(g, true));
        doomed.Clear();
        objects.RemoveAll(g => g.gone);
        if (pending >= 0)
        {
            int index = pending;
            pending = -1;
            Load(index);
        }
    }

    /// <summary>Lists the active scene: each object, active or not, its position and what it shows.</summary>
    public static string Show()
    {
        var text = new StringBuilder("Scene " + scenes[active].name + "\n");
        foreach (var g in objects.Where(g => !g.prefab && g.transform.parent == null)) List(g, "  ", text);
        return text.ToString();
    }

    static void List(GameObject g, string indent, StringBuilder text)
    {
        var p = g.transform.position;
        text.Append(indent + g.name + (g.activeInHierarchy ? "" : " (hidden)") + $" at ({p.x:0.##}, {p.y:0.##})");
        if (g.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text label) text.Append($" \"{label.text}\" {label.color}");
        if (g.GetComponent<Slider>() is Slider slider) text.Append($" slider {slider.value}/{slider.maxValue}");
        if (g.GetComponent<SpriteRenderer>() is SpriteRenderer sprite && !sprite.enabled) text.Append(" (blinking)");
        text.Append('\n');
        foreach (var child in g.transform.children) List(child.gameObject, indent + "  ", text);
    }
}
