/*
 * Initializes GameAnalytics on Awake, then plays the intro video and switches to the scene at
 * build index 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;

public class PlayIntro : MonoBehaviour {

    public UnityEngine.Video.VideoPlayer VFX;
    // Use this for initialization
    void Awake () {
        GameAnalytics.Initialize();
	}
	
	void Start () {

        StartCoroutine(PlayVideo());
	}

    public IEnumerator PlayVideo()
    {
        VFX.Play();
        // The wait is a fixed six seconds, so the scene loads then whether or not the video has
        // ended.
        yield return new WaitForSeconds(6);
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
