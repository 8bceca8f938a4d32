/*
 * On each enable, the first objective reported inTime becomes current. The viewer then shows other
 * objects centered on index 0 with swiping on; without one, it centers index 1 alone with swiping
 * off. Disabling marks the current objective done if the viewer is then off index 0.
 */
using UnityEngine;

[RequireComponent(typeof(ObjectViewer))]
public class DiaperConfigurator : MonoBehaviour {
    public ObjectiveDiaper[] objectives;
    protected ObjectViewer viewer;
    protected ObjectViewerInput input;
    protected ObjectiveDiaper currentObjective;

    /// <summary>
    /// The null check lets OnEnable call this safely even after Awake has run.
    /// </summary>
    protected void Awake() {
        if (viewer == null) {
            viewer = GetComponent<ObjectViewer>();
            input = GetComponent<ObjectViewerInput>();
        }
    }

    protected void OnEnable() {
        Awake();
        bool showOtherObjects = false;
        currentObjective = null;
        foreach (ObjectiveDiaper objective in objectives) {
            if (objective.inTime) {
                currentObjective = objective;
                showOtherObjects = true;
                break;
            }
        }
        viewer.showOtherObjects = showOtherObjects;
        viewer.centralObject = (showOtherObjects ? 0 : 1);
        viewer.likeIfOnlyOne = !showOtherObjects;
        input.swipeEnabled = showOtherObjects;
    }

    public void setupExpansionMessage() {
        act();
    }

    public void act() {
        OnEnable();
    }

    protected void OnDisable() {
        if (viewer.centralObject != 0 && currentObjective != null) {
            currentObjective.done = true;
        }
    }
}
