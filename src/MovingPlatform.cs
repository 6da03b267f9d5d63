/*
 * Moves a platform back and forth between two points and carries the player by parenting it to the
 * platform while they touch.
 */
using UnityEngine;
using System.Collections;

public class MovingPlatform : MonoBehaviour
{
    [SerializeField] private Transform pointA;
    [SerializeField] private Transform pointB;
    [SerializeField] private float speed = 2f;

    private Vector3 target;

    void Start()
    {
        target = pointA.position;
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);

        // Within 0.1 units of the target, the target switches to the other point. MoveTowards
        // never overshoots, so the platform settles at each point before turning.
        if (Vector3.Distance(transform.position, target) < 0.1f)
        {
            target = (target == pointA.position) ? pointB.position : pointA.position;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // As a child, the player's transform follows the platform's movement.
            collision.transform.SetParent(transform);
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // Detaching is delayed until after the next physics step instead of happening inside
            // the collision callback.
            StartCoroutine(DetachPlayerNextFrame(collision.transform));
        }
    }

    private IEnumerator DetachPlayerNextFrame(Transform player)
    {
        yield return new WaitForFixedUpdate();
        // The player may have been destroyed during the wait.
        if (player != null)
        {
            player.SetParent(null);
        }
    }
}
