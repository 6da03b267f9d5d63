/*
 * While the player is inside this object's trigger, shows a prompt, hides a marker, and lets the
 * Up arrow load the scene named in nextSceneName. Leaving the trigger reverses the UI.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PriestessController : MonoBehaviour
{
    public GameObject promptUI;
    /// <summary>
    /// This is only a default; a value set in the inspector replaces it.
    /// </summary>
    public string nextSceneName = "MainMenuScene";
    public GameObject markerUI;

    /// <summary>
    /// Set and cleared only by the trigger callbacks, and only for colliders tagged Player.
    /// </summary>
    private bool isPlayerNear = false;

    void Update()
    {
        // GetKeyDown is true only in the frame the key goes down, so holding the key loads the
        // scene once.
        if (isPlayerNear && Input.GetKeyDown(KeyCode.UpArrow))
        {
            SceneManager.LoadScene(nextSceneName);
        }
    }

    // แสดง G และซ่อน B เมื่อผู้เล่นเดินเข้าใกล้
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerNear = true;

            if (promptUI != null)
            {
                promptUI.SetActive(true); // แสดง G
            }

            if (markerUI != null)
            {
                markerUI.SetActive(false);
            }
        }
    }

    // ซ่อน G และแสดง B เมื่อผู้เล่นเดินออกห่าง
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerNear = false;

            if (promptUI != null)
            {
                promptUI.SetActive(false); // ซ่อน G
            }

            if (markerUI != null)
            {
                markerUI.SetActive(true); // แสดง B
            }
        }
    }
}
