/*
 * Plays a medicine animation on the child. doFeed blocks inputs, sets curingSneeze, clears
 * backWithBack, locks the hug and shows the referenced object whose default clip plays once.
 * stopFeed then reverts the flag, inputs, shown object and hug lock, calls feedTerminated and goes
 * back from the hug.
 */
using UnityEngine;
using System.Collections;

public class FeedMedicine : MonoBehaviour
{
    public Transform child;
    public HugBaby hugBaby;
    public Ciuccio[] ciucci;
    public IllnessObject feedTerminator;
    public int referenceNumber;

    protected BackStack backStack;
    protected float position;
    protected GameObject referencedObject;
    protected InputStack inputStack;

    protected void Awake()
    {
        backStack = BackStack.getBackStack();
    }

    public void act()
    {
        StartCoroutine(doFeed());
    }

    protected void stopFeed()
    {
        CharacterBase cb = child.GetComponentInChildren<CharacterBase>();
        CharacterBase.State state = cb.state;
        state.curingSneeze = false;
        cb.state = state;

        if (inputStack != null)
            inputStack.enableInputs();

        if (referencedObject != null)
            referencedObject.SetActive(false);

        if (feedTerminator != null)
            feedTerminator.feedTerminated();

        if (hugBaby != null)
        {
            hugBaby.lockedWithAction = false;
            backStack.goBack(hugBaby);
        }

        backStack.backWithBack = true;
    }

    protected IEnumerator doFeed()
    {
        if (hugBaby != null && hugBaby.stopping)
            yield break;

        // The input stack is looked up once from the scene and reused on later feeds.
        if (inputStack == null)
            inputStack = SwapScene.GetScene(transform).inputStack;

        inputStack.disableInputs();

        foreach (Ciuccio c in ciucci)
            c.delete();

        if (hugBaby != null)
            hugBaby.setupHugAction();



        CharacterBase cb = child.GetComponentInChildren<CharacterBase>();
        CharacterBase.State state = cb.state;
        state.curingSneeze = true;
        cb.state = state;

        backStack.backWithBack = false;

        if (hugBaby != null)
            hugBaby.lockedWithAction = true;

        // The object is searched only on the first feed and then cached. The child must hold a
        // Reference, inactive ones included, whose number equals referenceNumber.
        if (referencedObject == null)
        {
            foreach (Reference r in child.GetComponentsInChildren<Reference>(true))
            {
                if (r.reference == referenceNumber)
                {
                    referencedObject = r.referenced.gameObject;
                    break;
                }
            }
        }

        referencedObject.SetActive(true);

        Animation anim = referencedObject.GetComponentInChildren<Animation>(true);
        // Rewind restarts the clip from its beginning on repeat feeds.
        anim.Rewind();
        AnimationState animState = anim.PlayQueued(anim.clip.name, QueueMode.PlayNow);
        // Waits frame by frame until normalizedTime passes 1, that is, until one full play of the
        // clip has finished.
        while (animState.normalizedTime <= 1)
            yield return null;

        stopFeed();
    }
}
