/*
 * An objective that stands in for one of several candidate objectives, picked at random by weight,
 * and forwards its state and text to that pick. The pick is made lazily on first use, remade by
 * reset, and saved through parameter as its index in randomObjectives.
 */
using System.Collections.Generic;

public class ObjectiveRandom : Objective {
    protected Objective currentObjective;
    protected int currentIndex;
    public Objective[] randomObjectives;
    protected System.Random r = new System.Random();

    /// <summary>
    /// Lists each candidate weight times and picks one from the list; weights 2 and 1 give A, A, B,
    /// so A is chosen two times in three. force rerolls even when a pick already exists.
    /// </summary>
    protected void setup(bool force = false)
    {
        if (currentObjective == null || force)
        {
            List<Objective> randomizable = new List<Objective>();
            foreach (Objective objective in randomObjectives)
            {
                for (int i = 0; i < objective.weight; i++)
                {
                    randomizable.Add(objective);
                }
            }
            currentObjective = randomizable[r.Next(randomizable.Count)];
            currentIndex = System.Array.IndexOf(randomObjectives, currentObjective);
        }
    }

    public override Objective showedObjective
    {
        get
        {
            setup();
            return currentObjective;
        }
    }

    public override bool actived
    {
        get
        {
            setup();
            return currentObjective.actived;
        }
        set
        {
            setup();
            currentObjective.actived = value;
        }
    }

    public override bool done
    {
        get
        {
            setup();
            return currentObjective.done;
        }
    }

    public override bool failed
    {
        get
        {
            setup();
            return currentObjective.failed;
        }
    }

    public override bool current
    {
        get
        {
            setup();
            return currentObjective.current;
        }
    }

    public override bool currentForSync
    {
        get
        {
            setup();
            return currentObjective.currentForSync;
        }
    }

    public override bool shouldBeCurrent()
    {
        setup();
        return currentObjective.shouldBeCurrent();
    }

    public override bool shouldBeCurrentInSync()
    {
        setup();
        return currentObjective.shouldBeCurrentInSync();
    }

    /// <summary>
    /// Saves only the index of the pick. A value that fails to parse or index falls back to setup,
    /// which picks anew only when no pick exists yet.
    /// </summary>
    public override string parameter
    {
        get
        {
            return currentIndex.ToString();
        }
        set
        {
            try
            {
                currentIndex = int.Parse(value);
                currentObjective = randomObjectives[currentIndex];
            }
            catch
            {
                setup();
            }
        }
    }

    public override bool inactive()
    {
        setup();
        return currentObjective.inactive();
    }

    /// <summary>
    /// Rerolls the pick without calling the base reset or resetting the picked objective.
    /// </summary>
    public override void reset(int numDays)
    {
        setup(true);
    }

    public override string ToString()
    {
        setup();
        return currentObjective.ToString();
    }
    public override string ToString(int index)
    {
        setup();
        return currentObjective.ToString(index);
    }
}
