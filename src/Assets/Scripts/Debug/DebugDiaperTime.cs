/*
 * Debug text box that edits the number after the first word of one objective entry: "X 3" shows 3,
 * and typing 5 stores "X 5" and notifies the objectives data.
 */
using UnityEngine;
using System;

[ RequireComponent (typeof (TextBox)) ] 

public class DebugDiaperTime : MonoBehaviour
{
	public string		objectivesDataString = "objectives";		// Il componente che gestisce gli obbiettivi

	public string		objectiveString = "diaper1";				// Obbiettivo cambato

	protected TextBox textBox;
	protected ObjectiveManager.ObjectiveData objectivesData;

	//--- Start ---
	protected void Start ()
	{
		TextMesh textMesh = GetComponent <TextMesh> ();

		textBox = GetComponent <TextBox> ();
		objectivesData = SwapScene.GetScene (transform).data[objectivesDataString].data as ObjectiveManager.ObjectiveData;		// Il componente che gestisce gli obbiettivi

		try
		{
			// Splitting with no separators breaks on whitespace; a missing key or a one-token
			// entry throws and leaves the box unchanged.
			textBox.text = objectivesData.objectives[objectiveString].Split (default(Char[])) [1];
			textMesh.text = textBox.text;
		}
		catch
		{

		}
	}
	
	//--- textChanged ---
	// Texto cambiato
	protected void	textChanged ()
	{
		try
		{
			// Only the first token is kept; non-numeric text throws before anything is stored.
			string basestring = objectivesData.objectives [objectiveString].Split (default(Char[])) [0];
			objectivesData.objectives [objectiveString] = basestring + " " + Convert.ToInt32 (textBox.text);

			objectivesData.change ();
		}
		catch { };
	}
}
