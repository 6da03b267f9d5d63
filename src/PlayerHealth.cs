/*
 * Tracks the player's health, taking the starting value from GameData when it exists so damage
 * carries across scenes. TakeDamage lowers health, writes it back to GameData, updates the health
 * bar, starts knockback through PlayerController and grants one second of invulnerability.
 * Reaching zero calls Die, which plays the death animation and disables the controller. The death
 * animation's end event schedules GameOver half a second later, and ResetHealth restores full
 * health and control.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    [Header("Health Settings")]
    public int maxHealth = 100;
    private int currentHealth;

    private PlayerController playerController;
    private Animator animator;
    private HealthBar healthBar;
    private GameData gameData;

    private bool isInvulnerable = false;
    private bool isDead = false;

    void Start()
    {
        playerController = GetComponent<PlayerController>();
        animator = GetComponent<Animator>();
        healthBar = FindFirstObjectByType<HealthBar>();

        if (GameData.Instance != null)
        {
            currentHealth = GameData.Instance.currentHealth;
        }
        else
        {
            currentHealth = maxHealth;
        }

        isDead = false;
        isInvulnerable = false;

        UpdateHealthBar();
    }

    public void TakeDamage(int amount, Vector3 sourcePosition)
    {
        if (isDead || isInvulnerable) return;

        // Health is not clamped, so it can go below zero; 20 damage at 10 health leaves -10.
        currentHealth -= amount;
        if (GameData.Instance != null)
        {
            GameData.Instance.SetHealth(currentHealth);
        }
        Debug.Log("Player took damage! HP: " + currentHealth);

        UpdateHealthBar();

        // Knockback and invulnerability below still run on the hit that kills.
        if (currentHealth <= 0)
        {
            Die();
        }

        // 🧲 แจ้ง PlayerController ให้กระเด็นหลบ
        playerController?.TakeHit(sourcePosition);

        // ⏱️ เริ่ม invulnerability
        isInvulnerable = true;
        // Further damage is ignored for one second after each hit.
        Invoke(nameof(ResetInvulnerability), 1f);
    }

    private void UpdateHealthBar()
    {
        if (healthBar != null)
        {
            healthBar.UpdateHealth(currentHealth, maxHealth);
        }
    }

    private void ResetInvulnerability()
    {
        isInvulnerable = false;
    }

    private void Die()
    {
        if (isDead) return;
        isDead = true;

        Debug.Log("Player died.");

        // เล่นแอนิเมชันตาย
        if (animator != null)
        {
            animator.SetTrigger("IsDead");
        }

        // ปิดการควบคุม Player ระหว่างแอนิเมชัน
        if (playerController != null)
        {
            // Disabling the controller also runs its OnDisable, which unsubscribes the input
            // handlers and disables the input map.
            playerController.enabled = false;
        }
    }

    // Animation Event
    public void OnDeathAnimationEnd()
    {
        // เล่น Game Over ต่ออย่าง delay เล็กน้อย
        Invoke(nameof(CallGameOver), 0.5f);
    }

    /// <summary>
    /// GameManager is looked up when the delayed call fires, and nothing happens if none is found.
    /// </summary>
    private void CallGameOver()
    {
        GameManager gm = FindAnyObjectByType<GameManager>();
        if (gm != null)
        {
            gm.GameOver();
        }
    }

    public void ResetHealth()
    {
        currentHealth = maxHealth;
        isDead = false;
        isInvulnerable = false;

        if (GameData.Instance != null)
        {
            GameData.Instance.SetHealth(currentHealth);

        }

        UpdateHealthBar();

        if (playerController != null)
        {
            playerController.enabled = true;
        }

        if (animator != null)
        {
            // Clears a pending death trigger so the death animation does not start again after the
            // reset.
            animator.ResetTrigger("IsDead");
        }
    }
}
