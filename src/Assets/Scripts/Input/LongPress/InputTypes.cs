/*
 * Defines bit flags for input event kinds using BitVector32.CreateMask, where each call returns
 * the bit after the mask passed in. It also pairs each in-progress kind with its end kind and
 * declares plain data structs for touches, drags and multi-finger transforms.
 */
using System.Collections.Specialized;
using UnityEngine;

public static class InputTypes
{
    /// <summary>
    /// In declaration order the masks are Acceleration 1, TouchEvent 2, PartialTouch 4, Touch 8,
    /// Drag 16, EndDrag 32, RotoTranslateScale 64, EndRotoTranslateScale 128, Other 256, Cancel
    /// 512, Revert 1024 and Change 2048.
    /// </summary>
    public static readonly int Acceleration = BitVector32.CreateMask();
    public static readonly int Accelerometers = Acceleration;

    public static readonly int TouchEvent = BitVector32.CreateMask(Acceleration);
    public static readonly int PartialTouch = BitVector32.CreateMask(TouchEvent);
    public static readonly int Touch = BitVector32.CreateMask(PartialTouch);
    public static readonly int Touches = PartialTouch | Touch;

    public static readonly int Drag = BitVector32.CreateMask(Touch);
    public static readonly int EndDrag = BitVector32.CreateMask(Drag);
    public static readonly int Drags = Drag | EndDrag;

    public static readonly int RotoTranslateScale = BitVector32.CreateMask(EndDrag);
    public static readonly int EndRotoTranslateScale = BitVector32.CreateMask(RotoTranslateScale);
    public static readonly int TouchScreenMulti = RotoTranslateScale | EndRotoTranslateScale;

    /// <summary>
    /// TouchScreenSingle is 2|12|48 = 62, TouchScreen adds 192 to make 254, and All combines every
    /// bit into 4095.
    /// </summary>
    public static readonly int TouchScreenSingle = TouchEvent | Touches | Drags;
    public static readonly int TouchScreen = TouchScreenSingle | TouchScreenMulti;

    public static readonly int Other = BitVector32.CreateMask(EndRotoTranslateScale);
    public static readonly int Cancel = BitVector32.CreateMask(Other);

    public static readonly int Revert = BitVector32.CreateMask(Cancel);
    public static readonly int Change = BitVector32.CreateMask(Revert);

    public static readonly int All = Accelerometers | TouchScreen | Other | Cancel | Revert | Change;
    public static readonly int None = 0;

    public static readonly int Utilities = Cancel | Revert | Change;

    /// <summary>
    /// The two masks pair up by position: 4 with 8, 16 with 32, and 64 with 128.
    /// </summary>
    public static readonly int Cancellable = PartialTouch | Drag | RotoTranslateScale;
    public static readonly int EndCancellable = Touch | EndDrag | EndRotoTranslateScale;

    /// <summary>
    /// True when evt equals actions, or when evt is an in-progress kind whose end kind is set in
    /// actions. Drag (16) against EndDrag|Touch (40) is true; Touch (8) against Touches (12) is
    /// false, because only equality is tested for it.
    /// </summary>
    public static bool compareEventContinuation(/* continue actual event */ int evt, int actions)
    {
        return evt == actions ||
               (evt == InputTypes.PartialTouch && (actions & InputTypes.Touch) != 0) ||
               (evt == InputTypes.Drag && (actions & InputTypes.EndDrag) != 0) ||
               (evt == InputTypes.RotoTranslateScale && (actions & InputTypes.EndRotoTranslateScale) != 0);
    }

    /// <summary>
    /// Reverses that pairing: an end kind maps to its in-progress kind, and anything else,
    /// including combined masks, maps to None (0).
    /// </summary>
    public static int correspondentCancellableEvent(/* start actual event */ int evt)
    {
        if (evt == Touch)
            return PartialTouch;
        if (evt == EndDrag)
            return Drag;
        if (evt == EndRotoTranslateScale)
            return RotoTranslateScale;
        return None;
    }

    public struct RotoTranslateScaleInfo
    {
        public enum Behaviour { Rotation, Translation, Scale, None };

        public Vector2[] starts;
        public Vector2[] stops;
        public Vector2[] deltas;

        public float time;

        public float speed;
        public float rotation;
        public float scale;

        public Vector2 delta;

        public float rotationStrength;
        public float translationStrength;
        public float scaleStrength;

        public Behaviour[] initialBehaviours;
        public Behaviour[] currentBehaviours;
    }

    public struct DragInfo
    {
        public Vector2 start;
        public Vector2 stop;
        public Vector2 delta;

        public float time;

        public Vector2 speed;

        public bool moving;

        public bool moved;
    }

    public struct TouchInfo
    {
        public Vector2[] positions;
        public Vector2 delta;
        public int n;

        public float startTime;
        public float endTime;
    }

    public struct Event
    {
        public int type;
        public object data;
    }
}
