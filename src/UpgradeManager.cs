/*
 * Upgrade shop that spends coins on attack, speed and jump levels held in GameData. Start ensures
 * GameData exists and finds the player, GameManager and AudioManager. Each upgrade button passes
 * its level field to GameData.TryUpgrade. When that returns true, the player re-reads its stats,
 * the coin and cost labels are refreshed, and the purchase sound plays.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UpgradeManager : MonoBehaviour
{
    [Header("UI")]
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI attackCostText;
    public TextMeshProUGUI speedCostText;
    public TextMeshProUGUI jumpCostText;

    private GameData gameData;
    private PlayerController player;
    private GameManager gameManager;
    private AudioManager audioManager;

    private void Start()
    {
        if (GameData.Instance == null)
        {
            GameObject obj = new GameObject("GameData");
            obj.AddComponent<GameData>();
            DontDestroyOnLoad(obj);
        }

        gameData = GameData.Instance;
        player = FindAnyObjectByType<PlayerController>();
        gameManager = FindAnyObjectByType<GameManager>();
        audioManager = FindAnyObjectByType<AudioManager>();
        UpdateUI();
    }

    public void UpgradeAttack()
    {
        // The level field is passed by reference so TryUpgrade can change the stored level; a
        // false result skips every step below.
        if (gameData.TryUpgrade(ref gameData.attackLevel))
        {
            // ApplyUpgrades is otherwise called only from the player's Start, so without this call
            // the new level would not affect the current player.
            player.ApplyUpgrades();
            UpdateUI();
            if (audioManager != null)
            {
                audioManager.PlayBuySellSound();
            }
        }
    }

    public void UpgradeSpeed()
    {
        if (gameData.TryUpgrade(ref gameData.speedLevel))
        {
            player.ApplyUpgrades();
            UpdateUI();
            if (audioManager != null)
            {
                audioManager.PlayBuySellSound();
            }
        }
    }

    public void UpgradeJump()
    {
        if (gameData.TryUpgrade(ref gameData.jumpLevel))
        {
            player.ApplyUpgrades();
            UpdateUI();
            if (audioManager != null)
            {
                audioManager.PlayBuySellSound();
            }
        }
    }

    private void UpdateUI()
    {
        // Coins are shown through GameManager's score text, which changes only while the game is
        // neither lost nor won.
        gameManager.UpdateScore(gameData.coin);
        // Each cost is computed from the current level, so after an upgrade the labels show the
        // price of the next one.
        attackCostText.text = $"Cost: {gameData.GetUpgradeCost(gameData.attackLevel)}";
        speedCostText.text = $"Cost: {gameData.GetUpgradeCost(gameData.speedLevel)}";
        jumpCostText.text = $"Cost: {gameData.GetUpgradeCost(gameData.jumpLevel)}";
    }
}
