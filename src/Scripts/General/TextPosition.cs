/*
 * Scales the formatter's maxWidth once by screen height over baseHeight; at 1600 pixels high, it
 * doubles.
 */
using UnityEngine;

[RequireComponent(typeof(FontBreakFormatter))]
public class TextPosition : MonoBehaviour {
    public float baseHeight = 800;

	void Awake () {
		FontBreakFormatter formatter = GetComponent<FontBreakFormatter>();
        
        formatter.maxWidth *= Screen.height / baseHeight;        
	}
}
