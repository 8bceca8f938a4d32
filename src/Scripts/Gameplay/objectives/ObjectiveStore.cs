/*
 * A one-step objective that counts as done once every listed viewer is empty; an empty viewer list
 * also counts as done.
 */
using System.Linq;

public class ObjectiveStore : ObjectiveSimple {
    public ObjectViewer[] viewers;
    public override void testGoDone()
    {
        if (viewers.All(v => v.isEmpty))
        {
            goDone = true;
            _done = true;
        }
    }

    public override void reset(int numDays)
    {
        base.reset(numDays);
    }
}
