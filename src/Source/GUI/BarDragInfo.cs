using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The slide-out bar of icon buttons. expansion goes from 0 (retracted: the bar moved by retractOffset, in
// viewport units) to 1 (out); animate and a drag along the bar move it, and the receiver gets the
// barExpansion(expanded) message when an animation ends. When auto-retract runs, the bar goes back in after
// retractTime seconds without use. A button dragged out of the bar is dropped on the area that dropArea finds.
public class BarDragInfo : MonoBehaviour, DragGesture.IDragGesture
{
	public Rect viewportArea = new Rect(0f, 0f, 0.15f, 1f);
	public Vector3 retractOffset = new Vector3(-0.15f, 0f, 0f);
	public float animationTime = 0.3f;
	public float retractTime = 5f;
	public DropArea dropArea;
	public List<GameObject> disabledButtons = new List<GameObject>();

	[HideInInspector]
	public MyButton activeButton;
	[HideInInspector]
	public bool currentDragging;
	[HideInInspector]
	public Component receiver;

	protected float _expansion = 1f;
	protected Vector3 outPosition;
	protected bool retracting;
	protected float retractAt = -1f;

	public float expansion
	{
		get { return _expansion; }
	}

	public MyButton[] buttons
	{
		get { return GetComponentsInChildren<MyButton>(true); }
	}

	// The bar on the screen, in pixels, where it stands now.
	public Rect area
	{
		get
		{
			Vector3 offset = retractOffset * (1f - _expansion);
			return new Rect((viewportArea.x + offset.x) * Screen.width, (viewportArea.y + offset.y) * Screen.height,
				viewportArea.width * Screen.width, viewportArea.height * Screen.height);
		}
	}

	protected void Awake()
	{
		outPosition = transform.localPosition;
	}

	protected void setExpansion(float e)
	{
		_expansion = Mathf.Clamp01(e);
		transform.localPosition = outPosition + retractOffset * (1f - _expansion);
	}

	public void instantExpansion(bool expand)
	{
		StopCoroutine("animation");
		setExpansion(expand ? 1f : 0f);
	}

	public void animate(bool contract)
	{
		StopCoroutine("animation");
		StartCoroutine("animation", contract ? 0f : 1f);
	}

	protected IEnumerator animation(float end)
	{
		float start = _expansion;
		float time = Time.time;
		while (_expansion != end)
		{
			yield return null;
			setExpansion(animationTime > 0 ? Mathf.Lerp(start, end, (Time.time - time) / animationTime) : end);
		}
		if (receiver != null)
			receiver.SendMessage("barExpansion", _expansion == 1f, SendMessageOptions.DontRequireReceiver);
		if (_expansion == 1f)
			autoRetract();
	}

	public void startAutoRetract()
	{
		retracting = true;
		autoRetract();
	}

	public void autoRetract()
	{
		if (retracting)
			retractAt = Time.time + retractTime;
	}

	public void stopAutoRetract()
	{
		retractAt = -1f;
	}

	protected void Update()
	{
		if (retractAt < 0 || currentDragging || activeButton != null)
			return;
		if (Time.time >= retractAt)
		{
			retractAt = -1f;
			animate(true);
		}
	}

	// The area under a point outside the bar that takes an item of this type and these properties.
	public DropArea getArea(Vector3 position, InputHighlighterButton.DraggingType type, SlotObject.Property[] properties)
	{
		if (dropArea == null || area.Contains((Vector2)position))
			return null;
		return dropArea.drop(position, type, properties);
	}

	public void setActiveButton(MyButton button)
	{
		activeButton = button;
		setupActives();
	}

	// A button is usable when it is not disabled and no other button is active.
	public void setupActives(bool fast = false)
	{
		foreach (MyButton button in buttons)
		{
			bool usable = !disabledButtons.Contains(button.gameObject) && (activeButton == null || activeButton == button);
			if (usable)
				button.setActive(fast ? 0f : button.fadeTime);
			else
				button.setInactive(fast ? 0f : button.fadeTime);
		}
		autoRetract();
	}

	// A click on one of its buttons, as a tap on it would be (the games send it to open the book at their end).
	protected void ButtonClicked(GameObject button)
	{
		((TouchGesture.ITouchGesture)button.GetComponent<ButtonInput>()).act();
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		Vector2 outward = -new Vector2(retractOffset.x * Screen.width, retractOffset.y * Screen.height);
		if (info.start)
			stopAutoRetract();
		if (info.stop)
			animate(Vector2.Dot(info.delta, outward) < 0);
	}
}
