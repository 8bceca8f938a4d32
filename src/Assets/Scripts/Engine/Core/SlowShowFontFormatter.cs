/*
 * Reveals formatted text one character at a time on a coroutine, with per-span delays from speed
 * tags kept on a stack. Each reformat through globalFilter restarts the animation, and showAll
 * stops it and reports completion to the linked SkipFontAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlowShowFontFormatter: FontBreakFormatter {
    public SkipFontAnimation anim;

    //Default speed for each character.
    public float defaultSpeed=.1f;

    public bool setArrowTime = true;
    //Speed for the arrow if setArrowTime is true.
    public float arrowTime = 1f;
    
    //Speeds of individual characters.
    protected Stack<float> speeds = new Stack<float>();

    protected override void globalFilter() {
        base.globalFilter();
        StopAllCoroutines();
        StartCoroutine("doAnimation");
    }

    protected void OnEnable() {
        rawText=rawText;
    }

    protected override string openCloseFilteredTag(FontFormatter.Tag tag, bool open, 
                                                   bool outline, bool ending=true) {
        // An opening speed tag pushes its delay in seconds, parsed with the invariant culture so
        // "0.05" reads the same in any locale, and the tag itself produces no text.
        if(tag.name == "speed") {
            if(open)
                speeds.Push(float.Parse(tag.attributes, System.Globalization.CultureInfo.InvariantCulture));
            else if(!ending)
                speeds.Pop();
            return string.Empty;
        }
        return base.openCloseFilteredTag(tag, open, outline, false);
    }

    protected override string arrow() {
        if(setArrowTime) {
            // With arrowTime 1 the arrow is wrapped as "<speed=1>...</speed>", so its characters
            // use a one-second delay.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<speed={0}>{1}</speed>", arrowTime, base.arrow());
        }
        return base.arrow();
    }

    protected IEnumerator doAnimation () {
        speeds = new Stack<float>();
        speeds.Push(defaultSpeed);
        startString=0;
        stopString=0;
        yield return 0;
        stopString=1;
        if(!complete)
            setupSubString();
        float correction=0;
        float speed=speeds.Pop();
        while(stop<=lenString) {
            float time=Time.time;
            --stopString;
            yield return new WaitForSeconds(speed-correction);
            ++stopString;
            // correction adds up the real time waited, so lag carries over: at speed 0.1, a wait
            // that takes 0.117 s leaves 0.017 after the inner loop, and the next wait is 0.083 s.
            correction+=Time.time-time;

            //Skip if it was really, really delayed.
            while(correction>=speed && stop<=lenString) {
                // Each whole interval that has passed reveals one more character and takes its
                // speed, so a long frame can reveal several characters at once.
                correction-=speed;
                speeds = new Stack<float>();
                speeds.Push(defaultSpeed);
                stopString=stop+1;
                if(!complete)
                    setupSubString();

                speed=speeds.Pop();
            }
        }
        showAll();
    }
    public override void showAll() {
        StopAllCoroutines();
        stopString=-1;
        if(anim != null)
            anim.finished = true;
    }
}
