/*
 * Each frame walks every current touch and passes it, by phase, to one of four assignable
 * delegates: begin, move, end or cancel. Several touches in one frame give several calls, in the
 * order of Input.touches.
 */
using UnityEngine;

public class AutomataBankBasicTouches : MonoBehaviour
{
    public delegate void TouchDelegateType(Touch info);

    public TouchDelegateType BeginTouchDelegate;
    public TouchDelegateType EndTouchDelegate;
    public TouchDelegateType CancelTouchDelegate;
    public TouchDelegateType MoveTouchDelegate;

    void Update()
    {
        foreach (Touch info in Input.touches)
        {
            switch (info.phase)
            {
                case TouchPhase.Began:
                    if (BeginTouchDelegate != null)
                    {
                        BeginTouchDelegate(info);
                    }
                    break;
                case TouchPhase.Moved:
                    if (MoveTouchDelegate != null)
                    {
                        MoveTouchDelegate(info);
                    }
                    break;
                case TouchPhase.Ended:
                    if (EndTouchDelegate != null)
                    {
                        EndTouchDelegate(info);
                    }
                    break;
                case TouchPhase.Canceled:
                    if (CancelTouchDelegate != null)
                    {
                        CancelTouchDelegate(info);
                    }
                    break;
                // Stationary touches land here and are dropped, as are phases whose delegate is
                // null.
                default:
                    break;
            }
        }
    }
}
