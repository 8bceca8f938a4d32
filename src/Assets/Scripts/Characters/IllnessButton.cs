/*
 * Each frame, reads an IllnessObjective to decide whether the character is ill (days to illness at
 * zero and not done) and whether a cure is pending. It swaps the normal and illness buttons when
 * the illness state changes and refreshes GUIInfo when the cure state changes. While the character
 * is ill, the objective's progression drives the progressive texture, and reaching 1 marks the
 * objective done. The curing disease, or -1, is passed to CharacterBase.
 */
using UnityEngine;

public class IllnessButton : AreaActionBase {
    public MyButton normalButton;
    public MyButton illnessButton;
    public IllnessObjective objective;
    public ProgressiveTexture progressiveTexture;
    public ObjectViewer viewer;
    public GUIInfo guiInfo;
    public float progression = -1;
    protected bool firstTime = true;
    private bool withIllness, withCure;
    protected CharacterBase characterBase;
    public override InputHighlighterButton.DraggingType type {
        get {
            return InputHighlighterButton.DraggingType.Illness;
        }
    }
    private void Update() {
        bool illness = objective.daysToIllness == 0 && !objective.done;
        // Cure is pending when the character is ill and no current disease is set (negative).
        bool cure = illness && objective.currentDisease < 0;
        if (characterBase == null) {
            characterBase = SwapScene.GetScene().GetComponentInChildren<CharacterBase>();
        }
        // firstTime forces the buttons to be set on the first frame, even though the stored
        // default false may equal the current state.
        if (illness != this.withIllness || this.firstTime) {
            normalButton.activate(!illness);
            illnessButton.activate(illness);
            this.withIllness = illness;
            this.firstTime = false;
        }
        if (cure != this.withCure) {
            guiInfo.change();
            this.withCure = cure;
        }
        if (illness) {
            float currentProgression = objective.progression;
            // The bar shows 0 while the objective should not be current.
            if (!objective.shouldBeCurrent()) {
                currentProgression = 0;
            }
            progressiveTexture.factor = currentProgression;
            // Marking the objective done makes illness false on the next frame, which swaps the
            // buttons back.
            if (currentProgression >= 1.0f) {
                objective.done = true;
            }
        }
        if (characterBase != null) {
            characterBase.setupIllness(illness? objective.curingDisease : -1);
        }
    }
    public override void act() {
        // Searches inactive children too (the true argument) under the viewer's central object.
        viewer.objectsToExpand.list[viewer.centralObject].GetComponentInChildren<IllnessObject>(true).act();
    }
}
