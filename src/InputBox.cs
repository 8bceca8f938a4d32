using UnityEngine;
// ritorna  il  testo  d'input  tramite  una  semplice  GUI
public class InputBox : MonoBehaviour
{

	public GUISkin style;
	//grandezza e posizione della finestra
	public Rect position;
	public string text = string.Empty;
 
	/// <summary>
	/// This runs on every GUI event. Focus is forced back to the field each time.
	/// </summary>
	void OnGUI(){
	    //nome  del  controllo  in  focus    
		GUI.SetNextControlName("inputField");
 		//controllo text field 
		text = GUI.TextField(position,text,style.textField);
		GUI.SetNextControlName("MyTextField");
		//mette il  focus  sulla  text  field 
		GUI.FocusControl("inputField");
        }
}
