/*
 * As a game slot starts, sets the baby's high-chair feeding flag that matches gameType and adds
 * objectViewerInfo as a bonus to highChairAction.
 */
using UnityEngine;

public class FeedGame : Game {
    public enum GameType { Ball, Keys, Rattle01, Rattle02, Car }
    public string[] animationReferences;
    public Transform baby;
    public HighChairAction highChairAction;
    public ObjectViewerInfo objectViewerInfo;
    public GameType gameType;
    protected CharacterBase babyAnimation;

    public override void start(SlotPositioningGames slotPositioning) {
        setupAnimation();
        highChairAction.addBonus(objectViewerInfo);
    }

    /// <summary>
    /// Finds the CharacterBase once, then writes the state back with the chosen flag set to true;
    /// this method never clears any of the feeding flags.
    /// </summary>
    protected void setupAnimation() {
        if (babyAnimation == null) {
            babyAnimation = baby.GetComponentInChildren<CharacterBase>();
        }
        CharacterBase.State state = babyAnimation.state;
        switch (gameType) {
            case GameType.Ball:
                state.highChairFeedBall = true;
                break;
            case GameType.Keys:
                state.highChairFeedKeys = true;
                break;
            case GameType.Rattle01:
                state.highChairFeedRattle01 = true;
                break;
            case GameType.Rattle02:
                state.highChairFeedRattle02 = true;
                break;
            case GameType.Car:
                state.highChairFeedCar = true;
                break;
        }
        babyAnimation.state = state;
    }
}
