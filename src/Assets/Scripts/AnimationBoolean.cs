/*
 * Decides whether a character's current or previous state matches a set of conditions, combined
 * with a tree of child nodes. Each BooleanValue field tests one flag of CharacterBase.State: True
 * requires it set, False requires it clear, and Ignored skips it. The int pairs bound rocker and
 * currentGame. evaluate ANDs those tests into one result, then merges it with the children's
 * results by And or Or, reaching each child through staticEvaluation so that a missing child reads
 * false. The defaulting field switches a node from testing its own conditions to returning a fixed
 * value, or a plain or negated combination of its children.
 */
using UnityEngine;

public class AnimationBoolean : MonoBehaviour {
  /// <summary>
  /// And needs the node's own conditions and every child to hold; Or accepts the own conditions or
  /// any one child. Both stop at the first child that settles the result.
  /// </summary>
  public enum BooleanType {
    And,
    Or
  }

  /// <summary>
  /// Read by satisfied for each condition field; on defaulting the same values select a mode for
  /// the node instead.
  /// </summary>
  public enum BooleanValue {
    True,
    False,
    Ignored
  }

  public AnimationBoolean.BooleanType booleanType;
  /// <summary>
  /// When set, evaluate reads characterBase.oldState instead of characterBase.state, so a node can
  /// match what the character was doing before the latest change.
  /// </summary>
  public bool checkOldState = false;
  /// <summary>
  /// Child nodes combined by booleanType. An empty array makes evaluate return the node's own
  /// result, and a null entry counts as false.
  /// </summary>
  public AnimationBoolean[] nextElements;

  /// <summary>
  /// Tested against the inverse of firstAnimation, so True matches only once the state is no longer
  /// on its first animation.
  /// </summary>
  public BooleanValue hasOldState = BooleanValue.Ignored;
  public BooleanValue defaulting = BooleanValue.Ignored;
  public BooleanValue terminated = BooleanValue.Ignored;
  public BooleanValue dressing = BooleanValue.Ignored;
  public BooleanValue washing = BooleanValue.Ignored;
  public BooleanValue washingFace = BooleanValue.Ignored;
  public BooleanValue feeding = BooleanValue.Ignored;
  public BooleanValue sleeping = BooleanValue.Ignored;
  public BooleanValue crying = BooleanValue.Ignored;
  public BooleanValue preHugging = BooleanValue.Ignored;
  public BooleanValue hugging = BooleanValue.Ignored;
  public BooleanValue quiltUp = BooleanValue.Ignored;
  public BooleanValue rattling = BooleanValue.Ignored;
  public BooleanValue pacifier = BooleanValue.Ignored;
  public BooleanValue duck = BooleanValue.Ignored;
  public BooleanValue musicBox = BooleanValue.Ignored;
  public BooleanValue peluche = BooleanValue.Ignored;
  public BooleanValue outdoor = BooleanValue.Ignored;
  public BooleanValue outdoorCrying = BooleanValue.Ignored;
  public BooleanValue awake = BooleanValue.Ignored;
  /// <summary>
  /// Compared as touched &gt; 0, because the state keeps a count rather than a flag.
  /// </summary>
  public BooleanValue touched = BooleanValue.Ignored;
  public BooleanValue crawling = BooleanValue.Ignored;
  public BooleanValue crawlingDown = BooleanValue.Ignored;
  public BooleanValue crawlingUpDown = BooleanValue.Ignored;
  public BooleanValue crawlingUp = BooleanValue.Ignored;
  public BooleanValue crawlingStop = BooleanValue.Ignored;
  public BooleanValue highChair = BooleanValue.Ignored;
  public BooleanValue highChairFeedReady = BooleanValue.Ignored;
  public BooleanValue highChairFeedAccepted = BooleanValue.Ignored;
  public BooleanValue highChairFeedRefused = BooleanValue.Ignored;
  public BooleanValue highChairFeedWater = BooleanValue.Ignored;
  public BooleanValue highChairFeedKeys = BooleanValue.Ignored;
  public BooleanValue highChairFeedBall = BooleanValue.Ignored;
  public BooleanValue highChairFeedRattle01 = BooleanValue.Ignored;
  public BooleanValue highChairFeedRattle02 = BooleanValue.Ignored;
  public BooleanValue highChairFeedCar = BooleanValue.Ignored;
  public BooleanValue walker = BooleanValue.Ignored;
  public BooleanValue walkerMove = BooleanValue.Ignored;
  public BooleanValue walkerStarted = BooleanValue.Ignored;
  public BooleanValue walkerForward = BooleanValue.Ignored;
  public BooleanValue walkerAccelerate = BooleanValue.Ignored;
  public BooleanValue walkerDecelerate = BooleanValue.Ignored;
  public BooleanValue walkerRun = BooleanValue.Ignored;
  public BooleanValue walkerHit = BooleanValue.Ignored;
  public BooleanValue walkerEnded = BooleanValue.Ignored;
  public BooleanValue illness = BooleanValue.Ignored;
  public BooleanValue illness1 = BooleanValue.Ignored;
  public BooleanValue illness2 = BooleanValue.Ignored;
  public BooleanValue illness3 = BooleanValue.Ignored;
  public BooleanValue curingIllness = BooleanValue.Ignored;
  public BooleanValue curingSneeze = BooleanValue.Ignored;
  public BooleanValue rocking = BooleanValue.Ignored;
  /// <summary>
  /// Inclusive bounds on state.rocker, where a negative value disables that bound. With rockerMin 2
  /// and rockerMax 4, rocker 5 fails and rocker 3 passes.
  /// </summary>
  public int rockerMin = -1;
  public int rockerMax = -1;
  public BooleanValue birthday = BooleanValue.Ignored;
  public BooleanValue birthdayWait1 = BooleanValue.Ignored;
  public BooleanValue birthdayWait2 = BooleanValue.Ignored;
  public BooleanValue birthdayOpen = BooleanValue.Ignored;
  public BooleanValue birthdayWirstle = BooleanValue.Ignored;
  public BooleanValue birthdayCandle = BooleanValue.Ignored;
  public BooleanValue walking = BooleanValue.Ignored;
  public BooleanValue carpet = BooleanValue.Ignored;
  /// <summary>
  /// Inclusive bounds on state.currentGame, disabled by a negative value in the same way as the
  /// rocker bounds.
  /// </summary>
  public int currentGameMin = -1;
  public int currentGameMax = -1;
  public BooleanValue car = BooleanValue.Ignored;
  public BooleanValue carHit = BooleanValue.Ignored;
  
  /// <summary>
  /// Evaluates an optional node. When either argument is null, the caller's std fallback is
  /// returned instead; evaluate passes false as that fallback for its children.
  /// </summary>
  public static bool staticEvaluation(bool std, AnimationBoolean boolean, CharacterBase characterBase) {
    if (characterBase == null || boolean == null)
      return std;
    return boolean.evaluate(characterBase);
  }
  
  /// <summary>
  /// Reports true when there is no character, as if the first animation were still pending;
  /// otherwise it reads the current state's flag.
  /// </summary>
  public static bool firstAnimation(CharacterBase characterBase) {
    if (characterBase == null)
      return true;
    return characterBase.state.firstAnimation;
  }

  public bool evaluate(CharacterBase characterBase) {
    // r starts true when defaulting is Ignored or True and false when it is False. Condition tests
    // run only in Ignored mode, and each test can only clear r.
    bool r = (defaulting != BooleanValue.False);
    if (defaulting == BooleanValue.Ignored) {
      // Every test below reads the same chosen state, current or old, through s.
      CharacterBase.State s = (checkOldState ? characterBase.oldState : characterBase.state);
      r &= satisfied(hasOldState, !s.firstAnimation);
      r &= satisfied(terminated, s.terminated);
      r &= satisfied(dressing, s.dressing);
      r &= satisfied(washing, s.washing);
      r &= satisfied(washingFace, s.washingFace);
      r &= satisfied(feeding, s.feeding);
      r &= satisfied(sleeping, s.sleeping);
      r &= satisfied(crying, s.crying);
      r &= satisfied(preHugging, s.preHugging);
      r &= satisfied(hugging, s.hugging);
      r &= satisfied(quiltUp, s.quiltUp);
      r &= satisfied(rattling, s.rattling);
      r &= satisfied(pacifier, s.pacifier);
      r &= satisfied(duck, s.duck);
      r &= satisfied(musicBox, s.musicBox);
      r &= satisfied(peluche, s.peluche);
      r &= satisfied(outdoor, s.outdoor);
      r &= satisfied(outdoorCrying, s.outdoorCrying);
      r &= satisfied(awake, s.awake);
      r &= satisfied(touched, s.touched > 0);
      r &= satisfied(crawling, s.crawling);
      r &= satisfied(crawlingDown, s.crawlingDown);
      r &= satisfied(crawlingUpDown, s.crawlingUpDown);
      r &= satisfied(crawlingUp, s.crawlingUp);
      r &= satisfied(crawlingStop, s.crawlingStop);
      r &= satisfied(highChair, s.highChair);
      r &= satisfied(highChairFeedReady, s.highChairFeedReady);
      r &= satisfied(highChairFeedAccepted, s.highChairFeedAccepted);
      r &= satisfied(highChairFeedRefused, s.highChairFeedRefused);
      r &= satisfied(highChairFeedWater, s.highChairFeedWater);
      r &= satisfied(highChairFeedKeys, s.highChairFeedKeys);
      r &= satisfied(highChairFeedBall, s.highChairFeedBall);
      r &= satisfied(highChairFeedRattle01, s.highChairFeedRattle01);
      r &= satisfied(highChairFeedRattle02, s.highChairFeedRattle02);
      r &= satisfied(highChairFeedCar, s.highChairFeedCar);
      r &= satisfied(walker, s.walker);
      r &= satisfied(walkerMove, s.walkerMove);
      r &= satisfied(walkerStarted, s.walkerStarted);
      r &= satisfied(walkerForward, s.walkerForward);
      r &= satisfied(walkerAccelerate, s.walkerAccelerate);
      r &= satisfied(walkerDecelerate, s.walkerDecelerate);
      r &= satisfied(walkerRun, s.walkerRun);
      r &= satisfied(walkerHit, s.walkerHit);
      r &= satisfied(walkerEnded, s.walkerEnded);
      r &= satisfied(illness, s.illness);
      r &= satisfied(illness1, s.illness1);
      r &= satisfied(illness2, s.illness2);
      r &= satisfied(illness3, s.illness3);
      r &= satisfied(curingIllness, s.curingIllness);
      r &= satisfied(curingSneeze, s.curingSneeze);
      r &= satisfied(rocking, s.rocking);
      r &= satisfied(birthday, s.birthday);
      r &= satisfied(birthdayWait1, s.birthdayWait1);
      r &= satisfied(birthdayWait2, s.birthdayWait2);
      r &= satisfied(birthdayOpen, s.birthdayOpen);
      r &= satisfied(birthdayWirstle, s.birthdayWirstle);
      r &= satisfied(birthdayCandle, s.birthdayCandle);
      r &= satisfied(walking, s.walking);
      r &= satisfied(carpet, s.carpet);
      r &= satisfied(car, s.car);
      r &= satisfied(carHit, s.carHit);
      // Only negative values mean no bound, so a bound of zero still applies.
      if (rockerMin >= 0)
        r &= s.rocker >= rockerMin;
      if (rockerMax >= 0)
        r &= s.rocker <= rockerMax;
      if (currentGameMin >= 0)
        r &= s.currentGame >= currentGameMin;
      if (currentGameMax >= 0)
        r &= s.currentGame <= currentGameMax;
    }

    // Without children the result is r: always true when defaulting is True, always false when it
    // is False, and the own-condition result when it is Ignored.
    if (nextElements.Length == 0)
      return r;
    
    // andR starts at the neutral value of the combination, true for And and false for Or. The
    // first child that decides the outcome flips it. Own conditions count only in Ignored mode; in
    // True and False modes only the children matter.
    bool andR = (booleanType == BooleanType.And);
    switch (booleanType) {
    case BooleanType.And:
      // A failed own condition already makes the And false, so the children are not evaluated.
      if (defaulting == BooleanValue.Ignored && !r)
        return false;
      foreach (AnimationBoolean next in nextElements) {
        if (!staticEvaluation(false, next, characterBase)) {
          andR = false;
          // In Ignored mode the first failing child ends evaluation. In the other modes the loop
          // only stops, so the result can still be negated below.
          if (defaulting == BooleanValue.Ignored)
            return false;
          break;
        }
      }
      break;
    case BooleanType.Or:
      // A satisfied own condition settles the Or without consulting the children.
      if (defaulting == BooleanValue.Ignored) {
        if (r)
          return true;
      }
      foreach (AnimationBoolean next in nextElements) {
        if (staticEvaluation(false, next, characterBase)) {
          andR = true;
          if (defaulting == BooleanValue.Ignored)
            return true;
          break;
        }
      }
      break;
    }

    // True mode negates the children's combination and False mode returns it unchanged. Ignored
    // mode reaches here only with andR already equal to the result. Example: And with defaulting
    // True and children evaluating true then false sets andR to false at the second child, so the
    // node returns true.
    switch (defaulting) {
    case BooleanValue.True:
      return !andR;

    default:
      return andR;
    }
  }

  /// <summary>
  /// Matches one condition setting against a flag: True passes when b is set, False passes when b
  /// is clear, and Ignored always passes.
  /// </summary>
  protected bool satisfied(BooleanValue value, bool b) {
    switch (value) {
    case BooleanValue.True:
      return b;

    case BooleanValue.False:
      return !b;

    default:
      return true;
    }
  }

}
