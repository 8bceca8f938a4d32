/*
 * When the sibling selectable text is selected while activated, shows the assigned text box;
 * otherwise nothing happens.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class ShowBoxAction : MonoBehaviour {
	
	public TextBoxShower box;

	protected SelectableText text;

	protected void ActionSelected(){
		if (text == null) {
			text = GetComponent<SelectableText>();
		}

		if (text.activated) {
			box.show();
		}
	}
}
