/*
 * Forwards StopAnimationInternal calls on this object to the assigned Character.
 */
using UnityEngine;

public class RouteStopAnimation : MonoBehaviour
{
    public Character character;

    protected void StopAnimationInternal(Animation model)
    {
        character.StopAnimationInternal(model);
    
    }
}
