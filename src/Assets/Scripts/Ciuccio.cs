/*
 * Places a pacifier on the baby as a game. init clears the sibling pacifiers, fills the baby's
 * slot whose Reference matches with this viewer, and routes the game's slot positioning there. A
 * random timer then removes the pacifier.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(AudioSource))]
public class Ciuccio : Game
{
    public Transform baby;
    public int reference;
    public ObjectViewer viewer;
    public Ciuccio[] others;
    public float minTime = 60f;
    public float maxTime = 180f;

    protected SlotPositioning slot;
    protected System.Random rand = new System.Random();


    public void delete()
    {
        CancelInvoke();
        if(slot == null)
        {
            return;
        }

        if(!slot.withObject)
        {
            return;
        }

        slot.removeObject();
    }


    public override void init(SlotPositioningGames slotPositioning)
    {
        foreach(Ciuccio other in others)
        {
            other.delete();
        }

        if (slot == null)
        {
            // The slot is looked up on the first call and cached for later ones.
            Reference[] references = baby.GetComponentsInChildren<Reference>();
            foreach (Reference r in references)
            {
                if (r.reference == reference)
                {
                    slot = r.GetComponent<SlotPositioning>();
                    break;
                }
            }
        }

        slot.viewer = viewer;
        slot.withObject = true;
        slotPositioning.slotPositioningRoute = slot;
        CancelInvoke();
        // With the defaults, removal comes 60 to 180 seconds later; the CancelInvoke call above
        // drops any earlier timer.
        Invoke("delete", (float)rand.NextDouble() * (maxTime - minTime) + minTime);
    }
}
