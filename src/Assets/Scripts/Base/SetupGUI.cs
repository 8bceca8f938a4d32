using UnityEngine;

/// <summary>
/// Works out an icon size from the screen height and broadcasts it, together with a touch area, the
/// spacing and the icon count, to this object and its children as messages no one is required to
/// handle. It runs in Awake and whenever resendGuiSetup is called.
/// </summary>
public class SetupGUI : MonoBehaviour {
    public float iconPortion = 0.7f;
    public float iconNumber = 5;
    public float minimumSize = 32;
    public float maximumSize = 128;
    public float touchAreaAdd = 0.1f;
    public bool withoutMaxSize = true;

    public void resendGuiSetup() {
        float screenHeight = Screen.height;
        // Example: height 1000, portion 0.7 and 5 icons give 140. With the maximum applied that
        // clamps to 128; without it, only the 32 minimum applies, so it stays 140.
        float baseSize = screenHeight * iconPortion / iconNumber;
        float size;
        if (withoutMaxSize) {
            size = Mathf.Max(baseSize, minimumSize);
        }else {
            size = Mathf.Clamp(baseSize, minimumSize, maximumSize);
        }
        // For 140, sizem is -70 and sizep is 140, giving a square centred on the origin.
        float sizem = -Mathf.Ceil(size / 2f);
        float sizep = -sizem * 2f;
        BroadcastMessage("resizeIcon", new Rect(sizem, sizem, sizep, sizep), SendMessageOptions.DontRequireReceiver);
        // Adds ceil(140 * 0.1 / 2) = 7 on every side, so the touch rect is -77, -77, 154, 154.
        float touchAreaNumber = Mathf.Ceil(sizep * touchAreaAdd / 2f);
        BroadcastMessage("resizeTouchSizeIcon", new Rect(sizem - touchAreaNumber, sizem - touchAreaNumber, sizep + touchAreaNumber * 2, sizep + touchAreaNumber * 2), SendMessageOptions.DontRequireReceiver);
        // Each icon gets height / iconNumber of screen; what is left is spacing: 1000 / 5 - 140 =
        // 60.
        float space = screenHeight / iconNumber - sizep;
        BroadcastMessage("resizeIconInterSpace", space, SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("numberOfIcons", iconNumber, SendMessageOptions.DontRequireReceiver);
    }

    void Awake() {
        resendGuiSetup();
    }

    public void update() {
        BroadcastMessage("updateSync", SendMessageOptions.DontRequireReceiver);
    }
}
