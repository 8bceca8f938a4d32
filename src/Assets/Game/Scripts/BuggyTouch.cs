/*
 * Receives the touch3D, dragTouch3D and releaseTouch3D messages sent to its collider and forwards
 * them to the buggy's automata.
 */
using UnityEngine;

public class BuggyTouch : MonoBehaviour
{
    public OpenBuggy buggy;

    void touch3D(AutomataBankTouch3D.Touch3DType postimes)
    {
        buggy.automata.touched(postimes, transform);
    }
    void dragTouch3D(Vector2 deltaPosition)
    {
        buggy.automata.drag(deltaPosition, false);
    }
    void releaseTouch3D()
    {
        buggy.automata.stopDrag();
    }
}
