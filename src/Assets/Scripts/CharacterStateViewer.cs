/*
 * Holds a flat set of public flags and counters describing what the baby character is doing,
 * grouped by activity: care actions, crawling, high-chair feeding, walker, illness, rocking,
 * birthday, walking, carpet games and car. The class has no logic and only stores this state.
 */
using UnityEngine;

public class CharacterStateViewer : MonoBehaviour
{
    public bool firstAnimation;
    public bool terminated;
    public bool dressing;
    public bool washing;
    public bool washingFace;
    public bool feeding;
    public bool preHugging;
    public bool hugging;
    public bool quiltUp;
    public bool rattling;
    public bool pacifier;
    public bool duck;
    public bool musicBox;
    public bool sleeping;
    public bool crying;
    public bool peluche;
    public bool outdoor;
    public bool outdoorCrying;
    public bool awake;
    public int touched;

    public bool crawling;
    public bool crawlingDown;
    public bool crawlingUpDown;
    public bool crawlingUp;
    public bool crawlingStop;

    /// <summary>
    /// High-chair flags cover readiness, acceptance, refusal and one flag for each offered item.
    /// </summary>
    public bool highChair;
    public bool highChairFeedReady;
    public bool highChairFeedAccepted;
    public bool highChairFeedRefused;
    public bool highChairFeedWater;
    public bool highChairFeedKeys;
    public bool highChairFeedBall;
    public bool highChairFeedRattle01;
    public bool highChairFeedRattle02;
    public bool highChairFeedCar;

    /// <summary>
    /// Walker flags follow the walker's phases from start through movement, speed changes and hits
    /// to its end.
    /// </summary>
    public bool walker;
    public bool walkerMove;
    public bool walkerStarted;
    public bool walkerForward;
    public bool walkerAccelerate;
    public bool walkerDecelerate;
    public bool walkerRun;
    public bool walkerHit;
    public bool walkerEnded;

    public bool illness;
    public bool illness1;
    public bool illness2;
    public bool illness3;
    public bool curingIllness;
    public bool curingSneeze;

    public bool rocking;
    public int rocker;

    public bool birthday;
    public bool birthdayWait1;
    public bool birthdayWait2;
    public bool birthdayOpen;
    public bool birthdayWirstle;
    public bool birthdayCandle;

    public bool walking;

    public bool carpet;
    public int currentGame;

    public bool car;
    public bool carHit;
}
