/*
 * Polls DataSync every frame from Start. On a conflict, unless blocked, it blocks the back stack
 * for sync, shows the sync box and calls disableInputs with a null list. It then waits until
 * running is cleared before lifting the block. If the scene has no DataSync, Start ends at once.
 */
using UnityEngine;
using System.Collections;

public class TextBoxShowerSyncronizer : MonoBehaviour {
    public TextBoxShowerSync box;
    public TextBoxShower rateBox;
    public int waitRateForDays = 1;

    [HideInInspector]
    public bool blocked = false;
    [HideInInspector]
    public bool running = false;

    protected DataSync dataSync;
    protected SwapScene scene;

    protected void Awake()
    {
        dataSync = FindObjectOfType(typeof(DataSync)) as DataSync;
        scene = SwapScene.GetScene(transform);
    }

    protected IEnumerator Start()
    {
        if (dataSync != null)
        {
            while (true)
            {
                // Checked again on every frame, so if the conflict is still reported after running
                // clears, the box is shown again.
                if (dataSync.conflicting && !blocked)
                {
                    scene.backStack.blockForSync = true;
                    box.show();
                    running = true;
                    scene.inputStack.disableInputs((System.Collections.Generic.List<InputObject>)null);
                    // Only this class sets running to true, and nothing here sets it back, so the
                    // wait ends only when other code clears it.
                    do
                    {
                        yield return null;
                    } while (running);
                    scene.backStack.blockForSync = false;
                }
                yield return null;
            }
        }
    }
}
