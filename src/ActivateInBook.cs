/*
 * Enables the listed behaviours only while the drag animation's expanded flag equals
 * requireExpansion. The check is repeated on enable and on changeExpansion. All of them are
 * switched off when this component is disabled or when draggedExpansion runs.
 */
using UnityEngine;

public class ActivateInBook : MonoBehaviour {
    public DragAnimation dragAnimation;
    public MonoBehaviour[] behaviours;

    public bool requireExpansion = true;

    protected bool actived() {
        return (dragAnimation.expanded == requireExpansion);
    }

    protected void setup(bool enable) {
        foreach (var behaviour in behaviours)
            behaviour.enabled = enable;
    }

    protected void OnEnable() {
        setup(actived());
    }

    protected void OnDisable() {
        setup(false);
    }

    protected void draggedExpansion() {
        setup(false);
    }

    protected void changeExpansion() {
        setup(actived());
    }
}
