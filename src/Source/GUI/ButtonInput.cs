using UnityEngine;

// A button of an icon bar. A tap, unless its bar has disabled it, toggles it (clicked) and sends clickAction and
// ButtonClicked to its object; the bar's ButtonClicked(button) does the same for that button. Dragged out of the
// bar, the button follows the finger: its object gets ButtonContinueDragging while it moves and ButtonDragged
// where it is let go, then the button goes back to its place. A button that opens a viewer is dragged only when
// the viewer lets its chosen item go (ObjectViewer.draggable).
[RequireComponent(typeof(MyButton))]
public class ButtonInput : MonoBehaviour, TouchGesture.ITouchGesture, DragGesture.IDragGesture
{
	public bool clickable = true;
	public bool draggable = true;

	[HideInInspector]
	public bool skipNextDeselect;
	[HideInInspector]
	public bool skipNextDeselect2;

	public bool inDrag { get; protected set; }

	protected bool _clicked;
	protected bool outOfBar;
	protected Vector3 home;

	protected MyButton button { get { return GetComponent<MyButton>(); } }
	protected BarDragInfo bar { get { return GetComponentInParent<BarDragInfo>(); } }

	public bool clicked
	{
		get { return _clicked; }
		set
		{
			_clicked = value;
			button.pressIcon(value);
			BarDragInfo b = bar;
			if (b != null)
				b.setActiveButton(value ? button : b.activeButton == button ? null : b.activeButton);
		}
	}

	protected void Start()
	{
		setupActions();
	}

	// The tap and the drag follow clickable and draggable.
	public void setupActions()
	{
		foreach (TouchGesture t in GetComponents<TouchGesture>())
			t.enabled = clickable;
		foreach (DragGesture d in GetComponents<DragGesture>())
			d.enabled = draggable;
	}

	public void selectAndClick()
	{
		if (_clicked)
			return;
		clicked = true;
		SendMessage("clickAction", SendMessageOptions.DontRequireReceiver);
	}

	public void unselect()
	{
		if (skipNextDeselect)
		{
			skipNextDeselect = false;
			return;
		}
		if (skipNextDeselect2)
		{
			skipNextDeselect2 = false;
			return;
		}
		if (_clicked)
			clicked = false;
	}

	void TouchGesture.ITouchGesture.act()
	{
		BarDragInfo b = bar;
		if (!clickable || (b != null && b.disabledButtons.Contains(gameObject)))
			return;
		clicked = !_clicked;
		SendMessage("clickAction", SendMessageOptions.DontRequireReceiver);
		SendMessage("ButtonClicked", SendMessageOptions.DontRequireReceiver);
	}

	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		if (!draggable || info.ping)
			return;
		BarDragInfo b = bar;
		if (info.start)
		{
			ObjectViewer viewer = GetComponent<ObjectViewer>();
			if (viewer != null && !viewer.draggable)
				return;
			inDrag = true;
			outOfBar = false;
			home = button.position;
			if (b != null)
			{
				b.currentDragging = true;
				b.stopAutoRetract();
			}
		}
		if (!inDrag)
			return;
		outOfBar |= b == null || !b.area.Contains(info.endPos);
		MyButton.DragInfo dragInfo = new MyButton.DragInfo { button = gameObject, position = info.endPos };
		if (outOfBar)
			button.position = new Vector3(info.endPos.x, info.endPos.y, home.z);
		if (info.stop)
		{
			if (outOfBar)
				SendMessage("ButtonDragged", dragInfo, SendMessageOptions.DontRequireReceiver);
			button.position = home;
			inDrag = false;
			if (b != null)
			{
				b.currentDragging = false;
				b.autoRetract();
			}
		}
		else if (outOfBar)
			SendMessage("ButtonContinueDragging", dragInfo, SendMessageOptions.DontRequireReceiver);
	}
}
