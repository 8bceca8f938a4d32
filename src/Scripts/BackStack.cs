using System.Collections.Generic;
using UnityEngine;

// The stack of the scene's open layers. goBack(x) closes the layers down to x and then x itself; the device Back
// key (Escape) goes back on the top layer while backWithBack is true and nothing locks it (an animation or a fade:
// locked; the sync-conflict box: blockForSync).
public class BackStack : MonoBehaviour
{
	public bool locked;
	public bool backWithBack = true;
	public bool blockForSync;
	// Set by a layer while it closes: the next goBack of this frame is skipped.
	[HideInInspector]
	public bool skipNextElement;
	// Set by a layer while it closes: that layer is closed after it.
	[HideInInspector]
	public IBackStack removeNextElement;

	protected List<IBackStack> stack = new List<IBackStack>();

	public static BackStack getBackStack()
	{
		return MySceneManager.getCurrent().backStack;
	}

	public void addToStack(IBackStack element)
	{
		stack.Remove(element);
		stack.Add(element);
	}

	public void removeElement(IBackStack element)
	{
		stack.Remove(element);
	}

	public void goBack(IBackStack element)
	{
		if (skipNextElement)
		{
			skipNextElement = false;
			return;
		}
		int i = stack.IndexOf(element);
		if (i >= 0)
		{
			for (int top = stack.Count - 1; top > i; top--)
			{
				IBackStack above = stack[top];
				stack.RemoveAt(top);
				above.back();
			}
		}
		if (!element.back())
			return;
		stack.Remove(element);
		IBackStack next = removeNextElement;
		removeNextElement = null;
		if (next != null)
			goBack(next);
	}

	// The user's Back (the device key or a back button) on the top layer.
	public bool goBackOnTop()
	{
		if (locked || blockForSync || !backWithBack || stack.Count == 0)
			return false;
		goBack(stack[stack.Count - 1]);
		return true;
	}

	protected void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			goBackOnTop();
	}

	protected void LateUpdate()
	{
		skipNextElement = false;
	}

	protected void changeScene(SwapScene scene)
	{
		stack.Clear();
		locked = false;
		blockForSync = false;
		removeNextElement = null;
	}
}
