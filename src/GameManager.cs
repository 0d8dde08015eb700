using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Assets.SimpleAndroidNotifications;


/// <summary>
/// Runs the story on screen: shows passage segments one at a time, builds the choice buttons, and
/// saves after every step so a relaunch resumes mid-passage.
/// </summary>
public class GameManager : MonoBehaviour {

    public Story story;
    public Animator ButtonAnimation;
    public Purchaser store;
    public GameObject textPart, displayWindow, typingAnimation, ButtonPanel, AnswerPanel, Answer, NamePanel, Button, buyPanel;
    public ScrollRect scrollElem;
    /// <summary>
    /// Keys run 0..n-1 in passageLinks order, so a key is the link index passed to JumpToPassage.
    /// It must be empty before AddButtonListener, because Add throws on a duplicate key.
    /// </summary>
    Dictionary<int, Button> buttons = new Dictionary<int, Button>();
    [HideInInspector] public InputField playerInput;
    [SerializeField] public bool speedUpMode;
    [SerializeField] public string startingPassage;
    public Coroutine gameFlow;
    [HideInInspector] public bool gamePaused;
    bool scrollDown, passageWillReveal;

    public int textSpeed = 1;   // 1 is normal, 3 is fastest.
    private readonly string gameVersion = "1.3.5";
    /// <summary>
    /// activeObjects counts text boxes and answer panels for HidePassages. Children of
    /// displayWindow below activeChildIndex are hidden, not destroyed.
    /// </summary>
    int activeObjects, activeChildIndex = 0;
    readonly string buyFullVersionOn = "666";

    /// <summary>
    /// Calls GetComponent on every access, so AudioControl must sit on this same GameObject.
    /// </summary>
    public AudioControl SFX
    {
        get { return GetComponent<AudioControl>(); }
    }

    private void Awake()
    {
        Application.targetFrameRate = 60;   // Timebased typing animation works best at 60FPS

        // Locate Purchaser data object
        store = GameObject.Find("Purchaser").GetComponent<Purchaser>();
        // Purchaser survives scene reloads, so after every reload it has to be pointed at this new
        // GameManager.
        store.FindGameManager();

        // Loading assets must be done in Awake, or game will load animations after it has already started
        SFX.LoadSFX();

        // Story is over-written by file if it exists
        if (LoadGame())
        {
            // Continue recent game
            LoadHistory();

            if (!story.gameOver)
            {
                SFX.LoadSoundEffects(story.backgroundSFX);
            }
            if (story.waiting)
            {
                // Pause SFX until wait is over
                SFX.PauseSoundEffects();
            }
        }
        else
        {
            // Brand new game
            story = new Story("The Last Interactive Hero", gameVersion);
            story.BeginStory(startingPassage);
        }

    }

    void Start()
    {
        StartCoroutine(ScrollBottom());
        // Runs after Awake's LoadHistory, so a long restored history is trimmed before the first
        // passage shows.
        HidePassages();
        gameFlow = StartCoroutine(DisplayPassage());
    }

    private void Update()
    {
        // After each textbox animation, scroll down
        if (scrollDown)
            StartCoroutine(ScrollDown());

    }
    
    /// <summary>
    /// Resumes the current passage at story.passageIndex. Earlier segments were already put on
    /// screen by LoadHistory.
    /// </summary>
    public IEnumerator DisplayPassage()
    {
        string passageTitle;
        // A passage should never display before all player input is received
        passageTitle = story.currentPassage.passageTitle;
        yield return new WaitForSeconds(0.35f);

        // Set dynamic endings
        if (passageTitle == "401") // End sequence: two adults have completed the mission and are recovering
            story.ending = "William and Thomas could not be found anywhere.";
        else if (passageTitle == "402") // End sequence: children were found, but adults are still away
            story.ending = "It turns out that Oliver, Jack, and Harry found William and Thomas in the cave.";

        // Special Cases
        if (passageTitle == "5" && story.playerName == string.Empty)
        {
            NamePanel.SetActive(true);
            NamePanel.GetComponentInChildren<InputField>().Select();
            // Blocks until SetPlayerName accepts a name.
            yield return new WaitUntil(()=>story.playerName.Length>0);
        }
        int index = 0;
        foreach (string part in story.currentPassage.passageText)
        {
            if(index == story.passageIndex)
            {
                // Manage wait time and audio
                if (story.waiting)
                {
                    // A wait saved before the app closed resumes here. It compares against the
                    // wall clock, so time keeps passing while the app is shut.
                    yield return new WaitUntil(() => System.DateTime.Now > story.waitEnd);
                    story.waiting = false;
                    SFX.UnpauseSoundEffects();
                }
                if(gamePaused)
                {
                    yield return new WaitUntil(() => !gamePaused);
                }
                    scrollDown = true;

                // Start Animation
                    Instantiate(typingAnimation, displayWindow.transform);
                    // part.Length / 30 is whole-number division: 59 chars gives 1 + 1.2 = 2.2 s,
                    // and textSpeed 2 makes that 1.1 s.
                    float textPause = part.Length / 30 + 1.2f;    // 30 char/sec + 1.2 sec buffer
                    yield return new WaitForSeconds(textPause / textSpeed);    // Animation plays for min 1.2 seconds, then starts slowing text down

                // End Animation, finish displaying a passage segment 
                if (!CheckForSFX(part))
                    AddMessage(part);

                index++;
                // Advanced before SaveGame so a reload continues from the next segment, not this
                // one.
                story.passageIndex++;
                // Everytime passage is updated, save game
                SaveGame();

                // Manage wait time and audio
                double waitTime = CheckWait(part);
                // CheckWait returns seconds; 0 means the segment has no wait.
                if (waitTime != 0)
                {
                    story.waiting = true;
                    SFX.StartCoroutine(SFX.FadeOut(SFX.audioSource[0], "pause", 1f));  // BG to pause
                    SFX.StartCoroutine(SFX.FadeOut(SFX.audioSource[1], "pause", 1f));  // second BGF to pause
                    story.waitStart = System.DateTime.Now;
                    story.waitEnd = story.waitStart.AddSeconds(waitTime);
                    // Saved before yielding so waitEnd survives the app being closed during the
                    // wait.
                    SaveGame();
                    NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(waitTime), "The Last Interactive Hero", "Captain is ready!", Color.black, NotificationIcon.Bell);
                    yield return new WaitUntil(() => System.DateTime.Now > story.waitEnd);
                    story.waiting = false;
                    SFX.UnpauseSoundEffects();
                }
            }
            else
            {
                index++;
                continue;  
            }
        }

        scrollDown = true;

        // Passage is finished.
        DisplayButton();

        // See if player can purchase the full game
        if (story.currentPassage.passageTitle == buyFullVersionOn && story.fullVersion == false)
        {
            GameObject thanksMessage = buyPanel.transform.Find("Thankyou").gameObject;
            // Relies on the buy button being buyPanel's first child.
            Button buyButton = buyPanel.transform.GetChild(0).GetComponent<Button>();

            buyPanel.SetActive(true);

            // Insert local pricetag to button text
            string localPriceTag = store.PriceLookup();
            // Set the price string to be displayed
            buyButton.GetComponentInChildren<Text>().text = localPriceTag;

            // Add player interaction to the button
            store.FindBuyButton();

            // Wait for player to buy full game, then show already bought button, complete purchase in background:
            yield return new WaitUntil(() => story.fullVersion == true);

            thanksMessage.SetActive(true);
            buyButton.gameObject.SetActive(false);
            // Persists fullVersion so the panel is not offered again.
            SaveGame();
            yield return new WaitForSeconds(2.5f);
            buyButton.gameObject.SetActive(true);
            thanksMessage.SetActive(false);
            buyPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Also used by LoadHistory to rebuild old messages, so $name and $end are substituted the same
    /// way on replay.
    /// </summary>
    void AddMessage(string part)
    {
        // Clear loading animation
        GameObject newTypingWindow = GameObject.Find("TypingAnimation(Clone)");
        Destroy(newTypingWindow);

        // if found, replace $name from string
        string formattedValue = string.Empty;
        // Each word gets a trailing space: "Hi $name" with name "Ann" becomes "Hi Ann ".
        foreach (string item in part.Split(' '))
        {
            formattedValue += item.Replace("$name", story.playerName) + ' ';
        }

        // End Screen dynamic text
        if (story.currentPassage.passageTitle == "426")
        {
            formattedValue = formattedValue.Replace("$end", story.ending);
        }


        GameObject newPart = Instantiate(textPart, displayWindow.transform);

        // Fill in new textbox with text, size is handled by the content fitters
        Text newMessage = newPart.GetComponentInChildren<Text>();
        newMessage.text = formattedValue;

        ProcessMessage(newMessage);
        // Add to the total child objects
        activeObjects++;
    }

    /// <summary>
    /// "//" or "sizzle" anywhere, in any case, switches the font, but only "//" is removed from the
    /// text. Lines starting with ''Wait, the same prefix CheckWait reads, are shown yellow and
    /// centred.
    /// </summary>
    void ProcessMessage(Text newMessage)
    {
        // Records of conversations
        string loweredMessage = newMessage.text.ToLower();

        if (loweredMessage.Contains("//") || loweredMessage.Contains("sizzle"))
        {
            newMessage.text = newMessage.text.Replace("//", string.Empty);
            newMessage.font = Resources.Load<Font>("FONTS/BOD_I");
        }
        else if (newMessage.text.StartsWith("''Wait"))
        {
            newMessage.color = new Color32(254, 240, 0, 255);   // YELLOW
            newMessage.alignment = TextAnchor.MiddleCenter;
        }

    }

    /// <summary>
    /// Link text shows the part left of "-&gt;", right of "&lt;-", or left of "|", using the
    /// HTML-escaped arrows found in the passage data.
    /// </summary>
    void DisplayButton()
    {
        // Take care of buttons
        int numOfAnswers = story.currentPassage.passageLinks.Count;
        GameObject newButtonPanel = Instantiate(ButtonPanel, displayWindow.transform);
        for (int i = 0; i < numOfAnswers; i++)
        {
            GameObject newPanel = Instantiate(Button, newButtonPanel.transform);
            string answer = story.currentPassage.passageLinks[i];

            Text buttonText = newPanel.GetComponentInChildren<Text>(); 
        
            if (answer.Contains("-&gt;"))
            {
                buttonText.text = (answer.Split(new[] { "-&gt;" }, StringSplitOptions.None))[0];
            }
            else if (answer.Contains("&lt;-"))
            {
                buttonText.text = (answer.Split(new[] { "&lt;-" }, StringSplitOptions.None))[1];
            }
            else if (answer.Contains("|"))
            {
                buttonText.text = answer.Split('|')[0];
            }
            else
            {
                buttonText.text = answer;
            }

            AdjustButtonHeight(newPanel, buttonText);
        }
            SaveGame();
        AddButtonListener(newButtonPanel);
    }

    /// <summary>
    /// Replays a past choice with no listeners and highlights the chosen index. It counts as one
    /// object for HidePassages, however many answers it holds.
    /// </summary>
    void DisplayAnswers(Passage passage, int choice)
    {
        // Take care of buttons
        int numOfAnswers = passage.passageLinks.Count;
        GameObject newAnswerPanel = Instantiate(AnswerPanel, displayWindow.transform);

        for (int i = 0; i < numOfAnswers; i++)
        {
            GameObject newAnswer = Instantiate(Answer, newAnswerPanel.transform);

            // Highlight previously chosen button
            if (i == choice)
                newAnswer.GetComponent<Image>().color = new Color32(0, 195, 27, 100);

            string answer = passage.passageLinks[i];
            Text buttonText = newAnswer.GetComponentInChildren<Text>(); 

            if (answer.Contains("-&gt;"))
            {
                buttonText.text = (answer.Split(new[] { "-&gt;" }, StringSplitOptions.None))[0];
            }
            else if (answer.Contains("&lt;-"))
            {
                buttonText.text = (answer.Split(new[] { "&lt;-" }, StringSplitOptions.None))[1];
            }
            else if (answer.Contains("|"))
            {
                buttonText.text = answer.Split('|')[0];
            }
            else
            {
                buttonText.text = answer;
            }


            AdjustButtonHeight(newAnswer, buttonText);
        }
        activeObjects++;
    }

    /// <summary>
    /// Only grows the height to 75 for text over 35 chars. It never shrinks and keeps the width.
    /// </summary>
    void AdjustButtonHeight(GameObject button, Text buttonText)
    {
        // Manage sizing of Button
        RectTransform rt = button.GetComponent<RectTransform>();
        float width = rt.sizeDelta.x;
        if(buttonText.text.Length > 35)
        {
            rt.sizeDelta = new Vector2(width, 75);
        }
    }

    /// <summary>
    /// Assumes every child of the panel is a choice Button in link order.
    /// </summary>
    void AddButtonListener( GameObject buttonPanel)
    {
        // Number of buttons are dynamic
        int childrenCount = buttonPanel.transform.childCount;
        for (int i = 0; i < childrenCount; i++)
        {
            // Manage choice buttons
            Button button = buttonPanel.GetComponentsInChildren<Button>()[i];
            buttons.Add(i, button);
            buttons[i].onClick.AddListener(() => ButtonCallBack(button));
        }
    }
     
    /// <summary>
    /// history.Add and passageIndex reset must run before JumpToPassage replaces currentPassage.
    /// </summary>
    public void ButtonCallBack( Button buttonPressed)
    {
        story.history.Add(story.currentPassage.passageTitle);
        story.passageIndex = 0;
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttonPressed == buttons[i])
            {
                DisplayAnswers(story.currentPassage, i);
                story.JumpToPassage(i);
            }
        }
        // Save any new audio for this future passage
        for (int i = 0; i < 3; i++)
        {
            // By now currentPassage is the new passage, so looping clips are recorded against it
            // for CheckPassageBackground.
            if(SFX.audioSource[i].loop)
                story.passageDict[story.currentPassage.passageTitle].backgroundSFX[i].name = SFX.audioSource[i].clip.name;
        }
        SaveGame();
        SFX.audioSource[0].PlayOneShot(SFX.beep);   // Button choice beep noise
        HidePassages();
        // Emptied so the next panel's keys can start again at 0.
        buttons.Clear();
        Destroy(GameObject.Find("ButtonPanel(Clone)"));
        // If game is over, mute and unloop the bg sounds, play losing sound and regular sound done with it.
        if (story.gameOver)
        {
            // Restores the looping background recorded for the passage just entered, then clears
            // the game-over state set by CheckForSFX.
            CheckPassageBackground(story.currentPassage.passageTitle);
            ButtonAnimation.SetBool("GameOver", false);
            story.gameOver = false;
        }

        gameFlow = StartCoroutine(DisplayPassage());
    }
    
    #region Passage Animations

    /// <summary>
    /// Accepts 1 to 24 characters. Anything else is ignored, the panel stays open, and
    /// DisplayPassage keeps waiting.
    /// </summary>
    public void SetPlayerName(string input)
    {
        // Save Player's name
        if (input != string.Empty && input.Length < 25)
        {
            story.playerName = input;
            NamePanel.GetComponentInChildren<InputField>().text = string.Empty;
            NamePanel.SetActive(false);
            GameObject.Find("MenuButton").GetComponent<Button>().interactable = true;
            
        }
    }

    /// <summary>
    /// Returns seconds. Each word that parses as an int replaces the value, so the last number
    /// wins, and failed parses are ignored. "minute" is checked before "hour", and a line with
    /// neither counts as minutes: "''Wait 6 hours" gives 6 × 60 × 60 = 21600.
    /// </summary>
    double CheckWait(string part)
    {
        double waitMin = 0;
        // Check is for Text waits that require the gamemanager to wait between passages
        if (part.StartsWith(@"''Wait"))
        {
            // WAIT stops the story for an availability within story text. {Wait 6 hours}
            foreach (var item in part.Split(' '))
            {
                try
                {
                    waitMin = int.Parse(item);

                    if (part.Contains("minute"))
                        waitMin *= 1;
                    else if (part.Contains("hour"))
                        waitMin *= 60;
                }
                catch { };
            }

            // Player continues after time delay
        }

        return waitMin * 60;
    }

    /// <summary>
    /// Expects "{SFX.Start} channel clip mode fade" or "{SFX.End} channel fade". A channel of "c2"
    /// or "c3" picks source 1 or 2; anything else picks source 0. Returning true keeps the line off
    /// screen.
    /// </summary>
    public bool CheckForSFX(string screenText)
    {
        // Check is for Audio text, which calls the AudioControl class to control the player's experience concerning audio
        if (screenText.StartsWith(@"{SFX.Start}"))
        {
            string[] SFXCall = screenText.Split(' ');
            AudioSource audioSource = SFX.audioSource[0];
            if (SFXCall[1].Trim() == "c2")
            {
                audioSource = SFX.audioSource[1];
            }
            else if (SFXCall[1].Trim() == "c3")
            {
                audioSource = SFX.audioSource[2];
            }
            string audioHash = SFXCall[2].Trim();
            string mode = SFXCall[3].Trim();
            float fadeTime = float.Parse(SFXCall[4].Trim());
            GameObject loadingScreen = GameObject.Find("TypingAnimation(Clone)");
            Destroy(loadingScreen);
            SFX.PlaySoundEffect(audioSource, audioHash, mode, fadeTime);
            return true;
        }
        else if (screenText.StartsWith(@"{SFX.End}"))
        {
            string[] SFXCall = screenText.Split(' ');
            AudioSource audioSource = SFX.audioSource[0];
            if (SFXCall[1].Trim() == "c2") // channel 2
            {
                audioSource = SFX.audioSource[1];
            }
            else if (SFXCall[1].Trim() == "c3") // channel 3
            {
                audioSource = SFX.audioSource[2];
            }
            float fadeTime = float.Parse(SFXCall[2].Trim());
            SFX.StartCoroutine(SFX.FadeOut(audioSource, "stop", fadeTime));
            GameObject loadingScreen = GameObject.Find("TypingAnimation(Clone)");
            Destroy(loadingScreen);
            story.playerName = string.Empty;    // Ending screen names player, mark to fill in later: $name will appear in string on final passage
            return true;
        }
        else if (screenText.ToLower().Contains(@"signal lost"))
        {
            // losing sound
            SFX.StopSoundEffects(2);
            // Returns false so the line is still shown; gameOver is consumed by the next
            // ButtonCallBack.
            SFX.audioSource[0].PlayOneShot(SFX.gameLost);
            ButtonAnimation.SetBool("GameOver", true);
            story.gameOver = true;
            return false;
        }

        return false;
    }

    /// <summary>
    /// Above 60 counted objects, hides the oldest until 30 remain. At 61, for example, it hides 31
    /// children and moves activeChildIndex forward past them.
    /// </summary>
    void HidePassages()
    {
        // All conversations are tracked as individual objects in scene. Once there are > x displayed, start hiding the oldest ones. Reappear later;
        if (activeObjects > 60)
        {
            while (activeObjects > 30)
            {
                displayWindow.transform.GetChild(activeChildIndex).gameObject.SetActive(false);
                activeObjects--;
                activeChildIndex++;
            }
            passageWillReveal = true;

        }
    }

    /// <summary>
    /// Runs only when scrolled to the top (value 1) and no ScrollUp is running. It brings back up
    /// to 10 hidden children, newest first, and any exception is swallowed.
    /// </summary>
    public void RevealPassages()
    {
        float adjustedY = 0;
        try
        {
            if (scrollElem.verticalScrollbar.value == 1 && passageWillReveal)
            {
                // Display 10 objects at a time back into the scene
                for (int i = 0; i < 10 && activeChildIndex > 0; i++)
                {
                GameObject revealingWindow = displayWindow.transform.GetChild(activeChildIndex - 1).gameObject;
                if (!revealingWindow.activeInHierarchy)
                    {
                        adjustedY += displayWindow.transform.GetChild(activeChildIndex - 1).gameObject.GetComponent<RectTransform>().sizeDelta.y + 45;  // Add the size of the passage + prefab spacing. 
                        revealingWindow.SetActive(true);
                        activeChildIndex--;
                        activeObjects++;
                    }
                }
                StartCoroutine(ScrollUp(adjustedY));
            }
            
        }
        catch {  }
    }

    IEnumerator ScrollUp(float newHeight)
    {
        float contentHeight = displayWindow.GetComponent<RectTransform>().sizeDelta.y;
        // The step shrinks as content grows past the 740 view: 1480 gives 0.01 and 2960 gives
        // about 0.0033.
        float scrollSpeed = 0.01f / ((contentHeight - 740)/740);

        RectTransform rt = displayWindow.GetComponent<RectTransform>();
        passageWillReveal = false;    // Prevents Coroutine from running twice at the same time
        yield return new WaitForSeconds(0.0001f);

        // Offsets content by the revealed height so the view stays where it was, then scrolls
        // until y falls below 90% of that height.
        rt.localPosition = new Vector2(0, newHeight);

        while (rt.localPosition.y > newHeight - (newHeight/10))
        {
            Canvas.ForceUpdateCanvases();
            scrollElem.verticalScrollbar.value = scrollElem.verticalScrollbar.value + scrollSpeed;
            yield return new WaitForSeconds(0.005f);
            Canvas.ForceUpdateCanvases();
        }

        passageWillReveal = true;
    }

    /// <summary>
    /// Update starts one of these every frame while scrollDown is set, so several can run until one
    /// reaches the bottom and clears the flag. Content 2220 gives a step of 0.03 / 2 = 0.015.
    /// </summary>
    IEnumerator ScrollDown()
    {
        float contentHeight = displayWindow.GetComponent<RectTransform>().sizeDelta.y;
        float scrollSpeed = 0.03f / ((contentHeight - 740) / 740);

        while (scrollElem.verticalScrollbar.value > 0)
        {
            Canvas.ForceUpdateCanvases();
            scrollElem.verticalScrollbar.value = scrollElem.verticalScrollbar.value - scrollSpeed;
            yield return new WaitForSeconds(0.02f);
            Canvas.ForceUpdateCanvases();
        }

        yield return new WaitForSeconds(0.025f);
        scrollDown = false;
    }

    /// <summary>
    /// The short delay lets layout from the restored history settle before jumping to the bottom.
    /// </summary>
    IEnumerator ScrollBottom()
    {
        Canvas.ForceUpdateCanvases();
        yield return new WaitForSeconds(0.01f);
        scrollElem.verticalScrollbar.value = 0;
        Canvas.ForceUpdateCanvases();
    }

    #endregion

    #region Save/Load/Restart

    /// <summary>
    /// Stops gameFlow before resetting the story, and saves before reloading so the new scene's
    /// LoadGame starts at INTRO. fullVersion and passagesVisited are kept.
    /// </summary>
    public void RestartGame()
    {
        if(NamePanel.activeSelf)
        {
            NamePanel.SetActive(false);
        }
        else if(buyPanel.activeSelf)
        {
            buyPanel.SetActive(false);
        }
        // Back to intro
        SFX.StopSoundEffects(1);
        SFX.audioSource[0].clip = null;
        SFX.audioSource[1].clip = null;
        SFX.audioSource[2].clip = null;
        buttons.Clear();
        StopCoroutine(gameFlow);
        story.currentPassage = story.passageDict["INTRO"];
        story.history.Clear();
        story.passageIndex = 0;
        story.playerName = string.Empty;
        story.ending = string.Empty;
        story.waiting = false;
        SaveGame();
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
    }
    
    /// <summary>
    /// FileMode.Create overwrites the previous save. Only the passage title is stored as the
    /// position, and LoadGame maps it back through passageDict.
    /// </summary>
    public void SaveGame()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/savegame.dat", FileMode.Create);
 
        story.savedPassage = story.currentPassage.passageTitle;
        // Save BG and BGF sound effects
        SFX.LogSoundEffects(story.backgroundSFX);
        story.textSpeed = this.textSpeed;
        bf.Serialize(file, story);
        file.Close();
    }

    public bool LoadGame()
    {
        if (File.Exists(Application.persistentDataPath + "/savegame.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/savegame.dat", FileMode.Open);

            // On failure false is returned and story keeps its previous value; finally still
            // closes the file.
            try
            {
                story = (Story)bf.Deserialize(file);
            }
            catch
            {
                // A corrupt or incompatible save starts a new game
                return false;
            }
            finally
            {
                file.Close();
            }
            // Check version and re-import Twine dictionary
            if(story.version != gameVersion)
            {
                story.passageDict = story.LoadTwinePassages("The Last Interactive Hero", story.passageDict);
                story.version = gameVersion;

            }
            // Throws if savedPassage is not a key of passageDict.
            story.currentPassage = story.passageDict[story.savedPassage];
            textSpeed = story.textSpeed;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the screen from history. {SFX lines are skipped because they never showed text, and
    /// the current passage stops at passageIndex so DisplayPassage shows the rest.
    /// </summary>
    void LoadHistory()
    {
        foreach (string visitedPassage in story.history)
        {
            foreach (string part in story.passageDict[visitedPassage].passageText)
            {
                if (!part.StartsWith(@"{SFX"))
                {
                    AddMessage(part);
                }
            }
            DisplayAnswers(story.passageDict[visitedPassage], story.passageDict[visitedPassage].linkSelected);
        }

        // Load partial current passage
        int index = 0;
        foreach (string part in story.currentPassage.passageText)
        {
            if (!part.StartsWith(@"{SFX") && index < story.passageIndex)
            {
                AddMessage(part);
            }
            index++;
        }
    }

    /// <summary>
    /// Restarts, on loop, each of the three channels whose recorded clip name is known to
    /// sfxDictionary.
    /// </summary>
    void CheckPassageBackground(string passageTitle)
    {
        // Is there an sfx channel that needs to play for a specific passage?
        for (int index = 0; index < 3; index++)
        {
            if (story.passageDict[passageTitle].backgroundSFX[index].name != null && 
                SFX.sfxDictionary.ContainsKey(story.passageDict[passageTitle].backgroundSFX[index].name))
            {
                SFX.audioSource[index].clip = SFX.sfxDictionary[story.passageDict[passageTitle].backgroundSFX[index].name];
                SFX.audioSource[index].Play();
                SFX.audioSource[index].loop = true;
            }
        }
    }

    #endregion

}
