using UnityEngine;
using System;

/// <summary>
/// Permette di mettere un TextBox dove è possibile cambiare deltaSeconds nel componente BabyData.
/// </summary>

[ RequireComponent (typeof (TextBox)) ]

public class DebugDeltaSeconds : MonoBehaviour
{
	public string		babyDataString = "baby";		// Nome del data del SwapScene da cui carico BabyData
	
	//--- Properties ---
	protected TextBox	textBox;						// Riferimento a me stesso
	protected BabyData	babyData;						// Il componente che gestisce il baby
	
	//--- Start ---
	protected void Start ()
	{
		TextMesh textMesh = GetComponent <TextMesh> ();

		textBox = GetComponent <TextBox> ();
		babyData = SwapScene.GetScene (transform).data[babyDataString].data as BabyData;		

		textBox.text = babyData.deltaSeconds.ToString ();
		textMesh.text = textBox.text;
	}
	
	//--- textChanged ---
	// Texto cambiato
	protected void	textChanged ()
	{
		// Non-numeric or out-of-range text throws in Convert.ToInt32 and is ignored, so
		// deltaSeconds keeps its value and change is not called.
		try
		{
			babyData.deltaSeconds = Convert.ToInt32 (textBox.text);
			
			babyData.change ();
		}
		catch
		{
		}
	}
}
