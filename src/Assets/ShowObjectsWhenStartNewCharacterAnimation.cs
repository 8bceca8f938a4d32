/*
 * A CharacterModifier that reacts when the character's animation changes by tracking whether the
 * new name is in animationNames. Only when that match flips does it activate the show objects,
 * deactivate the hide objects and restart the listed legacy Animations, or reverse this. Entering
 * a match can be delayed by waitTime.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ShowObjectsWhenStartNewCharacterAnimation : CharacterModifier
{
    public string[] animationNames;
    public GameObject[] show;
    public GameObject[] hide;
    public Animation[] play;
    public string[] playNames;
    public float waitTime = 0;

    protected HashSet<string> animNames;
    protected bool matchAnimation;
    protected bool oldMatch;
    protected string animationName;

    protected void Awake()
    {
        animNames = new HashSet<string>(animationNames);
    }

    public override void newAnimation(string animName)
    {
        matchAnimation = animNames.Contains(animName);
        // Moving between two matching names does nothing; since oldMatch starts false, a
        // non-matching first call does nothing either.
        if (matchAnimation == oldMatch)
        {
            return;
        }
        oldMatch = matchAnimation;
        animationName = animName;
        // Drops a pending delayed doAnimation, so leaving a match during the wait takes effect at
        // once and is not overwritten later.
        CancelInvoke();
        if (waitTime > 0 && matchAnimation)
        {
            Invoke("doAnimation", waitTime);
        }
        else
        {
            doAnimation();
        }

    }

    protected void doAnimation()
    {
        foreach (GameObject gamo in show)
        {
            gamo.SetActive(matchAnimation);
        }
        foreach (GameObject gamo in hide)
        {
            gamo.SetActive(!matchAnimation);
        }
        for (int i = 0; i < play.Length; ++i )
        {
            play[i].Stop();
            play[i].Rewind();
            if (matchAnimation)
            {
                // A missing or empty name plays the Animation's default clip.
                if (playNames.Length > i && playNames[i] != string.Empty)
                {
                    play[i].Play(playNames[i]);
                }
                else
                {
                    play[i].Play();
                }
            }
        }
    }
}
