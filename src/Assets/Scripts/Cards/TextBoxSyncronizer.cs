/*
 * Enables or disables every target SelectableText from the state of the linked text boxes, at
 * Start and whenever a TextBox calls syncronize.
 */
using UnityEngine;

public class TextBoxSyncronizer : MonoBehaviour 
{
	public SelectableText[] targets;
	public TextBox[] texts;
	public TextBox[] mutualTexts;

	protected void Start() 
	{
		syncronize();
	}

	//lo sincronizo con tutti i campi di testo
	public void syncronize()
	{
		var rightValue = true;
		var found = false;
		foreach(var t in texts)
		{
			if(t.GetComponent<InputObject>().enabled)
			{
				found = true;
				if(t.text.Length == 0)
				{
					rightValue = false;
					break;
				}
			}
		}
		var mutualRightValue = true;
		var mutualFound = false;
		foreach(var t in mutualTexts)
		{
			if(t.GetComponent<InputObject>().enabled)
			{
				mutualRightValue = false;
				if(t.text.Length > 0)
				{
					mutualFound = true;
					break;
				}
			}
		}

		// True only when some box in texts is enabled and none of the enabled ones is empty, and
		// in mutualTexts either no box is enabled or an enabled one has text.
		rightValue = rightValue && found && (mutualFound || mutualRightValue);
		update(rightValue);
	}

	protected void update(bool rightValue) 
	{
		foreach(var t in targets) t.enable(rightValue, false, -1, false);
	}
}
