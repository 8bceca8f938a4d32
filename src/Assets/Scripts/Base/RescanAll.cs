/*
 * When it gets the instantiated or deleted message, uses the scene's input stack if none is
 * assigned, calls rescan(false) on it, then asks each drop area to rescan.
 */
using UnityEngine;

public class RescanAll : MonoBehaviour {
    public InputStack input;
    public DropArea[] areas;
    protected void instantiated()
    {
        if (input == null)
        {
            input = SwapScene.GetScene(null).inputStack;
        }
        input.rescan(false);
        foreach(DropArea area in areas)
        {
            area.rescan();
        }
    }

    protected void deleted()
    {
        instantiated();
    }
}
