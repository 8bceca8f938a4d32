/*
 * While enabled, this switches on its own InputObject and looks up the TextBox on its parent, and
 * any drag gesture then calls that TextBox's end to close editing.
 */
using UnityEngine;

[RequireComponent(typeof(DragGesture))]
public class TextBoxExit : MonoBehaviour, DragGesture.IDragGesture {
	protected TextBox textBox;
	
	protected void OnEnable() 
	{
		GetComponent<InputObject>().enabled = true; //mi attivo al risveglio
		textBox = transform.parent.GetComponent<TextBox>();
	}
	protected void OnDisable() 
	{
		GetComponent<InputObject>().enabled = false; //mi disattivo al sonno
	}
	
	void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
	{
		textBox.end();
	}
}
