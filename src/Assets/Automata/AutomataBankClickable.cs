/*
 * Turns raw touches into counted taps. A touch that starts on a point the subclass accepts starts
 * or extends a tap series, and the hooks report each tap, its end or cancel, and the release of
 * the tracked finger. The finished series is reported only when a later input or enable call finds
 * more than delta seconds since the last tap.
 */
using UnityEngine;

public abstract class AutomataBankClickable
{
    protected AutomataBankBasicTouches input;
    protected bool enabled;
    protected float delta, lastTouch;
    protected int num, lastFinger;
    protected bool fingerValid;

    protected abstract bool clickablePoint(Vector2 position);

    public AutomataBankClickable(AutomataBankBasicTouches basicTouches, float deltaTime, bool enable = true)
    {
        input = basicTouches; enabled = enable; delta = deltaTime;
        num = 0; fingerValid = false;
        input.BeginTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(startTouch);
        input.EndTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(stopTouch);
        input.CancelTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(cancelTouch);
    }

    public bool isEnabled() { return enabled; }
    public void enable(bool b = true) { checkFinish(); enabled = b; }
    public void disable() { checkFinish(); enabled = false; }

    /// <summary>
    /// Passes the tap count to finishTouch once more than delta seconds have passed since the last
    /// tap, then resets it. Every touch event and enable call runs this check, so a series is
    /// reported at the next such call, and repeated calls report 0.
    /// </summary>
    public void checkFinish()
    {
        if (!enabled) return;
        if (Time.time - lastTouch <= delta) return;

        finishTouch(num); num = 0;
    }

    bool skipInput(Touch touch) { checkFinish(); return !enabled; }

    void startTouch(Touch touch)
    {
        if (skipInput(touch)) return;
        if (!clickablePoint(touch.position)) return;
        fingerValid = true; lastFinger = touch.fingerId;

        // Example with delta 0.3: taps at 1.0 and 1.2 give counts 1 and 2; a tap at 1.6 comes 0.4
        // later, so the count restarts at 1.
        if (Time.time - lastTouch > delta) num = 0;
        lastTouch = Time.time; ++num;

        touched(touch.position, num);
    }
    void stopTouch(Touch touch)
    {
        // Release runs before the enabled check, so the tracked finger is released even while
        // disabled.
        release(touch);
        if (skipInput(touch)) return;

        endTouch(touch.position);
    }
    void cancelTouch(Touch touch)
    {
        release(touch);
        if (skipInput(touch)) return;

        cancelTouch();
    }

    void release(Touch touch)
    {
        if (fingerValid && lastFinger == touch.fingerId)
        {
            releaseTouch();
            fingerValid = false;
        }
    }

    protected virtual void touched(Vector2 position, int times) { }
    protected virtual void endTouch(Vector2 position) { }
    protected virtual void cancelTouch() { }
    protected virtual void finishTouch(int times) { }
    protected virtual void releaseTouch() { }
}
