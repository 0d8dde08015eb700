using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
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
        GameAnalytics.initialized = false;
        Play.Boot();
        Play.Frames(5.9f);
        Assert.True(GameAnalytics.initialized);
        Assert.True(GameObject.Find("Intro").GetComponent<VideoPlayer>().isPlaying);
        Assert.Null(Play.GM);

        Play.Frames(0.2f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Play.Until(() => Play.Choices().Length > 0);
        Assert.Equal("Hello? Is anyone receiving this?", Play.Messages()[0]);
        Assert.Equal(new[] { "I hear you, Captain.", "Who is this?" }, Play.Choices().Select(b => b.GetComponentInChildren<Text>().text));
    }
}
