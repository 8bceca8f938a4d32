/*
 * Decides whether a help element is active by checking conditions in a fixed order and returning
 * false at the first that fails. The order is: the skip flag, the active objectives, the inactive
 * objectives, the GUI states, five tri-state flags against guiInfo, and finally the current place.
 * For each list an empty list means no requirement; otherwise one match is enough.
 */
using UnityEngine;

public class StandardHelpElement : HelpElement {
    public Objective[] activeObjectives;
    public Objective[] inactiveObjectives;
    public GUIInfo guiInfo;
    public bool normallySkip;
    public GUIState.Place[] places;
    public AnimationBoolean.BooleanValue lighted;
    public AnimationBoolean.BooleanValue wash = AnimationBoolean.BooleanValue.Ignored;
    public AnimationBoolean.BooleanValue quiltUp = AnimationBoolean.BooleanValue.Ignored;
    public AnimationBoolean.BooleanValue gifts = AnimationBoolean.BooleanValue.Ignored;
    public AnimationBoolean.BooleanValue sleeping = AnimationBoolean.BooleanValue.Ignored;
    public GUIState[] states;

    public override bool actived {
        get {
            if (normallySkip) {
                return false;
            }
            // With no active objectives listed, nothing is required. Otherwise a single current
            // one is enough to pass.
            bool ok = activeObjectives.Length == 0;
            foreach (Objective objective in activeObjectives) {
                if (objective.current) {
                    ok = true;
                    break;
                }
            }
            if (!ok) {
                return false;
            }
            // One current inactive objective is enough to hide the element.
            foreach (Objective objective in inactiveObjectives) {
                if (objective.current) {
                    return false;
                }
            }
            // ok is reused: again an empty list passes and one matching state is enough.
            ok = states.Length == 0;
            foreach(GUIState state in states)
            {
                if(state.match())
                {
                    ok = true;
                    break;
                }
            }
            if (!ok)
            {
                return false;
            }
            // Each tri-state works the same way: True needs the guiInfo flag set, False needs it
            // clear, and any other value such as Ignored skips the check.
            switch (lighted) {
                case AnimationBoolean.BooleanValue.True:
                    if (!guiInfo.lighted) {
                        return false;
                    }
                    break;
                case AnimationBoolean.BooleanValue.False:
                    if (guiInfo.lighted) {
                        return false;
                    }
                    break;
            }
            switch (wash) {
                case AnimationBoolean.BooleanValue.True:
                    if (!guiInfo.wash) {
                        return false;
                    }
                    break;
                case AnimationBoolean.BooleanValue.False:
                    if (guiInfo.wash) {
                        return false;
                    }
                    break;
            }
            switch (gifts) {
                case AnimationBoolean.BooleanValue.True:
                    if (!guiInfo.gifts) {
                        return false;
                    }
                    break;
                case AnimationBoolean.BooleanValue.False:
                    if (guiInfo.gifts) {
                        return false;
                    }
                    break;
            }
            switch (quiltUp) {
                case AnimationBoolean.BooleanValue.True:
                    if (!guiInfo.quiltUp) {
                        return false;
                    }
                    break;
                case AnimationBoolean.BooleanValue.False:
                    if (guiInfo.quiltUp) {
                        return false;
                    }
                    break;
            }
            switch (sleeping) {
                case AnimationBoolean.BooleanValue.True:
                    if (!guiInfo.sleeping) {
                        return false;
                    }
                    break;
                case AnimationBoolean.BooleanValue.False:
                    if (guiInfo.sleeping) {
                        return false;
                    }
                    break;
            }
            // An empty places list accepts every place. Otherwise guiInfo's current place must
            // equal one of the entries.
            if (places.Length == 0) {
                return true;
            }
            foreach (GUIState.Place place in places) {
                if (guiInfo.getPlace() == place) {
                    return true;
                }
            }
            return false;
        }
    }
}
