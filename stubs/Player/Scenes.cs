// The host's part that Unity's scene files hold: builds the intro (scene 0) and the game (scene 1), sets the fields
// the inspector would set, and wires the buttons, sliders, name field and scroll view. The player and the tests use it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    // A fresh world that starts at the intro; the save goes to dataPath
    public static void Start(string dataPath)
    {
        Engine.Reset();
        Application.persistentDataPath = dataPath;
        SceneManager.scenes[0] = BuildIntro;
        SceneManager.scenes[1] = BuildGame;
        SceneManager.LoadScene(0);
    }

    static void BuildIntro()
    {
        GameObject intro = new GameObject("Intro");
        intro.AddComponent<PlayIntro>().VFX = intro.AddComponent<VideoPlayer>();
    }

    static void BuildGame()
    {
        new GameObject("Purchaser").AddComponent<Purchaser>();

        GameObject managerObject = new GameObject("GameManager");
        GameManager gm = managerObject.AddComponent<GameManager>();
        AudioControl sfx = managerObject.AddComponent<AudioControl>();
        for (int i = 0; i < 3; i++)
        {
            sfx.audioSource[i] = managerObject.AddComponent<AudioSource>();
        }
        sfx.beep = Resources.Load<AudioClip>("UI/beep");
        sfx.gameLost = Resources.Load<AudioClip>("UI/gameLost");
        gm.startingPassage = "INTRO";

        // No layout engine grows the story window, so its content starts taller than the 740 view
        GameObject view = Make("ScrollView", null, 740);
        gm.scrollElem = view.AddComponent<ScrollRect>();
        gm.ButtonAnimation = view.AddComponent<Animator>();
        gm.displayWindow = Make("displayWindow", view, 1480);
        gm.scrollElem.content = gm.displayWindow.transform;
        gm.scrollElem.viewport = view.transform;
        gm.scrollElem.onValueChanged.AddListener(position => gm.RevealPassages());

        // Prefabs sit under an inactive root: only their clones are seen
        GameObject prefabs = Make("Prefabs", null, 60, false);
        gm.typingAnimation = Make("TypingAnimation", prefabs);
        gm.textPart = Make("TextPart", prefabs);
        Label(gm.textPart, string.Empty);
        gm.ButtonPanel = Make("ButtonPanel", prefabs);
        gm.Button = MakeButton("Button", prefabs, string.Empty, null).gameObject;
        gm.AnswerPanel = Make("AnswerPanel", prefabs);
        gm.Answer = Make("Answer", prefabs);
        gm.Answer.AddComponent<Image>();
        Label(gm.Answer, string.Empty);

        gm.NamePanel = Make("NamePanel", null, 60, false);
        Label(gm.NamePanel, "What is your name? (type it)");
        Make("NameField", gm.NamePanel).AddComponent<InputField>().onEndEdit.AddListener(gm.SetPlayerName);

        gm.buyPanel = Make("buyPanel", null, 60, false);
        MakeButton("BuyButton", gm.buyPanel, string.Empty, null);
        Label(gm.buyPanel, "Unlock the full version to read on.");
        Label(Make("Thankyou", gm.buyPanel, 60, false), "Thank you for buying the full version!");
        MakeButton("RestoreButton", gm.buyPanel, "Restore purchases", () => gm.store.RestorePurchases());

        // Unlike a scene file, which links every object before any script runs, the button and
        // slider actions below capture this variable while it is still null; they reach the menu
        // only because they run after it is assigned further down.
        MainMenuControl menu = null;
        GameObject menuPanel = Make("menuPanel", null);
        Animator menuAnimation = menuPanel.AddComponent<Animator>();
        MakeButton("SettingsButton", menuPanel, "Settings", () => menu.OnButtonOpenSettings());
        Button creditsButton = MakeButton("CreditsButton", menuPanel, "Credits", () => menu.OnButtonOpenCredits());
        Button feedbackButton = MakeButton("FeedbackButton", menuPanel, "Send feedback", () => menu.OnButtonSendFeedback());
        Button resetButton = MakeButton("ResetButton", menuPanel, "Reset game", () => menu.OnButtonResetGame());
        Button privacyButton = MakeButton("PrivacyButton", menuPanel, "Privacy policy", () => menu.OnPrivacyButton());

        GameObject settingsPanel = Make("settingsPanel", null, 60, false);
        Make("GameCompletion", settingsPanel).AddComponent<Text>();
        Slider speedSlider = MakeSlider("speed", settingsPanel, 1, 3, value => menu.OnSpeedSlider());
        Slider sfxSlider = MakeSlider("sfx", settingsPanel, 0, 1, value => sfx.audioSource[0].volume = sfx.audioSource[1].volume = value);
        Slider musicSlider = MakeSlider("music", settingsPanel, 0, 1, value => sfx.audioSource[2].volume = value);
        MakeButton("BackButton", settingsPanel, "Back", () => menu.OnButtonBackToMenu());

        GameObject creditsPanel = Make("creditsPanel", null, 60, false);
        Label(creditsPanel, "A story by the studio. Thank you for playing.");
        MakeButton("BackButton", creditsPanel, "Back", () => menu.OnButtonBackToMenu());

        GameObject areYouSure = Make("areYouSure", null, 60, false);
        Label(areYouSure, "Reset the game and start again from the beginning?");
        Button yesButton = MakeButton("YesButton", areYouSure, "Yes", () => menu.OnButtonYes());
        Button noButton = MakeButton("NoButton", areYouSure, "No", () => menu.OnButtonNo());

        menu = new GameObject("MainMenu").AddComponent<MainMenuControl>();
        menu.audioSource = menu.gameObject.AddComponent<AudioSource>();
        menu.menuSound = Resources.Load<AudioClip>("UI/menu");
        menu.beep = sfx.beep;
        menu.GM = gm;
        menu.menuPanel = menuPanel;
        menu.settingsPanel = settingsPanel;
        menu.namePanel = gm.NamePanel;
        menu.creditsPanel = creditsPanel;
        menu.areYouSure = areYouSure;
        menu.menuAnimation = menuAnimation;
        menu.SFXSlider = sfxSlider;
        menu.musicSlider = musicSlider;
        menu.speedSlider = speedSlider;
        menu.creditsButton = creditsButton;
        menu.feedbackButton = feedbackButton;
        menu.resetButton = resetButton;
        menu.privacyButton = privacyButton;
        menu.yesButton = yesButton;
        menu.noButton = noButton;
        // Last, so it is drawn on top
        menu.menuButton = MakeButton("MenuButton", null, "Menu", () => menu.ToggleMainMenu());
    }

    static GameObject Make(string name, GameObject parent, float height = 60, bool active = true)
    {
        GameObject made = new GameObject(name);
        made.transform.SetParent(parent == null ? null : parent.transform);
        made.transform.sizeDelta = new Vector2(600, height);
        made.SetActive(active);
        return made;
    }

    static void Label(GameObject parent, string text)
    {
        Make("Text", parent).AddComponent<Text>().text = text;
    }

    static Button MakeButton(string name, GameObject parent, string label, UnityAction onClick)
    {
        GameObject made = Make(name, parent);
        Button button = made.AddComponent<Button>();
        Label(made, label);
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    // Volume sliders start at full and the speed at normal, as the scene sets them
    static Slider MakeSlider(string name, GameObject parent, float min, float max, UnityAction<float> onChange)
    {
        Slider slider = Make(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = 1;
        slider.onValueChanged.AddListener(onChange);
        return slider;
    }
}
