/*
 * Plays music as an intro followed by a loop, optionally bridged by an interleave clip that is
 * centred on the junction and crossfaded. Start reads GameData from the scene and, when music is
 * on, invokes play after a delay. play schedules the intro on the DSP clock and works out when it
 * ends (lenIntro plus shiftTime). It then either schedules the loop at once or, when syncroTime is
 * set, leaves that to setupLoop, which waits until the intro passes that time. setupLoop then
 * drives the three volumes each frame until the interleave window has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioLoop : MonoBehaviour
{
    public AudioSource introClip;

    public AudioSource interleaveClip;

    public AudioSource loopClip;

    public string optionString = "game";

    public bool playOnAwake = true;
    public float playOnAwakeDelay = 2f;

    /// <summary>
    /// A negative value means play derives it from the interleave clip's length, or 0 without one.
    /// </summary>
    public double overlap = -1;
    public float guardTime = 0.2f;

    public bool instantChange = true;

    /// <summary>
    /// A negative value schedules the loop directly in play; zero or more defers scheduling until
    /// the intro's playback time exceeds it.
    /// </summary>
    public float syncroTime = -1;

    protected double lenIntro;
    protected double shiftTime;
    protected double startTime;

    /// <summary>
    /// Zero means the intro's full sample count is used as its musical length.
    /// </summary>
    public int introSamples = 0;

    protected void Start ()
    {
        GameData data = SwapScene.GetScene(transform).data[optionString].data as GameData;
        if(playOnAwake && data.withMusic)
        {
            Invoke("play", playOnAwakeDelay);
        }
    }

    public bool exceedInCalculation = false;
    public bool calculateShiftSamples = true;
    public int shiftSamples = 0;
    public int extraShiftSamples = 0;

    private void Awake()
    {
    }

    public void play()
    {
        play(0);
    }

    public void play(float delay)
    {
        double now = AudioSettings.dspTime + delay;
        if (overlap < 0)
        {
            // Resolved once: after this overlap is non-negative, so later calls keep the first
            // value.
            overlap = interleaveClip != null ? interleaveClip.clip.length : 0;
        }
        if (introClip != null)
        {
            int samples = introSamples;
            introClip.PlayScheduled(now);
            if(introSamples == 0)
            {
                samples = introClip.clip.samples;
            }
            if(calculateShiftSamples)
            {
                // Half the unused tail of the intro, in whole samples: 100000 clip samples with
                // introSamples 90001 gives 9999 / 2 = 4999, or 10000 / 2 = 5000 when
                // exceedInCalculation adds one.
                shiftSamples = (introClip.clip.samples - samples + (exceedInCalculation ? 1 : 0)) / 2;
            }
            shiftSamples += extraShiftSamples;
            // Seconds of intro before the junction: 88200 samples at 44100 Hz with an overlap of 1
            // s gives 2 - 0.5 = 1.5 s.
            lenIntro = (double)samples / introClip.clip.frequency - overlap / 2;
            shiftTime = (double)shiftSamples / introClip.clip.frequency;
            if (interleaveClip != null)
            {
                loopClip.volume = 1f;
                interleaveClip.volume = 1f;
            }
            if (syncroTime < 0)
            {
                if (interleaveClip != null)
                {
                    // The interleave starts half its length before the loop does, so its midpoint
                    // falls on the junction.
                    interleaveClip.PlayScheduled(now + lenIntro + shiftTime - interleaveClip.clip.length / 2);
                }
                introClip.SetScheduledEndTime(now + lenIntro + shiftTime);
                loopClip.PlayScheduled(now + lenIntro + shiftTime);
                // setupLoop measures the crossfade against this start time.
                startTime = AudioSettings.dspTime + delay;
            }
            // Started whenever there is an intro; with no syncroTime and no interleave it ends at
            // once.
            StartCoroutine("setupLoop");
        }
        else
        {
            loopClip.PlayScheduled(now);
        }
    }

    protected IEnumerator setupLoop()
    {
        if (syncroTime >= 0)
        {
            while (true)
            {
                // Polls once per frame until the intro is past syncroTime.
                yield return 0;
                if (introClip.time <= syncroTime)
                {
                    continue;
                }
                else
                {
                    float timeSamples = (float)introClip.timeSamples / (float)introClip.clip.frequency;
                    // Converts the intro's sample position to seconds and subtracts it from the
                    // DSP clock to recover when the intro began, then adds this frame's delta and
                    // shiftTime; the junction is then lenIntro later.
                    startTime = AudioSettings.dspTime - timeSamples + Time.deltaTime + shiftTime;
                    double time = startTime + lenIntro;
                    introClip.SetScheduledEndTime(time);
                    loopClip.PlayScheduled(time);
                    if(interleaveClip != null)
                    {
                        interleaveClip.PlayScheduled(time - interleaveClip.clip.length / 2);
                    }
                    break;
                }
            }
        }
        if (interleaveClip != null)
        {
            while (true)
            {
                yield return 0;
                // Crossfade progress measured in half-lengths of the interleave clip, offset by
                // guardTime: with a 2 s interleave and guardTime 0.2, percent is 0 at startTime +
                // lenIntro - 0.8, 1 at +0.2 and 2 at +1.2.
                float percent = (float)(AudioSettings.dspTime - startTime - lenIntro + interleaveClip.clip.length / 2 - guardTime) / (interleaveClip.clip.length / 2);
                if (percent <= 0)
                {
                    continue;
                }
                else if (percent >= 2)
                {
                    // Past the window only the loop stays audible and the coroutine ends.
                    introClip.volume = 0;
                    interleaveClip.volume = 0;
                    loopClip.volume = 1;
                    break;
                }
                else if (percent <= 1)
                {
                    if (instantChange)
                    {
                        introClip.volume = 0;
                        interleaveClip.volume = 1;
                    }
                    else
                    {
                        // Fades intro into interleave over the first half of this range: percent
                        // 0.25 gives v 0.5, so both play at half volume; from 0.5 on the
                        // interleave is full.
                        float v = Mathf.Clamp(2 * percent, 0, 1);
                        introClip.volume = 1 - v;
                        interleaveClip.volume = v;
                    }
                }
                else
                {
                    if (instantChange)
                    {
                        introClip.volume = 0;
                        interleaveClip.volume = 0;
                        loopClip.volume = 1;
                    }
                    else
                    {
                        // Same shape for interleave into loop: percent 1.25 gives v 0.5, and the
                        // loop is at full volume from 1.5.
                        float v = Mathf.Clamp(2 * percent - 2, 0, 1);
                        introClip.volume = 0;
                        interleaveClip.volume = 1 - v;
                        loopClip.volume = v;
                    }
                }
            }
        }
    }
}
