/*
 * Holds the level's score and game-over/win state and drives scene loading. Start makes sure a
 * persistent GameData object exists, loads it and seeds the score from its stored coins. AddScore
 * then keeps the local score and GameData's coins in step while play is running. GameOver and
 * GameWin each act only on their first call, freeze time and swap the UI. The scene-loading
 * methods set time scale back to 1 before loading.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField] TMPro.TextMeshProUGUI scoreText;
    [SerializeField] GameObject gameOverUI;
    [SerializeField] GameObject gamWinUI;
    [SerializeField] GameObject messageBox;

    int score = 0;
    private bool isGameOver = false;
    private bool isGameWin = false;
    GameData gameData;

    private AudioManager audioManager;

    void Start()
    {
        audioManager = FindAnyObjectByType<AudioManager>();

        // If no GameData exists yet, one is created and kept across scene loads, so coins and
        // upgrades carry over from level to level.
        if (GameData.Instance == null)
        {
            GameObject obj = new GameObject("GameData");
            obj.AddComponent<GameData>();
            DontDestroyOnLoad(obj);
        }

        gameData = GameData.Instance;
        // The null check covers the case where Instance is still unset after the creation above.
        if (gameData != null)
        {
            gameData.LoadData();
            score = gameData.coin;
        }

        UpdateScore();
        if (gameOverUI != null)
        {
            gameOverUI.SetActive(false);
        }
        if (gamWinUI != null)
        {
            gamWinUI.SetActive(false);
        }
    }

    public void AddScore(int points)
    {
        // Once the game is lost or won, collected points are ignored.
        if (!isGameOver && !isGameWin)
        {
            score += points;
            if (gameData != null)
            {
                gameData.AddCoin(points);
            }
            UpdateScore();
        }
    }

    /// <summary>
    /// Sets the score to an absolute value instead of adding to it; this is also ignored after a
    /// loss or win.
    /// </summary>
    public void UpdateScore(int points)
    {
        if (!isGameOver && !isGameWin)
        {
            score = points;
            UpdateScore();
        }
    }

    public void UpdateScore()
    {
        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }
    }

    public void GameOver()
    {
        // Repeat calls return early, so the lose sound and UI are triggered only once.
        if (isGameOver) return;
        isGameOver = true;
        // Time scale 0 stops physics and scaled-time updates. Time scale is global and is not
        // reset by loading a scene, so it stays at 0 until a load method sets it back to 1.
        Time.timeScale = 0f;

        if (audioManager != null)
        {
            audioManager.StopBackgroundMusic();
            audioManager.PlayLoseSound();
        }

        if (gameOverUI != null)
        {
            gameOverUI.SetActive(true);
        }
        if (messageBox != null)
        {
            messageBox.SetActive(false);
        }
    }

    public void GameWin()
    {
        if (isGameWin) return;
        isGameWin = true;
        Time.timeScale = 0f;
        if (gamWinUI != null)
        {
            gamWinUI.SetActive(true);
        }
        if (messageBox != null)
        {
            messageBox.SetActive(false);
        }
    }

    public void RestartGame()
    {
        isGameOver = false;
        Time.timeScale = 1f;
        // Health in GameData is set to 100 before reloading, because PlayerHealth reads its
        // starting health from GameData.
        gameData.SetHealth(100);
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    public void LoadNextLevel()
    {
        int currentSceneIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
        int nextSceneIndex = currentSceneIndex + 1;
        // Example: with 5 scenes in the build, index 4 gives 5, which is out of range, so the
        // scene at index 0 is loaded instead.
        if (nextSceneIndex < UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings)
        {
            Time.timeScale = 1f;
            UnityEngine.SceneManagement.SceneManager.LoadScene(nextSceneIndex);
        }
        else
        {
            Debug.Log("No more levels. Returning to main menu.");
            Time.timeScale = 1f;
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
    }

    public void LoadLevelByName(string sceneName)
    {
        // Checks that the name matches a scene that can be loaded from the build; otherwise it
        // logs an error and does not load.
        if (Application.CanStreamedLevelBeLoaded(sceneName))
        {
            Time.timeScale = 1f;
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
        else
        {
            Debug.LogError("Scene '" + sceneName + "' is not found or not added to Build Settings.");
        }
    }

    public bool IsGameOver()
    {
        return isGameOver;
    }

    public bool IsGameWin()
    {
        return isGameWin;
    }

    public int GetCurrentScore()
    {
        return score;
    }
}
