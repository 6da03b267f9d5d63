/*
 * Routes the player's trigger contacts by the other collider's tag. Traps, enemies and bullets
 * damage the player through PlayerHealth, coins add score, and keys win the level.
 */
using UnityEngine;

public class PlayerCollision : MonoBehaviour
{
    GameManager gameManager;
    GameData gameData;
    PlayerHealth playerHealth;
    private AudioManager audioManager;

    private void Awake()
    {
        gameManager = FindAnyObjectByType<GameManager>();
        playerHealth = GetComponent<PlayerHealth>();
        gameData = FindAnyObjectByType<GameData>();
        audioManager = FindAnyObjectByType<AudioManager>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Trap"))
        {
            // Deals damage equal to max health, then calls GameOver at once; GameOver still runs
            // if the damage is blocked by invulnerability.
            playerHealth.TakeDamage(playerHealth.maxHealth, collision.transform.position);
            gameManager.GameOver();
        }
        else if (collision.CompareTag("Enemy"))
        {
            if (playerHealth != null)
            {
                // Each hit passes the source position so PlayerHealth can knock the player away
                // from it.
                playerHealth.TakeDamage(20, collision.transform.position);
            }

        }
        else if (collision.CompareTag("SlimeEnemy"))
        {
            if (playerHealth != null)
            {
                playerHealth.TakeDamage(10, collision.transform.position);
            }
        }
        else if (collision.CompareTag("Bullet"))
        {
            if (playerHealth != null)
            {
                playerHealth.TakeDamage(10, collision.transform.position);
            }
            // Bullets are destroyed whether or not damage was applied.
            Destroy(collision.gameObject);
        }
        else if (collision.CompareTag("Coin"))
        {
            Destroy(collision.gameObject);
            audioManager.PlayCoinSound();
            // Each coin adds one point, which GameManager also adds to the stored coins.
            gameManager.AddScore(1);
        }
        else if (collision.CompareTag("Key"))
        {
            Destroy(collision.gameObject);
            // Picking up a key ends the level as a win.
            gameManager.GameWin();
        }
    }
}
