/*
 * Combines child objectives: the group is current if any child is current, failed if any child has
 * failed, and done only when every child is done, which also latches _done.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveGroup : Objective 
{
    public Objective[] objectives;

    public override bool current
    {
        get
        {
            foreach (Objective o in objectives)
                if (o.current)
                    return true;
            return false;
        }
    }

    public override bool failed
    {
        get
        {
            foreach (Objective o in objectives)
                if (o.failed)
                    return true;
            return false;
        }
    }

    public override bool done
    {
        get
        {
            foreach (Objective o in objectives)
                if (!o.done)
                    return false;
            // An empty objectives array counts as done.
            _done = true;
            return true;
        }
        set
        {
            base.done = value;
        }
    }
}
