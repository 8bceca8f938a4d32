/*
 * Calls act on the linked PlayAnimation when this object receives ActionSelected.
 */
using UnityEngine;

public class PlayAnimationAction : MonoBehaviour {
    
    public PlayAnimation playAnimation;

    protected void ActionSelected()
    {
        playAnimation.act();
    }
}
