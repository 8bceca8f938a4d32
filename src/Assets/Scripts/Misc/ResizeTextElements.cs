/*
 * Once, in Awake, scales a text element's font size by the screen aspect ratio, and can also scale
 * one child's transform by the same factor. It uses a TextMesh if the object has one and a TMPro
 * TMP_Text otherwise.
 */
using UnityEngine;

public class ResizeTextElements : MonoBehaviour {

	public Transform child;

	public float resizeWithRatio = 1.7f;
	public float minimumResizeWithRatio = 0.5f;
	public float maximumResizeWithRatio = 1.0f;
	




	// Use this for initialization
	protected void Awake () {
        TextMesh text = GetComponent<TextMesh>();
        if (text == null) {
            alternativeAwake();
            return;
        }
        // The aspect ratio is divided by resizeWithRatio and then clamped. For example, 1920x1080
        // gives 1.78/1.7 = 1.05, which clamps to 1.0. 1024x768 gives 0.78. Portrait 1080x1920
        // gives 0.33, which clamps to 0.5.
        float defaultResizeWithRatio = Mathf.Clamp((float)Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio);
        // The int cast truncates, so size 40 at factor 0.78 becomes 31.
        text.fontSize = (int)(text.fontSize * Mathf.Clamp((float)Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio));


        if (child != null)
        {
            child.localScale *= defaultResizeWithRatio;

        }
	}

    
	protected void Start () {
	}

    /// <summary>
    /// Applies the same aspect-ratio scaling to a TMP_Text component, and is reached only when no
    /// TextMesh was found.
    /// </summary>
    protected void alternativeAwake()
    {
        TMPro.TMP_Text text = GetComponent<TMPro.TMP_Text>();
        float defaultResizeWithRatio = Mathf.Clamp((float)Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio);
        text.fontSize = (int)(text.fontSize * Mathf.Clamp((float)Screen.width / (float)Screen.height / resizeWithRatio, minimumResizeWithRatio, maximumResizeWithRatio));

        if (child != null)
        {
            child.localScale *= defaultResizeWithRatio;

        }
    }
}
