using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioControl : MonoBehaviour {

    public AudioSource[] audioSource = new AudioSource[3];   // 0 and 1 are sound effects, 2 is music
    public AudioClip beep, gameLost;
    public Dictionary<string, AudioClip> sfxDictionary = new Dictionary<string, AudioClip>();
    Dictionary<AudioSource, float> fadingIn = new Dictionary<AudioSource, float>();   // channel to the volume it fades in to

    public void LoadSFX()
    {
        // Story lines name their clips by file name
        foreach (AudioClip clip in Resources.LoadAll<AudioClip>("SFX"))
        {
            sfxDictionary[clip.name] = clip;
        }
    }

    public void PlaySoundEffect(AudioSource source, string clipName, string mode, float fadeTime)
    {
        source.clip = sfxDictionary[clipName];
        source.loop = mode == "loop";
        StartCoroutine(FadeIn(source, fadeTime));
    }

    IEnumerator FadeIn(AudioSource source, float fadeTime)
    {
        float targetVolume = source.volume;
        fadingIn[source] = targetVolume;
        source.volume = 0;
        source.Play();
        while (fadingIn.ContainsKey(source) && source.volume < targetVolume)
        {
            source.volume += targetVolume * Time.deltaTime / fadeTime;
            yield return null;
        }
        // A fade out that began meanwhile has taken over the channel
        if (fadingIn.Remove(source))
            source.volume = targetVolume;
    }

    public IEnumerator FadeOut(AudioSource source, string mode, float fadeTime)
    {
        float startVolume = fadingIn.ContainsKey(source) ? fadingIn[source] : source.volume;
        fadingIn.Remove(source);
        while (source.volume > 0)
        {
            source.volume -= startVolume * Time.deltaTime / fadeTime;
            yield return null;
        }

        if (mode == "pause")
        {
            source.Pause();
        }
        else
        {
            source.Stop();
            source.loop = false;
        }
        // Volume is the player's setting, ready for the next clip
        source.volume = startVolume;
    }

    public void PauseSoundEffects()
    {
        foreach (AudioSource source in audioSource)
        {
            source.Pause();
        }
    }

    public void UnpauseSoundEffects()
    {
        foreach (AudioSource source in audioSource)
        {
            source.UnPause();
        }
    }

    public void StopSoundEffects(int fadeTime)
    {
        foreach (AudioSource source in audioSource)
        {
            // At once, so no passage records a dying channel as its background
            source.loop = false;
            StartCoroutine(FadeOut(source, "stop", fadeTime));
        }
    }

    public void LogSoundEffects(AudioTrack[] tracks)
    {
        // Volumes are the player's settings, which the menu writes
        for (int i = 0; i < 3; i++)
        {
            tracks[i].name = audioSource[i].clip == null ? null : audioSource[i].clip.name;
            tracks[i].looping = audioSource[i].loop;
        }
    }

    public void LoadSoundEffects(AudioTrack[] tracks)
    {
        for (int i = 0; i < 3; i++)
        {
            audioSource[i].volume = tracks[i].volume;
            if (tracks[i].looping)
            {
                audioSource[i].clip = sfxDictionary[tracks[i].name];
                audioSource[i].loop = true;
                audioSource[i].Play();
            }
        }
    }
}
