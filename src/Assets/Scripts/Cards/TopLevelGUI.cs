/*
 * Drags a reference transform up and down between two world heights taken from screen fractions.
 * It also tracks the TextBox being edited and ends the previous one whenever a new one is set.
 */
using UnityEngine;

public class TopLevelGUI : MonoBehaviour, DragGesture.IDragGesture 
{
	public Transform referenceTransform;
	public Camera referenceCamera;

	public float minDrag;
	public float maxDrag = 1.0f;
	public float depth = 60;

	protected TextBox _activeText;
	protected float minimum;
	protected float maximum;
	protected float start;

	protected bool deactivating;
	
	protected TextBox textBox;

	// per la quota dove mi devo fermare in fase di disegno
	protected float value(float parameter)
	{
		Vector3 vec;
		vec.x = 0;
		vec.y = parameter * Screen.height + Screen.height / 2f;
		vec.z = depth;
		vec = referenceCamera.ScreenToWorldPoint(vec);
		return vec.y;
	}

	public TextBox activeText 
	{
		get
		{
			return _activeText;
		}
		set
		{
			// The flag blocks re-entry, because end() on the old TextBox assigns activeText itself
			// and those nested assignments must be ignored.
			if(deactivating) return; //previene richieste intrinseche

			deactivating = true;
			if(_activeText != null) _activeText.end();
			_activeText = value;
			deactivating = false;
		}
	}
	
	protected void OnEnable() 
	{
		minimum = value(minDrag);
		maximum = value(maxDrag);
	
		GetComponent<InputObject>().enabled = true; //mi attivo al risveglio
		textBox = transform.parent.GetComponent<TextBox>();
	}
	protected void OnDisable() 
	{
		GetComponent<InputObject>().enabled = false; //mi disattivo al sonno
	}
	
	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		if(info.start)
		{
			start = referenceTransform.localPosition.y;
		}

		// Dragging (maxDrag - minDrag) screen heights covers the whole world range, added to the
		// height at drag start and then clamped.
		var vec = referenceTransform.localPosition;

		//sposto il valore della camera
		vec.y = Mathf.Clamp((maximum - minimum) / ((maxDrag - minDrag) * Screen.height) * info.delta.y + start, minimum, maximum);
		referenceTransform.localPosition = vec;

		if(info.stop)
		{
			// At drag end, child TextBoxes rebuild their screen rectangles for the new position.
			BroadcastMessage("generateRect", false, SendMessageOptions.DontRequireReceiver);
		}
	}
}
