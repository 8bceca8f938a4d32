/*
 * Shifts a RectTransform horizontally by currentX, measured from the anchored position captured in
 * Start, and applies it only when currentX changes.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class MoveIcon : MonoBehaviour {
    public float currentX;

    protected float oldX;
    protected RectTransform rectTransform;
    protected Vector2 position;

    protected void Start () {
        this.rectTransform = GetComponent<RectTransform>();
        this.position = this.rectTransform.anchoredPosition;
	}
	
	private void Update () {
	    if(this.oldX != this.currentX){
            Vector2 pos = this.position;
            // The offset is added to the stored start position, not the current one, so changes
            // don't accumulate: setting 5 and then 8 ends at start+8.
            pos.x += this.currentX;
            this.oldX = this.currentX;
            this.rectTransform.anchoredPosition = pos;
        }
	}
}
