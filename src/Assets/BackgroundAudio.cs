/*
 * Plays randomly chosen ambient tracks with pauses between them, choosing from the day or the
 * night list according to children.ext. While wait is positive or a change is requested, Update
 * fades out and pauses any playing track, or else counts wait down. Once wait is zero a new track
 * starts at the current maximum volume. When it stops playing, one more frame passes before it is
 * stopped and cleared and the next pause is set. waitForTime and setTime let other code lengthen
 * or shorten the pause, and the component disables itself when music is off in the scene's
 * GameData.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackgroundAudio : MonoBehaviour
{
    public AudioSource[] clips;
    public AudioSource[] nightClips;

    public GenerateChildren children;

    protected System.Random random;

    protected AudioSource currentAudio;

    [HideInInspector]
    public AudioSource fixedSource;

    protected GameData gameData;

    [HideInInspector]
    public bool changeMusic = false;

    public float wait = 5;
    public float pause = 5;

    public float volumeAttenuation = 0.2f;

    protected Played played = Played.None;

    public string optionString = "game";

    protected bool goToStop = false;

    public float maxVolume = 1;

    public float maxVolumeNight = 1;

    /// <summary>
    /// Uses the night ceiling only while the last chosen list was the night one.
    /// </summary>
    protected float currentMaxVolume
    {
        get
        {
            if(played == Played.Night)
            {
                return maxVolumeNight;
            }
            return maxVolume;
        }
    }

    /// <summary>
    /// One-shot replacement for pause after the current track ends; -1 means use pause.
    /// </summary>
    [HideInInspector]
    public float nextPause = -1f;

    protected enum Played
    {
        None,
        Day,
        Night
    }

    protected void Start()
    {
        random = new System.Random();
        gameData = SwapScene.GetScene(transform).data[optionString].data as GameData;
    }

    protected void Update ()
    {
        if (!gameData.withMusic)
        {
            enabled = false;
            return;
        }
        bool restart = false;
        if (wait > 0 || changeMusic)
        { 
            if(currentAudio != null && currentAudio.isPlaying)
            {
                currentAudio.volume -= volumeAttenuation * Time.deltaTime;
                currentAudio.volume = Mathf.Max(currentAudio.volume, 0);
                if(currentAudio.volume == 0)
                {
                    restart = (fixedSource == null);
                    currentAudio.Pause();
                    changeMusic = false;
                }
                return;
            }
            wait -= Time.deltaTime;
            wait = Mathf.Max(wait, 0);
            changeMusic = false;
        }
        else if (currentAudio == null)
        {
            Played p = children.ext ? Played.Night : Played.Day;
            AudioSource[] sources = (p == Played.Day) ? clips : nightClips;
            played = p;
            AudioSource oldCurrentAudio = currentAudio;
            do
            {
                currentAudio = sources[random.Next(sources.Length)];
            } while (currentAudio == oldCurrentAudio);
            // fixedSource replaces the random pick, but played still reflects day or night, so its
            // volume follows that list's ceiling.
            if(fixedSource != null)
            {
                currentAudio = fixedSource;
            }
            currentAudio.volume = currentMaxVolume;
            currentAudio.Play();
        }
        else
        {
            if (!currentAudio.isPlaying)
            {
                if (restart)
                {
                    currentAudio.Play();
                }
                else
                {
                    // The first frame a track is found not playing only sets goToStop; the next
                    // such frame stops it, clears it and starts the pause.
                    if(goToStop)
                    {
                        currentAudio.Stop();
                        currentAudio = null;
                        wait = nextPause < 0 ? pause : nextPause;
                        nextPause = -1;
                        goToStop = false;
                        return;
                    }
                    goToStop = true;
                }
            }
            // Fades back up toward the current ceiling after a change.
            if (currentAudio.volume != 1f)
            {
                currentAudio.volume += volumeAttenuation * Time.deltaTime;
                currentAudio.volume = Mathf.Min(currentAudio.volume, currentMaxVolume);
            }
        }
    }

    public float waitForTime(float time)
    {
        // Extends the pause so it lasts at least time plus a full fade-out: time 3, ceiling 1 and
        // attenuation 0.2 give wait of at least 8. The return value is the seconds until the
        // current track is silent, for example volume 0.6 gives 3, or 0 when nothing plays.
        wait = Mathf.Max(wait, time + currentMaxVolume / volumeAttenuation);
        if(currentAudio == null || !currentAudio.isPlaying)
        {
            return 0;
        }
        return currentAudio.volume / volumeAttenuation;
    }

    public void setTime(float time)
    {
        // Can only shorten the pause, never lengthen it.
        wait = Mathf.Min(wait, time);
    }
}
