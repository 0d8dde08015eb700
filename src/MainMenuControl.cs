using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Menu overlay. It pauses GameManager through gamePaused, which DisplayPassage checks before each
/// segment.
/// </summary>
public class MainMenuControl : MonoBehaviour
{

    public AudioSource audioSource;
    public AudioClip menuSound, beep;
    public GameObject menuPanel, settingsPanel, namePanel, creditsPanel, areYouSure;
    public GameManager GM;
    public Animator menuAnimation;
    public Slider SFXSlider, musicSlider, speedSlider;
    public Button creditsButton, feedbackButton, resetButton, menuButton, yesButton, noButton, privacyButton;
    [SerializeField] readonly string email = "feedback@studio.example";

    public void ToggleMainMenu()
    {
        // Toggle the menu, and pause main game while menu is active.
        if (!menuAnimation.GetBool("menuOpen"))
        {
            GM.gamePaused = true;
            audioSource.PlayOneShot(menuSound);
            GM.SFX.PauseSoundEffects();
            menuAnimation.SetTrigger("dropMenu");
            menuAnimation.SetBool("menuOpen", true);

        }
        else
        {
            GM.gamePaused = false;
            audioSource.PlayOneShot(menuSound);
            // During a story wait, sound stays paused; DisplayPassage unpauses it when the wait
            // ends.
            if (!GM.story.waiting)
            {
                GM.SFX.UnpauseSoundEffects();
            }
            menuAnimation.SetTrigger("liftMenu");
            menuAnimation.SetBool("menuOpen", false);
  
        }
    }

    public void OnButtonOpenSettings()
    {
        // Play a sound on a button press
        audioSource.PlayOneShot(beep);

        // Set starting variables:
        SFXSlider.value = GM.SFX.audioSource[0].volume;
        // Source 2 is read as music, while sources 0 and 1 share the SFX slider.
        musicSlider.value = GM.SFX.audioSource[2].volume;
        speedSlider.value = GM.textSpeed;

        // Toggle Panel
        GM.SFX.UnpauseSoundEffects();
        // Visited count over total passages, e.g. 12 of 400 shows "12/400".
        string gameCompletion = GM.story.passagesVisited.Count.ToString() + '/' + GM.story.passageDict.Count;
        GameObject gameCompletionText = settingsPanel.transform.Find("GameCompletion").gameObject;
        gameCompletionText.GetComponent<Text>().text = "GAME COMPLETION" + '\n' + gameCompletion;
        settingsPanel.SetActive(true);
        menuButton.interactable = false;

    }

    public void OnButtonOpenCredits()
    {
        // Play a sound on a button press
        audioSource.PlayOneShot(beep);

        creditsPanel.SetActive(true);
        menuButton.interactable = false;

    }

    public void OnButtonResetGame()
    {
        audioSource.PlayOneShot(beep);

        // Ask to confirm reset before doing it
        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(true);
        areYouSure.SetActive(true);

    }

    public void OnButtonBackToMenu()
    {
        // User returns to menu screen
        // Sync Audio Volumes
        GM.story.backgroundSFX[0].volume = SFXSlider.value;
        GM.story.backgroundSFX[1].volume = SFXSlider.value;
        GM.story.backgroundSFX[2].volume = musicSlider.value;
        GM.SFX.PauseSoundEffects();

        // Save Data
        GM.SaveGame();

        audioSource.PlayOneShot(beep);
        settingsPanel.SetActive(false);
        creditsPanel.SetActive(false);
        menuButton.interactable = true;
    }

    public void OnButtonSendFeedback()
    {
        // Play a sound on a button press
        audioSource.PlayOneShot(beep);

        //Send an email to this person
        Application.OpenURL("mailto:" + email);

    }
    public void OnButtonYes()
    {
        // Player confirms they want to reset game params. Restart from the beginning
        audioSource.PlayOneShot(beep);
        // The menu is open here, so ToggleMainMenu closes it and clears gamePaused.
        GM.RestartGame();
        ToggleMainMenu();
    }

    public void OnButtonNo()
    {
        // Play a sound on a button press
        audioSource.PlayOneShot(beep);

        yesButton.gameObject.SetActive(false);
        noButton.gameObject.SetActive(false);
        areYouSure.SetActive(false);
    }

    public void OnSpeedSlider()
    {
        // Truncates the slider to a whole speed, matching the 1 to 3 range.
        GM.textSpeed = (int)speedSlider.value;
    }

    public void OnPrivacyButton()
    {
        Application.OpenURL("https://www.studio.example/the-last-interactive-hero-privacy-policy/");
    }

}
