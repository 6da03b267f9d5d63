// Stand-in for the Unity engine, not Unity itself: the value types, enums and attributes the game uses.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new(0, 0);
    public static Vector2 right => new(1, 0);
    public static Vector2 left => new(-1, 0);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static bool operator ==(Vector2 a, Vector2 b) => Vector3.Distance(a, b) < 1e-5f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static bool operator ==(Vector3 a, Vector3 b) => Distance(a, b) < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public static float Distance(Vector3 a, Vector3 b)
    {
        Vector3 d = a - b;
        return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        float distance = Distance(current, target);
        return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
    }
}

public struct Quaternion
{
    /// <summary>
    /// Has no fields, so identity carries no rotation data, unlike Unity, where it is (0, 0, 0, 1).
    /// </summary>
    public static Quaternion identity => new Quaternion();
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new(1, 1, 1);
    public static Color red => new(1, 0, 0);
    public static Color yellow => new(1, 0.92f, 0.016f);

    public static Color HSVToRGB(float H, float S, float V)
    {
        float h = (H - (float)Math.Floor(H)) * 6f;
        int i = (int)h;
        float f = h - i, p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
        switch (i)
        {
            case 0: return new Color(V, t, p);
            case 1: return new Color(q, V, p);
            case 2: return new Color(p, V, t);
            case 3: return new Color(p, q, V);
            case 4: return new Color(t, p, V);
            default: return new Color(V, p, q);
        }
    }

    public override string ToString() => $"RGB({r:0.##}, {g:0.##}, {b:0.##})";
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

/// <summary>
/// Only these keys exist, and they are numbered from 0 in this order, unlike Unity, where Space is
/// 32.
/// </summary>
public enum KeyCode { None, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, A, D, E, J, S, W }

public enum CursorLockMode { None }

public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class SerializeField : Attribute { }
public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
/// <summary>
/// The required type is dropped, so adding this component adds nothing else, unlike Unity, which
/// adds the required one.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
