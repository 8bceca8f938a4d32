/*
 * Plays the audio clip whose name matches the animation the character has just started, taken from
 * the CharacterAudioName components on the same object. A looping clip keeps playing while the
 * same animation repeats. A non-looping clip starts at the current time of the character's
 * animation and stops when that animation ends.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class CharacterAnimationAudio : CharacterModifier
{
    protected Dictionary<string, CharacterAudioName> audioDict;
    protected Character character;
    protected bool looping;
    protected string lastAnimation = string.Empty;

    public override void initialize(Character _character)
    {
        character = _character;
        audioDict = new Dictionary<string, CharacterAudioName>();
        // A later component with the same audioName replaces an earlier one.
        foreach (CharacterAudioName c in GetComponents<CharacterAudioName>())
        {
            audioDict[c.audioName] = c;
        }
    }

    public override void newAnimation(string name)
    {
        string last = lastAnimation;
        lastAnimation = name;
        if (looping && last == name)
        {
            return;
        }
        looping = false;
        foreach (KeyValuePair<string, CharacterAudioName> a in audioDict)
        {
            if (a.Key != name)
            {
                continue;
            }
            looping = a.Value.loop;
            if (last == name && looping)
            {
                return;
            }
            GetComponent<AudioSource>().clip = a.Value.audioClip;
            GetComponent<AudioSource>().Play();
            // Non-looping sounds seek to the animation's time so they stay in step; looping ones
            // start from 0.
            GetComponent<AudioSource>().time = !looping ? character.time : 0.0f;
            GetComponent<AudioSource>().loop = looping;
            return;
        }
        // If no entry matches, whatever was playing stops.
        GetComponent<AudioSource>().Stop();
    }

    public override void endAnimation(string name)
    {
        if (!looping)
        {
            GetComponent<AudioSource>().Stop();
        }
    }
}
