// Stand-in for the Unity engine, not Unity itself: 2D boxes, gravity, landing, triggers, collisions
// and overlap queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode2D { Force, Impulse }

public class Collider2D : Behaviour
{
    public bool isTrigger;
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1, 1);
}

public class Rigidbody2D : Component
{
    public Vector2 linearVelocity;
    public float gravityScale = 1f;

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
        linearVelocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
}

public class Collision2D
{
    public Collision2D(Collider2D other) { collider = other; }
    public Collider2D collider { get; }
    public GameObject gameObject => collider.gameObject;
    public Transform transform => collider.transform;
}

public static class Physics2D
{
    internal static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();

    static List<BoxCollider2D> Boxes() => Host.All<BoxCollider2D>().FindAll(b => b.enabled);
    static bool OnLayer(Component c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

    // How far apart two boxes are along x and y; negative where they overlap.
    static Vector2 Gap(BoxCollider2D box, Vector2 point, Vector2 size)
    {
        Vector2 centre = box.transform.position;
        return new Vector2(Math.Abs(centre.x - point.x) - (box.size.x + size.x) / 2, Math.Abs(centre.y - point.y) - (box.size.y + size.y) / 2);
    }

    /// <summary>
    /// Only enabled box colliders are tested, and the first one the circle reaches is returned;
    /// Unity tests every kind of 2D collider.
    /// </summary>
    public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
    {
        return Boxes().FirstOrDefault(b =>
        {
            Vector2 gap = Gap(b, point, Vector2.zero);
            float x = Math.Max(gap.x, 0), y = Math.Max(gap.y, 0);
            return OnLayer(b, layerMask) && x * x + y * y <= radius * radius;
        });
    }

    /// <summary>
    /// The angle is ignored, so the query box is always axis-aligned, whereas Unity turns it by
    /// that many degrees.
    /// </summary>
    public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
    {
        return Boxes().Where(b => OnLayer(b, layerMask) && Gap(b, point, size) is Vector2 gap && gap.x < 0 && gap.y < 0).ToArray();
    }

    /// <summary>One physics step: gravity, movement, landing on solid boxes, then contact messages.</summary>
    internal static void Step()
    {
        float dt = Time.deltaTime;
        var boxes = Boxes();
        foreach (var body in Host.All<Rigidbody2D>())
        {
            Vector2 v = body.linearVelocity + new Vector2(0, -9.81f * body.gravityScale * dt);
            Vector2 from = body.transform.position;
            Vector2 to = from + v * dt;
            var own = body.GetComponent<BoxCollider2D>();
            bool falling = own != null && !own.isTrigger && v.y <= 0;
            foreach (var b in boxes.Where(b => falling && !b.isTrigger && b.gameObject != body.gameObject))
            {
                float top = b.transform.position.y + b.size.y / 2, half = own.size.y / 2;
                if (from.y - half >= top - 0.02f && to.y - half <= top && Gap(b, to, own.size).x < 0)
                {
                    to.y = top + half;
                    v.y = 0;
                }
            }
            body.linearVelocity = v;
            body.transform.position = new Vector3(to.x, to.y, body.transform.position.z);
        }

        var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        for (int i = 0; i < boxes.Count; i++)
            for (int j = i + 1; j < boxes.Count; j++)
            {
                BoxCollider2D a = boxes[i], b = boxes[j];
                if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                Vector2 gap = Gap(a, b.transform.position, b.size);
                // A body resting on a solid box touches it; a trigger needs a real overlap.
                if (gap.x < 0 && gap.y < (a.isTrigger || b.isTrigger ? 0 : 0.01f)) now.Add((a, b));
            }
        foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Tell(pair, "Enter");
        foreach (var pair in touching.Where(p => !now.Contains(p) && !p.Item1.gone && !p.Item2.gone).ToList()) Tell(pair, "Exit");
        touching = now;
    }

    static void Tell((BoxCollider2D a, BoxCollider2D b) pair, string phase)
    {
        bool trigger = pair.a.isTrigger || pair.b.isTrigger;
        string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
        foreach (var (to, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                b.Send(message, trigger ? other : (object)new Collision2D(other));
    }
}
