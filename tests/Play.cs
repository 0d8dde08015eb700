/*
 * Steps the game for the tests without real time: Boot resets the store and payment switches and
 * starts the scenes on a data folder, and the stepping helpers call Engine.Frame directly,
 * counting 60 frames per second. Saves live as savegame.dat in that folder and go through
 * BinaryFormatter, so a test can craft one with SavedAt before starting or inspect one afterwards.
 * Lookups go by object name, and clicks invoke a button's onClick listeners directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Runs the game through the player's scene code, stepping frames without sleeping
static class Play
{
    /// <summary>
    /// Null until the game scene has made its GameManager, which Start waits for.
    /// </summary>
    public static GameManager GM
    {
        get
        {
            GameObject found = GameObject.Find("GameManager");
            return found == null ? null : found.GetComponent<GameManager>();
        }
    }

    public static MainMenuControl Menu { get { return GameObject.Find("MainMenu").GetComponent<MainMenuControl>(); } }

    // A new program run on a data folder (a new one if none is given)
    public static string Boot(string dataPath = null)
    {
        dataPath = dataPath ?? Directory.CreateTempSubdirectory().FullName;
        // Both are static and would otherwise carry a previous test's store and approval into this
        // run.
        Purchaser.m_StoreController = null;
        UnityPurchasing.approvePayments = false;
        Scenes.Start(dataPath);
        return dataPath;
    }

    // Boots and steps until the game scene is up
    public static string Start(string dataPath = null)
    {
        dataPath = Boot(dataPath);
        Until(() => GM != null);
        return dataPath;
    }

    // A save that stands at the start of a passage, as one the game wrote on reaching it
    public static string SavedAt(string passage, Action<Story> change = null)
    {
        Story story = new Story("The Last Interactive Hero", "1.3.5");
        story.BeginStory(passage);
        story.savedPassage = passage;
        story.playerName = "Ana";
        if (change != null)
            change(story);
        string dataPath = Directory.CreateTempSubdirectory().FullName;
        Write(dataPath, story);
        return dataPath;
    }

    public static void Write(string dataPath, Story story)
    {
        using (FileStream file = File.Create(dataPath + "/savegame.dat"))
            new BinaryFormatter().Serialize(file, story);
    }

    public static Story Saved(string dataPath)
    {
        using (FileStream file = File.OpenRead(dataPath + "/savegame.dat"))
            return (Story)new BinaryFormatter().Deserialize(file);
    }

    public static void Until(Func<bool> done, float seconds = 60)
    {
        for (int frame = 0; !done(); frame++)
        {
            // The limit counts frames at 60 a second: the default 60 seconds allows 3600 frames,
            // and 3 seconds allows 180.
            Assert.True(frame < seconds * 60, "timed out");
            Engine.Frame();
        }
    }

    public static void Frames(float seconds)
    {
        for (int frame = 0; frame < seconds * 60; frame++)
            Engine.Frame();
    }

    public static List<string> Messages()
    {
        // Only texts whose parent is a TextPart clone count as messages, trimmed of surrounding
        // white space.
        return GM.displayWindow.GetComponentsInChildren<Text>().Where(t => t.transform.parent.gameObject.name == "TextPart(Clone)").Select(t => t.text.Trim()).ToList();
    }

    public static Button[] Choices()
    {
        GameObject panel = GameObject.Find("ButtonPanel(Clone)");
        return panel == null ? new Button[0] : panel.GetComponentsInChildren<Button>();
    }

    public static void Answer(int choice)
    {
        // Steps frames until that many answers are shown, then invokes the chosen one's listeners.
        Until(() => Choices().Length > choice);
        Choices()[choice].onClick.Invoke();
    }

    public static void Click(string name) { GameObject.Find(name).GetComponent<Button>().onClick.Invoke(); }

    // What the program printed while it ran
    public static string Output(Action run)
    {
        TextWriter output = Console.Out, error = Console.Error;
        StringWriter seen = new StringWriter();
        Console.SetOut(seen);
        Console.SetError(seen);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        return seen.ToString();
    }
}
