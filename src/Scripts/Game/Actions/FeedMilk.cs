/*
 * Runs one bottle feed: a coroutine shows the bottle, plays its clip from the point given by the
 * milk drag position, waits out the rest of the clip and then ends the feed. While feeding, the
 * component sits on the back stack, so a back press can end the feed early through back(). That
 * path skips objective completion and the goBack call and sets removeNextElement to hugBaby
 * instead. isFeeding guards both paths so a feed starts and ends once.
 */
using UnityEngine;
using System.Collections;

public class FeedMilk : AreaActionBase, IBackStack
{
    public Transform child;
    public DragAnimation milk;
    public HugBaby hugBaby;
    public ObjectiveFeed[] objectives;
    public Ciuccio[] ciucci;
    public GameObject feedTerminator;
    public float fadeTime = 1.0f;
    public string milkAnimation = "Milk";
    public string biberonAnimation = "Take 001";
    public float tollerance = 0.05f;


    protected bool isFeeding = false;
    protected MilkReference biberon;
    protected BackStack backStack;
    /// <summary>
    /// Milk drag position copied when the feed starts; stopFeed compares it with each objective's
    /// maximum.
    /// </summary>
    protected float position;
    protected bool inBack;

    public override InputHighlighterButton.DraggingType type
    {
        get { return InputHighlighterButton.DraggingType.Food; }
    }

    protected void Awake()
    {
        backStack = BackStack.getBackStack();
    }

    public override void act()
    {
        StartCoroutine(doFeed());
    }

    protected void stopFeed()
    {
        if (!isFeeding)
            return;
        isFeeding = false;

        CharacterBase cb = child.GetComponentInChildren<CharacterBase>();
        CharacterBase.State state = cb.state;
        state.feeding = false;
        cb.state = state;

        biberon.gameObject.SetActive(false);

        if (!inBack)
        {
            foreach (ObjectiveFeed o in objectives)
            {
                // Example: a calculatedMaxValue of 0.3 and a tollerance of 0.05 accept any start
                // position up to 0.35.
                if (o.current && !o.done && position <= o.calculatedMaxValue + tollerance)
                {
                    o.tryDone();
                }
            }
        }

        if (feedTerminator != null)
            feedTerminator.BroadcastMessage("feedTerminated");

        if (hugBaby != null)
        {
            hugBaby.lockedWithAction = false;

            if (!inBack)
                backStack.goBack(hugBaby);
        }

        cb.canSleep = true;
    }

    protected IEnumerator doFeed()
    {
        if (isFeeding || (hugBaby != null && hugBaby.stopping))
            yield break;

        foreach (Ciuccio c in ciucci)
            c.delete();

        if (hugBaby != null)
            hugBaby.setupHugAction();

        CharacterBase cb = child.GetComponentInChildren<CharacterBase>();
        CharacterBase.State state = cb.state;
        state.feeding = true;
        cb.state = state;

        cb.exitSleepNow();

        if (hugBaby != null)
            hugBaby.GetComponent<InputHugBaby>().canStopCrying = false;

        // Takes the first MilkReference, inactive ones included, so the child needs at least one.
        biberon = child.GetComponentsInChildren<MilkReference>(true)[0];

        backStack.addToStack(this);

        isFeeding = true;




        if (hugBaby != null)
            hugBaby.lockedWithAction = true;

        biberon.gameObject.SetActive(true);

        Animation biberonAnim = biberon.GetComponent<Animation>();
        AnimationState biberonState = biberonAnim.PlayQueued(biberonAnimation, QueueMode.PlayNow);

        position = milk.position;

        // Starting the clip at the milk position makes the bottle pick up where the drag left it;
        // with position 0.25 and a 4 s clip, the wait below is 3 s.
        biberonState.normalizedTime = milk.position;

        yield return new WaitForSeconds((1 - milk.position) * biberonState.length);

        backStack.removeElement(this);

        stopFeed();
    }

    bool IBackStack.back()
    {

        if (!isFeeding)
            return false;
        // inBack is set only around this call so stopFeed skips objectives and goBack. When the
        // coroutine later wakes, its own stopFeed returns at once because isFeeding is already
        // false.
        inBack = true;
        stopFeed();
        inBack = false;

        if (hugBaby != null)
        {
            BackStack.getBackStack().removeNextElement = hugBaby;
        }

        return true;
    }
}
