using UnityEngine;

// An action of an area: act() runs when an item of its type is dropped on the area (or the area is used),
// partialAct(true/false) while such an item starts or stops hovering over it.
public class AreaActionBase : MonoBehaviour
{
	[HideInInspector]
	public bool activedArea = true;
	public bool skipInEnumerations;

	public virtual InputHighlighterButton.DraggingType type
	{
		get { return InputHighlighterButton.DraggingType.Other; }
	}

	public virtual bool alwaysEnable
	{
		get { return false; }
	}

	public virtual void act()
	{
	}

	public virtual void partialAct(bool highlight)
	{
	}
}
