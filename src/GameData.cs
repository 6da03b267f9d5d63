using UnityEngine;

/// <summary>
/// Coins, health and upgrade levels that outlive scene loads. Every change is saved with
/// PlayerPrefs, and LoadData reads them back.
/// </summary>
public class GameData : MonoBehaviour
{
    public static GameData Instance;

    public int coin = 0;
    public int currentHealth = 100;
    public int attackLevel = 0;
    public int speedLevel = 0;
    public int jumpLevel = 0;

    void Awake()
    {
        // Only the first GameData is kept. A later one, such as the main menu's on a return
        // visit, removes its own object.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        LoadData();
    }

    public void LoadData()
    {
        coin = PlayerPrefs.GetInt("coin", 0);
        currentHealth = PlayerPrefs.GetInt("currentHealth", 100);
        attackLevel = PlayerPrefs.GetInt("attackLevel", 0);
        speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
        jumpLevel = PlayerPrefs.GetInt("jumpLevel", 0);
    }

    private void SaveData()
    {
        PlayerPrefs.SetInt("coin", coin);
        PlayerPrefs.SetInt("currentHealth", currentHealth);
        PlayerPrefs.SetInt("attackLevel", attackLevel);
        PlayerPrefs.SetInt("speedLevel", speedLevel);
        PlayerPrefs.SetInt("jumpLevel", jumpLevel);
        PlayerPrefs.Save();
    }

    public void AddCoin(int amount)
    {
        coin += amount;
        SaveData();
    }

    public void SetHealth(int health)
    {
        currentHealth = health;
        SaveData();
    }

    public void ResetCoin()
    {
        coin = 0;
        SaveData();
    }

    public int GetUpgradeCost(int level)
    {
        // The cost grows with the level: 3, 6, 9, ...
        return 3 * (level + 1);
    }

    public bool TryUpgrade(ref int level)
    {
        int cost = GetUpgradeCost(level);
        if (coin < cost)
        {
            return false;
        }

        coin -= cost;
        level++;
        SaveData();
        return true;
    }

    // Level 0 gives PlayerController's own defaults, and each level adds to them.
    public int GetAttackDamage()
    {
        return 20 + 5 * attackLevel;
    }

    public float GetMoveSpeed()
    {
        return 8f + speedLevel;
    }

    public float GetJumpForce()
    {
        return 10f + jumpLevel;
    }
}
