// Stand-in for the Unity engine, not Unity itself: the Input System's action maps and actions, read
// from the keyboard that Host holds.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem;

public enum InputActionType { Value, Button }

public class InputActionMap : IDisposable
{
    internal readonly List<InputAction> actions = new();
    bool disposed;
    public string name { get; }
    public InputActionMap(string name) { this.name = name; }

    public InputAction FindAction(string actionNameOrId) => actions.Find(a => a.name == actionNameOrId);
    public void Enable()
    {
        if (disposed) throw new ObjectDisposedException(name);
        actions.ForEach(a => a.Enable());
    }

    public void Disable() => actions.ForEach(a => a.Disable());
    public void Dispose() { Disable(); disposed = true; }
}

public class InputAction
{
    internal static readonly List<InputAction> live = new();
    internal readonly List<KeyCode> keys = new();
    internal readonly Dictionary<string, List<KeyCode>> parts = new();
    Vector2 last;

    public string name { get; }
    public bool enabled { get; private set; }
    public event Action<CallbackContext> performed, canceled;

    public InputAction(string name = null) { this.name = name; }

    public void Enable()
    {
        if (enabled) return;
        enabled = true;
        last = Vector2.zero;
        live.Add(this);
    }

    public void Disable()
    {
        enabled = false;
        live.Remove(this);
    }

    internal static KeyCode Key(string path) => Enum.Parse<KeyCode>(path.Substring(path.LastIndexOf('/') + 1), true);

    // A button is performed when a bound key goes down; a 2D vector when it changes, and
    // canceled when it returns to zero.
    internal void Update()
    {
        if (!enabled) return;
        if (parts.Count == 0)
        {
            // Buttons fire only performed, when a key goes down; releasing the key fires no
            // canceled, unlike Unity.
            if (keys.Exists(Host.down.Contains)) performed?.Invoke(new CallbackContext { value = 1f });
            return;
        }
        float Part(string part) => parts.TryGetValue(part, out var k) && k.Exists(Host.held.Contains) ? 1 : 0;
        // Diagonals give (1, 1) here, whereas Unity's 2DVector composite normalises them to about
        // (0.71, 0.71) by default.
        var v = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
        if (v == last) return;
        last = v;
        (v == Vector2.zero ? canceled : performed)?.Invoke(new CallbackContext { value = v });
    }

    public struct CallbackContext
    {
        internal object value;
        public TValue ReadValue<TValue>() where TValue : struct => (TValue)value;
    }
}

public static class InputActionSetupExtensions
{
    public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Value, string binding = null)
    {
        var action = new InputAction(name);
        if (binding != null) action.keys.Add(InputAction.Key(binding));
        map.actions.Add(action);
        return action;
    }

    public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite) => new CompositeSyntax { action = action };

    public struct CompositeSyntax
    {
        internal InputAction action;

        public CompositeSyntax With(string name, string binding)
        {
            string part = name.ToLowerInvariant();
            if (!action.parts.ContainsKey(part)) action.parts[part] = new();
            action.parts[part].Add(InputAction.Key(binding));
            return this;
        }
    }
}
