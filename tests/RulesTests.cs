/*
 * Tests two rules below the scenes, building the objects directly instead of booting the game: how
 * Story parses Twine passage text into titles, lines and links, and how AudioControl stops,
 * records and restores its sound channels.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: tests run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    [Fact]
    public void TwineLinksJumpAndARepeatedTitleKeepsItsTracks()
    {
        Story story = new Story("no such story", "1");
        // Each entry is pid, name and tags, then the text after >, one line per newline; links in
        // [[ ]] stay out of the text, and End's trailing newline adds no empty line.
        story.ParsePassages(story.passageDict, new List<string>
        {
            "pid=\"1\" name=\"Start\" tags=\"\">Hello\nIt is dark\n[[Cave&lt;-Go]]\n[[Start]]",
            "pid=\"2\" name=\"Cave\" tags=\"\">Drip\n[[Start]]",
            "pid=\"3\" name=\"End\" tags=\"\">The end\nGood night\n"
        });
        story.BeginStory("Start");
        Assert.Equal(new[] { "Hello", "It is dark" }, story.currentPassage.passageText);
        // Link 0 of Start is Cave<-Go, written with &lt;, so it jumps to Cave.
        story.JumpToPassage(0);
        Assert.Equal("Cave", story.currentPassage.passageTitle);
        Assert.Equal(new[] { "The end", "Good night" }, story.passageDict["End"].passageText);

        story.passageDict["Cave"].backgroundSFX[0].name = "rain";
        // Parsing a title again replaces its text but keeps the sound set on the existing passage.
        story.ParsePassages(story.passageDict, new List<string> { "pid=\"2\" name=\"Cave\" tags=\"\">Wet\n[[Start]]" });
        Assert.Equal("Wet", story.passageDict["Cave"].passageText[0]);
        Assert.Equal("rain", story.passageDict["Cave"].backgroundSFX[0].name);
    }

    [Fact]
    public void GameOverLeavesNothingLoopingAndASavedLoopComesBack()
    {
        Engine.Reset();
        AudioControl sfx = NewAudioControl();
        sfx.PlaySoundEffect(sfx.audioSource[1], "engine", "loop", 1);
        sfx.PlaySoundEffect(sfx.audioSource[2], "theme", "once", 1);
        AudioTrack[] tracks = new AudioTrack[3];
        tracks[1].volume = 0.5f;
        sfx.LogSoundEffects(tracks);

        // Stopping clears every loop at once; 150 frames, 2.5 seconds, later nothing plays.
        sfx.StopSoundEffects(2);
        Assert.All(sfx.audioSource, source => Assert.False(source.loop));
        for (int i = 0; i < 150; i++)
            Engine.Frame();
        Assert.All(sfx.audioSource, source => Assert.False(source.isPlaying));

        AudioControl loaded = NewAudioControl();
        // Loading the logged tracks brings back only the loop, at the 0.5 volume set on its track
        // before logging; the once-only theme stays silent.
        loaded.LoadSoundEffects(tracks);
        Assert.Equal("engine", loaded.audioSource[1].clip.name);
        Assert.True(loaded.audioSource[1].loop && loaded.audioSource[1].isPlaying);
        Assert.Equal(0.5f, loaded.audioSource[1].volume);
        Assert.False(loaded.audioSource[2].isPlaying);
    }

    static AudioControl NewAudioControl()
    {
        GameObject holder = new GameObject("GameManager");
        AudioControl sfx = holder.AddComponent<AudioControl>();
        for (int i = 0; i < 3; i++)
            sfx.audioSource[i] = holder.AddComponent<AudioSource>();
        sfx.LoadSFX();
        return sfx;
    }
}
