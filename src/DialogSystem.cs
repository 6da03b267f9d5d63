/*
 * Shows a sequence of dialog lines in a message box with a typewriter effect, pausing the player
 * and freezing the boss while it is open. Start wires the buttons, opens the box and types the
 * first line. The Next button or Space either completes the line being typed or moves to the next
 * one. The Skip button, or pressing past the last line, calls EndDialog, which closes the box,
 * releases the player and boss, and shows the win UI if the boss is already dead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class DialogSystem : MonoBehaviour
{
    [Header("UI")]
    public TMP_Text messageText;
    public GameObject messageBox;
    public GameObject gameWinUI;
    public Button nextButton;
    public Button skipButton;

    [Header("Dialog")]
    [TextArea(3, 10)]
    public string[] messages;
    /// <summary>
    /// Seconds waited after each character; at 0.03, a 40-character line takes about 1.2 seconds.
    /// </summary>
    public float typingSpeed = 0.03f;  // ความเร็วพิมพ์

    [Header("References")]
    public PlayerController playerController;
    public BossController bossController;

    private int currentIndex = 0;
    /// <summary>
    /// Static, so its value is shared by every instance and survives scene loads within one run.
    /// </summary>
    private static bool hasShownMessage = false;
    private Coroutine typingCoroutine;
    private bool isTyping = false;

    void Start()
    {
        if (hasShownMessage)
        {
            messageBox.SetActive(false);
            enabled = false;
            return;
        }

        hasShownMessage = true;

        nextButton.onClick.AddListener(NextLine);
        skipButton.onClick.AddListener(EndDialog);

        messageBox.SetActive(true);

        if (playerController != null)
            playerController.isPaused = true;

        if (bossController != null)
            bossController.Freeze();

        ShowLine();
    }

    void Update()
    {
        // Space is read only while the box is active, so it does nothing once EndDialog has hidden
        // the box.
        if (messageBox.activeSelf && Input.GetKeyDown(KeyCode.Space))
        {
            NextLine();
        }
    }

    void ShowLine()
    {
        // Stopping the previous typing routine keeps two routines from appending to the same text
        // at once.
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);

        typingCoroutine = StartCoroutine(TypeText(messages[currentIndex]));
    }

    IEnumerator TypeText(string line)
    {
        isTyping = true;
        messageText.text = "";

        foreach (char letter in line)
        {
            messageText.text += letter;
            yield return new WaitForSeconds(typingSpeed);
        }

        isTyping = false;
    }
    void OnEnable()
    {
        hasShownMessage = false;
    }
    public void NextLine()
    {
        // A press while typing only completes the current line; the index advances only on a press
        // after typing has finished.
        if (isTyping)
        {
            // แสดงข้อความจนจบทันที
            StopCoroutine(typingCoroutine);
            messageText.text = messages[currentIndex];
            isTyping = false;
        }
        else
        {
            // Example: with 3 messages, a press after the third line raises the index to 3, which
            // fails the bound check and ends the dialog.
            currentIndex++;
            if (currentIndex < messages.Length)
            {
                ShowLine();
            }
            else
            {
                EndDialog();
            }
        }
    }

    public void EndDialog()
    {
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);

        messageBox.SetActive(false);

        if (playerController != null)
            playerController.isPaused = false;

        if (bossController != null)
            bossController.Unfreeze();

        // The win UI appears only when a boss reference exists and the boss reports dead at the
        // moment the dialog closes.
        if (bossController != null && bossController.IsDead() && gameWinUI != null)
        {
            gameWinUI.SetActive(true);
        }
    }
}
