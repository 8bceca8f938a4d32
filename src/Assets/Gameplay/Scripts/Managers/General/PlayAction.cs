/*
 * Forwards a selection to the configured AreaActionBase by calling its act.
 */
using UnityEngine;

public class PlayAction : MonoBehaviour {

    public AreaActionBase receiver;

    public void objectSelected()
    {
        receiver.act();
    }
}
