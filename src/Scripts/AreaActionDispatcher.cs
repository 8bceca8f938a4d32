using UnityEngine;

// Hands an item dropped on (or hovering over) the area to the area's actions of the item's type.
public class AreaActionDispatcher : MonoBehaviour
{
	protected bool active(AreaActionBase action, InputHighlighterButton.DraggingType type)
	{
		return action.type == type && action.activedArea && (action.enabled || action.alwaysEnable);
	}

	public void dispatchAction(InputHighlighterButton.DraggingType type)
	{
		foreach (AreaActionBase action in GetComponents<AreaActionBase>())
			if (active(action, type))
				action.act();
	}

	public void dispatchPartialAction(InputHighlighterButton.DraggingType type, bool highlight)
	{
		foreach (AreaActionBase action in GetComponents<AreaActionBase>())
			if (active(action, type))
				action.partialAct(highlight);
	}
}
