/*
 * Drives a drag of a 2D position from touch events, one finger at a time. A touch on an accepted
 * point claims the drag for that finger, and move, end and cancel events from other fingers are
 * ignored. Each delta is added to position and drawn only when draggableDelta accepts it;
 * otherwise boundaryReposition sets the position and nothing is drawn.
 */
using UnityEngine;

public abstract class AutomataBankDraggable
{
    protected AutomataBankBasicTouches input;
    protected Vector2 originalPosition, position, deltaPosition;
    protected int fingerId;
    protected bool dragging, enabled;

    protected abstract bool draggablePoint(Vector2 point);
    protected abstract bool draggableDelta();
    protected abstract void draw(Vector2 position);

    public AutomataBankDraggable(AutomataBankBasicTouches basicTouches, Vector2 initialPosition, bool enable = true)
    {
        input = basicTouches;
        position = initialPosition;

        dragging = false; enabled = enable;

        input.BeginTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(startDrag);
        input.EndTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(endDrag);
        input.CancelTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(cancelDrag);
        input.MoveTouchDelegate += new AutomataBankBasicTouches.TouchDelegateType(doDrag);
    }

    public bool isEnabled() { return enabled; }
    /// <summary>
    /// Re-enabling clears dragging, so a drag cut off while disabled does not block the next start.
    /// </summary>
    public void enable(bool b = true) { if (b && !enabled) dragging = false; enabled = b; }
    public void disable() { enabled = false; }

    bool skipInput(Touch touch) { return !dragging || touch.fingerId != fingerId || !enabled; }

    void startDrag(Touch touch)
    {
        if (dragging || !enabled) return;
        if (!draggablePoint(touch.position)) return;

        dragging = true; fingerId = touch.fingerId;
        originalPosition = position;
        // start maps the touch point to the new position; the base version returns Vector2.zero.
        position = start(touch.position);

        draw(position);
    }
    void endDrag(Touch touch)
    {
        if (skipInput(touch)) return;

        dragging = false;
        end();
        executeDrag(touch.deltaPosition);
    }
    void cancelDrag(Touch touch)
    {
        if (skipInput(touch)) return;

        dragging = false;

        // When cancel returns true, as in the base, the position reverts to where it was before
        // the drag; otherwise the cancel is handled like an end and the final delta is applied.
        if (cancel()) draw(position = originalPosition);
        else executeDrag(touch.deltaPosition);
    }
    void doDrag(Touch touch)
    {
        if (skipInput(touch)) return;

        executeDrag(touch.deltaPosition);
    }
    void executeDrag(Vector2 delta)
    {
        deltaPosition = delta;
        if (!draggableDelta()) { position = boundaryReposition(); return; }

        position += deltaPosition; drag(position);
        draw(position);
    }

    protected virtual Vector2 start(Vector2 point) { return Vector2.zero; }
    protected virtual void end() { }
    protected virtual bool cancel() { return true; }
    protected virtual Vector2 boundaryReposition() { return position; }
    protected void drag(Vector2 position) { }
}
