/*
 * Chases the player along x every frame, keeping its own height, until it is frozen, dead or has
 * no player. Damage counts down from maxHealth, and the hit that takes it to 0 or below ends the
 * fight through GameManager.GameWin. The player is looked up only once, in Start.
 */
using UnityEngine;

/// <summary>
/// Walks along x toward the player unless frozen. When its health reaches 0 it dies and the level
/// is won.
/// </summary>
public class BossController : MonoBehaviour
{
    public int maxHealth = 100;
    public float moveSpeed = 1f;

    private int currentHealth;
    private bool isFrozen = false;
    private bool isDead = false;
    private Transform player;
    private Animator animator;

    void Awake()
    {
        // maxHealth is read only here, so a value set before Awake becomes the starting health,
        // and later changes to maxHealth are ignored.
        currentHealth = maxHealth;
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        PlayerController playerController = FindAnyObjectByType<PlayerController>();
        if (playerController != null)
        {
            player = playerController.transform;
        }
    }

    void Update()
    {
        if (isFrozen || isDead || player == null) return;

        Vector3 target = new Vector3(player.position.x, transform.position.y, transform.position.z);
        // Each step is moveSpeed times deltaTime: at speed 1 and 0.02 s per frame the boss moves
        // 0.02 units a frame, and MoveTowards never carries it past the player's x.
        transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * Time.deltaTime);
    }

    public void TakeDamage(int damage)
    {
        // Hits after death are ignored, so Die, and with it GameWin, runs once.
        if (isDead) return;

        currentHealth -= damage;
        if (currentHealth <= 0)
        {
            Die();
        }
    }

    private void Die()
    {
        isDead = true;
        if (animator != null)
        {
            animator.SetTrigger("IsDead");
        }

        GameManager gameManager = FindAnyObjectByType<GameManager>();
        if (gameManager != null)
        {
            gameManager.GameWin();
        }
    }

    public bool IsDead()
    {
        return isDead;
    }

    public void Freeze()
    {
        isFrozen = true;
    }

    public void Unfreeze()
    {
        isFrozen = false;
    }
}
