// The screen as text, on standard output: new messages in the story window, the answers with the chosen one marked,
// a panel's texts when it opens, then the buttons a touch could reach, numbered. The player's lines are the touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Screen
{
    HashSet<GameObject> shown = new HashSet<GameObject>();
    List<Button> reachable = new List<Button>();
    GameObject top;   // the panel that covers the story, if any
    GameManager gm;
    bool gameOver;

    public void Draw()
    {
        GameObject intro = GameObject.Find("Intro");
        if (intro != null && intro.GetComponent<VideoPlayer>().isPlaying && shown.Add(intro))
            Console.WriteLine("(intro video)");
        GameObject managerObject = GameObject.Find("GameManager");
        if (managerObject == null)
            return;
        gm = managerObject.GetComponent<GameManager>();
        MainMenuControl menu = GameObject.Find("MainMenu").GetComponent<MainMenuControl>();

        Transform window = gm.displayWindow.transform;
        for (int i = 0; i < window.childCount; i++)
        {
            // Hidden old messages are shown again when scrolling up brings them back
            GameObject item = window.GetChild(i).gameObject;
            if (!item.activeSelf)
                shown.Remove(item);
            else if (shown.Add(item))
                ShowItem(item);
        }
        bool over = gm.ButtonAnimation.GetBool("GameOver");
        if (over && !gameOver)
            Console.WriteLine("*** GAME OVER ***");
        gameOver = over;

        // What covers the story, top-most first, as Unity's raycasts would find it
        GameObject thanks = gm.buyPanel.transform.Find("Thankyou").gameObject;
        GameObject[] panels = { menu.areYouSure, menu.settingsPanel, menu.creditsPanel, menu.menuPanel, gm.buyPanel, gm.NamePanel, thanks };
        top = null;
        foreach (GameObject panel in panels)
        {
            bool visible = panel.activeInHierarchy && (panel != menu.menuPanel || menu.menuAnimation.GetBool("menuOpen"));
            if (!visible)
                shown.Remove(panel);
            else if (shown.Add(panel))
                ShowPanel(panel);
            if (visible && top == null && panel != thanks)
                top = panel;
        }

        GameObject choices = GameObject.Find("ButtonPanel(Clone)");
        Button[] touchable = top != null ? top.GetComponentsInChildren<Button>() : choices != null ? choices.GetComponentsInChildren<Button>() : new Button[0];
        List<Button> now = touchable.Append(menu.menuButton).Where(b => b.interactable && b.gameObject.activeInHierarchy).ToList();
        if (!now.SequenceEqual(reachable))
        {
            reachable = now;
            for (int i = 0; i < now.Count; i++)
                Console.WriteLine("  [" + (i + 1) + "] " + now[i].GetComponentInChildren<Text>().text);
        }
    }

    void ShowItem(GameObject item)
    {
        if (item.name == "AnswerPanel(Clone)")
        {
            foreach (Image answer in item.GetComponentsInChildren<Image>())
                Console.WriteLine((answer.color.a > 0 ? "  (x) " : "  ( ) ") + answer.GetComponentInChildren<Text>().text);
        }
        else if (item.name == "TextPart(Clone)")
        {
            Console.WriteLine(item.GetComponentInChildren<Text>().text);
        }
    }

    void ShowPanel(GameObject panel)
    {
        foreach (Text text in panel.GetComponentsInChildren<Text>())
        {
            if (text.gameObject.activeInHierarchy && text.transform.parent.GetComponent<Button>() == null)
                Console.WriteLine("| " + text.text.Replace('\n', ' '));
        }
        foreach (Slider slider in panel.GetComponentsInChildren<Slider>())
            Console.WriteLine("| " + slider.gameObject.name + " " + slider.value.ToString(CultureInfo.InvariantCulture));
    }

    // A number touches that button; `speed`, `sfx` and `music` move the open panel's sliders; `up` scrolls to the top;
    // while the name panel is open, other text is typed into its field
    public void Handle(string line)
    {
        int number;
        float value;
        string[] words = line.Split(' ');
        Slider slider = top == null || words.Length != 2 ? null : top.GetComponentsInChildren<Slider>().FirstOrDefault(s => s.gameObject.name == words[0]);
        if (gm != null && line == "up")
        {
            gm.scrollElem.verticalScrollbar.value = 1;
        }
        else if (int.TryParse(line, out number) && number > 0 && number <= reachable.Count)
        {
            reachable[number - 1].onClick.Invoke();
        }
        else if (slider != null && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            slider.value = value;
        }
        else if (top != null && top == gm.NamePanel)
        {
            InputField field = top.GetComponentInChildren<InputField>();
            field.text = line;
            field.onEndEdit.Invoke(line);
        }
    }
}
