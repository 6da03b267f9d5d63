/*
 * Main menu buttons: start a new run with coins reset, quit, and switch between the main and
 * option panels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    public GameObject MainMenu;
    public GameObject OptionMenu;

    public void PlayGame()
    {
        // Coins are reset before the first level loads; this needs a GameData instance to exist
        // already.
        GameData.Instance.ResetCoin();
        // Loads the scene whose name is "0", not the scene at build index 0.
        SceneManager.LoadScene("0");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ViewOption()
    {
        Debug.Log("SettingButton clicked");
        MainMenu.SetActive(false);
        OptionMenu.SetActive(true);
    }

    public void CancelOption()
    {
        OptionMenu.SetActive(false);
        MainMenu.SetActive(true);
    }

}
