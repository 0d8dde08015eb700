/*
 * Plays each job of the game end to end through Play: a test boots on a fresh folder or on a save
 * prepared with SavedAt, steps frames, clicks buttons or fills fields as a player would, and
 * asserts on the shown messages, the answers, the sound channels, printed output and the save read
 * back with Play.Saved. Every test boots again instead of reusing another's scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// One test a job, each played through the player's scene code
public class JobTests
{
    [Fact]
    public void IntroStartsAnalyticsPlaysTheVideoThenTheGameShowsIntroAndItsAnswers()
    {
        // Static, so it is cleared first; the check below then proves this boot started analytics.
        GameAnalytics.initialized = false;
        Play.Boot();
        // At 60 frames a second this stays in the intro scene: the video plays and no GameManager
        // exists yet.
        Play.Frames(5.9f);
        Assert.True(GameAnalytics.initialized);
        Assert.True(GameObject.Find("Intro").GetComponent<VideoPlayer>().isPlaying);
        Assert.Null(Play.GM);

        // About 12 more frames must reach build index 1, pinning the switch to the game scene near
        // 6 seconds after boot.
        Play.Frames(0.2f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Play.Until(() => Play.Choices().Length > 0);
        Assert.Equal("Hello? Is anyone receiving this?", Play.Messages()[0]);
        Assert.Equal(new[] { "I hear you, Captain.", "Who is this?" }, Play.Choices().Select(b => b.GetComponentInChildren<Text>().text));
    }

    [Fact]
    public void NewGameTypesEachMessageThenShowsTheAnswers()
    {
        Play.Start();
        List<string> seen = new List<string>();
        GameObject typing = null;
        while (Play.Choices().Length == 0)
        {
            Engine.Frame();
            List<string> messages = Play.Messages();
            // A message is recorded once, when the shown count first exceeds the non-... entries;
            // ... is added each time a different typing animation object appears.
            if (messages.Count > seen.Count(s => s != "..."))
                seen.Add(messages.Last());
            GameObject now = GameObject.Find("TypingAnimation(Clone)");
            if (now != null && now != typing)
                seen.Add("...");
            typing = now;
        }
        // Two typing animations come before the first message and one before each later one.
        Assert.Equal(new[] { "...", "...", "Hello? Is anyone receiving this?", "...", "This is Captain Reyes of the rescue boat Tern.", "...",
            "Two of our divers, William and Thomas, went into the sea caves at dawn." }, seen);
        Assert.Equal(8, Play.GM.story.passageDict.Count);
    }

    [Fact]
    public void AnswerIsKeptMarkedJumpsBeepsAndSaves()
    {
        // Both answers in the story format's other link forms: target<-text and text|target
        string data = Play.Start(Play.SavedAt("INTRO", story => story.passageDict["INTRO"].passageLinks = new List<string> { "5&lt;-I hear you.", "Who is this?|5" }));
        Play.Until(() => Play.Choices().Length > 0);
        Assert.Equal(new[] { "I hear you.", "Who is this?" }, Play.Choices().Select(b => b.GetComponentInChildren<Text>().text));
        Assert.Contains("(sound: beep)", Play.Output(() => Play.Answer(1)));
        // In child order the kept panel's images have alpha 0 and 100/255, about 0.39.
        Assert.Equal(new[] { 0, 100 / 255f }, GameObject.Find("AnswerPanel(Clone)").GetComponentsInChildren<Image>().Select(a => a.color.a));
        Assert.Equal("5", Play.GM.story.currentPassage.passageTitle);
        // The save already lists INTRO as history and 5 as the place to resume.
        Story saved = Play.Saved(data);
        Assert.Equal(new[] { "INTRO" }, saved.history);
        Assert.Equal("5", saved.savedPassage);
        Assert.Equal(new[] { "I hear you.", "Who is this?" }, GameObject.Find("AnswerPanel(Clone)").GetComponentsInChildren<Text>().Select(t => t.text));
    }

    [Fact]
    public void NamePanelRefusesEmptyAndLongNamesAndTheNameShowsInPlaceOfDollarName()
    {
        Play.Start();
        Play.Answer(0);
        Play.Until(() => Play.GM.NamePanel.activeSelf);
        InputField field = Play.GM.NamePanel.GetComponentInChildren<InputField>();
        // An empty name and one of 25 characters are each refused: three seconds later the panel
        // is still open with no fourth message.
        foreach (string refused in new[] { string.Empty, new string('x', 25) })
        {
            field.onEndEdit.Invoke(refused);
            Play.Frames(3);
            Assert.True(Play.GM.NamePanel.activeSelf);
            Assert.Equal(3, Play.Messages().Count);
        }
        // A valid name closes the panel within the call, before any frame runs.
        field.onEndEdit.Invoke("Ana");
        Assert.False(Play.GM.NamePanel.activeSelf);
        Play.Until(() => Play.Messages().Count == 4);
        Assert.Equal("Good. Thank you, Ana.", Play.Messages()[3]);
    }

    [Fact]
    public void WaitStopsTheStoryInRealTimePausesSoundsNotifiesAndOutlastsARestart()
    {
        string data = Play.SavedAt("ridge", story =>
        {
            // Index 2 puts the two-hour wait after the passage's own one-minute wait, which is met
            // first.
            story.passageDict["ridge"].passageText.Insert(2, "''Wait 2 hours''");
            story.backgroundSFX[0] = new AudioTrack { name = "static", volume = 1, looping = true };
        });
        string output = Play.Output(() => Play.Start(data));
        AudioSource channel = Play.GM.SFX.audioSource[0];
        output += Play.Output(() => Play.Until(() => Play.GM.story.waiting));
        Play.Frames(3);
        // The one-minute wait schedules a notification, spans exactly 60 seconds and silences the
        // looping static channel.
        Assert.Contains("notification in 00:01:00", output);
        Assert.Equal(60, (Play.GM.story.waitEnd - Play.GM.story.waitStart).TotalSeconds);
        Assert.False(channel.isPlaying);
        Assert.Equal("''Wait 1 minute''", Play.Messages().Last());

        // Starting again on the same folder comes back still waiting at the same line.
        Play.Start(data);
        Play.Frames(3);
        Assert.True(Play.GM.story.waiting);
        Assert.Equal("''Wait 1 minute''", Play.Messages().Last());

        // Moving the end to now ends the wait; static plays again and the story reaches the
        // inserted wait of 7200 seconds.
        Play.GM.story.waitEnd = DateTime.Now;
        Play.Until(() => !Play.GM.story.waiting);
        Assert.True(Play.GM.SFX.audioSource[0].isPlaying);
        Play.Until(() => Play.GM.story.waiting);
        Assert.Equal(7200, (Play.GM.story.waitEnd - Play.GM.story.waitStart).TotalSeconds);
    }

    [Fact]
    public void SoundCuesPlayOnTheirChannelsAndSignalLostEndsTheGameUntilTheNextAnswer()
    {
        Play.Start();
        AudioSource[] channels = Play.GM.SFX.audioSource;
        Play.Answer(0);
        Play.Until(() => Play.GM.NamePanel.activeSelf);
        Play.GM.SetPlayerName("Ana");
        Play.Answer(0);
        // After the first answer, the name and another first answer, channels 0 and 1 loop static
        // and engine.
        Assert.Equal(new[] { "static", "engine" }, channels.Take(2).Where(c => c.isPlaying && c.loop).Select(c => c.clip.name));

        Assert.Contains("(sound: gameLost)", Play.Output(() => Play.Until(() => Play.GM.story.gameOver)));
        Assert.True(Play.GM.ButtonAnimation.GetBool("GameOver"));
        // About 2.1 seconds after game over no channel plays or loops.
        Play.Frames(2.1f);
        Assert.DoesNotContain(channels, c => c.isPlaying || c.loop);

        // Any answer after game over clears both flags and restarts static on channel 0 at once.
        Play.Answer(0);
        Assert.False(Play.GM.story.gameOver || Play.GM.ButtonAnimation.GetBool("GameOver"));
        Assert.True(channels[0].isPlaying && channels[0].loop && channels[0].clip.name == "static");

        Play.Answer(1);
        Play.Until(() => Play.GM.story.waiting);
        Play.Frames(1.1f);
        // Cutting the second answer's wait short makes channel 1 drop its loop and stop; the next
        // answer starts theme on channel 2.
        Play.GM.story.waitEnd = DateTime.Now;
        Play.Until(() => !channels[1].loop);
        Assert.False(channels[1].isPlaying);
        Play.Answer(0);
        Play.Until(() => channels[2].isPlaying && channels[2].clip.name == "theme");
    }

    [Fact]
    public void ASecondStartReplaysTheHistoryAndGoesOnWhereItStopped()
    {
        string data = Play.Start();
        Play.Answer(1);
        Play.Until(() => Play.GM.NamePanel.activeSelf);
        Play.GM.SetPlayerName("Ana");
        Play.Until(() => Play.Messages().Count == 4);
        List<string> before = Play.Messages();

        // The second start shows every earlier message again with the answer alphas restored, then
        // goes on to a fifth.
        Play.Start(data);
        Assert.Equal(before, Play.Messages());
        Assert.Equal(new[] { 0, 100 / 255f }, GameObject.Find("AnswerPanel(Clone)").GetComponentsInChildren<Image>().Select(a => a.color.a));
        Play.Until(() => Play.Messages().Count == 5);
        Assert.Equal("Captain's log: radio contact with Ana.", Play.Messages()[4]);

        Story older = Play.Saved(data);
        // A save stamped 1.0 still loads, comes back as 1.3.5 and play goes on.
        older.version = "1.0";
        Play.Write(data, older);
        Play.Start(data);
        Assert.Equal("1.3.5", Play.GM.story.version);
        Play.Until(() => Play.Messages().Count == 6);

        // A corrupt save starts a new game and is written over
        File.WriteAllText(data + "/savegame.dat", "not a save");
        Play.Start(data);
        Assert.Equal("INTRO", Play.GM.story.currentPassage.passageTitle);
        Play.Until(() => Play.Messages().Count == 1);
        Assert.Equal("INTRO", Play.Saved(data).savedPassage);
    }

    [Fact]
    public void MenuPausesTheGameShowsSettingsAndBackSavesTheVolumes()
    {
        string data = Play.Start();
        Play.Until(() => Play.Messages().Count == 1);
        MainMenuControl menu = Play.Menu;
        // Run inside Output because OpenURL and the sounds print to the console.
        string output = Play.Output(() =>
        {
            Play.Click("MenuButton");
            Play.Frames(5);
            // Five seconds into the pause only one more message has appeared and channel 0 is
            // silent.
            Assert.True(Play.GM.gamePaused);
            Assert.Equal(2, Play.Messages().Count);
            Assert.False(Play.GM.SFX.audioSource[0].isPlaying);

            Play.Click("SettingsButton");
            Assert.Equal("GAME COMPLETION\n1/8", menu.settingsPanel.transform.Find("GameCompletion").GetComponent<Text>().text);
            // Setting the sliders fires their listeners: speed 3 becomes textSpeed, and the saved
            // volumes take the SFX value for the first two tracks and the music value for the
            // third.
            menu.speedSlider.value = 3;
            menu.SFXSlider.value = 0.5f;
            menu.musicSlider.value = 0.25f;
            Play.Click("BackButton");
            Play.Click("CreditsButton");
            Assert.True(menu.creditsPanel.activeSelf);
            Play.Click("BackButton");
            Play.Click("FeedbackButton");
            Play.Click("PrivacyButton");
            // The second MenuButton closes the menu, unpausing the game and the static loop.
            Play.Click("MenuButton");
        });
        Assert.Equal(3, Play.GM.textSpeed);
        Assert.Equal(new[] { 0.5f, 0.5f, 0.25f }, Play.Saved(data).backgroundSFX.Select(t => t.volume));
        Assert.Contains("open mailto:feedback@studio.example", output);
        Assert.Contains("open https://www.studio.example/the-last-interactive-hero-privacy-policy/", output);
        Assert.False(Play.GM.gamePaused);
        Assert.True(Play.GM.SFX.audioSource[0].isPlaying);
        Play.Until(() => Play.Messages().Count == 3);
    }

    [Fact]
    public void ResetAsksFirstThenGoesBackToIntroWithAnEmptyHistory()
    {
        string data = Play.Start();
        Play.Answer(0);
        GameManager before = Play.GM;
        Play.Click("MenuButton");
        // The first Reset is answered No, which hides the question; the second is answered Yes.
        Play.Click("ResetButton");
        Play.Click("NoButton");
        Assert.False(Play.Menu.areYouSure.activeSelf);
        Play.Click("ResetButton");
        Assert.True(Play.Menu.areYouSure.activeSelf);
        Play.Click("YesButton");
        Play.Frames(0.1f);
        // before was not null when taken, so this passes only if the engine Object's == counts the
        // destroyed manager as null.
        Assert.True(before == null);
        Assert.Equal("INTRO", Play.GM.story.currentPassage.passageTitle);
        Assert.Empty(Play.GM.story.history);
        Assert.Empty(Play.Saved(data).history);
        Play.Until(() => Play.Messages().Count == 1);
    }

    [Fact]
    public void FullVersionIsOfferedRefusedUnpaidAndUnlockedWhenPaid()
    {
        string data = Play.Start(Play.SavedAt("666"));
        GameObject buyPanel = Play.GM.buyPanel;
        Play.Until(() => buyPanel.activeSelf);
        string price = Purchaser.m_StoreController.products.WithID(Purchaser.kProductIDUnlockGame).metadata.localizedPriceString;
        Assert.Equal(price, buyPanel.transform.GetChild(0).GetComponentInChildren<Text>().text);
        // Payments start unapproved on each boot, so Buy is declined and Restore is refused,
        // leaving the panel up and the game locked.
        string output = Play.Output(() =>
        {
            Play.Click("BuyButton");
            Play.Click("RestoreButton");
            Play.Frames(3);
        });
        Assert.Contains("PaymentDeclined", output);
        Assert.Contains("Not supported on this platform", output);
        Assert.True(buyPanel.activeSelf);
        Assert.False(Play.GM.story.fullVersion);

        // Once approved, buying shows the thank-you part, saves fullVersion, then closes the
        // panel.
        UnityPurchasing.approvePayments = true;
        Play.Click("BuyButton");
        Play.Until(() => buyPanel.transform.Find("Thankyou").gameObject.activeSelf);
        Assert.True(Play.Saved(data).fullVersion);
        Play.Until(() => !buyPanel.activeSelf);
    }

    [Fact]
    public void LongHistoryHidesTheOldestAndScrollingUpBringsThemBack()
    {
        // Sixteen extra INTRO entries make the history long enough that only 30 children of the
        // display window start active.
        Play.Start(Play.SavedAt("INTRO", story => story.history.AddRange(Enumerable.Repeat("INTRO", 16))));
        Transform window = Play.GM.displayWindow.transform;
        Func<int> shown = () => Enumerable.Range(0, window.childCount).Count(i => window.GetChild(i).gameObject.activeSelf);
        Assert.Equal(30, shown());
        Play.Frames(0.5f);
        int before = shown();
        // Scrolling to the top (value 1) activates 10 more; within 180 frames the view returns to
        // the bottom by itself.
        Play.GM.scrollElem.verticalScrollbar.value = 1;
        Assert.Equal(before + 10, shown());
        Play.Until(() => Play.GM.scrollElem.verticalScrollbar.value == 0, 3);
    }

    [Fact]
    public void EachEndingSetsTheTextThatTheFinalReportShows()
    {
        string data = Play.Start(Play.SavedAt("666"));
        UnityPurchasing.approvePayments = true;
        Play.Until(() => Play.GM.buyPanel.activeSelf);
        Play.Click("BuyButton");
        Play.Until(() => !Play.GM.buyPanel.activeSelf);
        // Copied so both endings start from the same unlocked save: choice 0 plays on the original
        // folder, choice 1 on the copy.
        string copy = Directory.CreateTempSubdirectory().FullName;
        File.Copy(data + "/savegame.dat", copy + "/savegame.dat");

        string[] endings = { "William and Thomas could not be found anywhere.", "It turns out that Oliver, Jack, and Harry found William and Thomas in the cave." };
        for (int choice = 0; choice < 2; choice++)
        {
            Play.Start(choice == 0 ? data : copy);
            Play.Answer(choice);
            Play.Answer(0);
            Play.Until(() => Play.Messages().Contains("Final report: " + endings[choice]));
        }
    }
}
