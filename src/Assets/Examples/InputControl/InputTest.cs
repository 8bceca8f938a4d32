/*
 * Enables every input type and logs each acceleration, touch, drag and roto-translate-scale
 * callback. Each callback returns null.
 */
using UnityEngine;

public class InputTest : InputController
{
    private void Awake()
    {
        base.Awake();
        _filter = InputTypes.All;
    }

    protected override int? acceleration(Vector3 acceleration)
    {
        Debug.Log("Acceleration " + acceleration.ToString());
        return null;
    }

    protected override int? touch(InputTypes.TouchInfo info, bool end)
    {
        Debug.Log("PartialTouch " + info.n + " " + end.ToString());
        return null;
    }

    protected override int? drag(InputTypes.DragInfo info, bool end)
    {
        Debug.Log("Drag");
        return null;
    }

    protected override int? rotoTranslateScale(InputTypes.RotoTranslateScaleInfo info, bool end)
    {
        // Only the first entry of currentBehaviours is logged.
        Debug.Log(info.currentBehaviours[0]);
        return null;
    }

}
