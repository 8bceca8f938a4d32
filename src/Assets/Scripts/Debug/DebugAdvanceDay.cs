using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Permette di mettere un TextBox dove è possibile cambiare giorni impostati su un obiettivo.
/// </summary>

[ RequireComponent (typeof (TextMesh)) ]

public class DebugAdvanceDay : MonoBehaviour
{
	public string		objectivesDataString = "objectives";		// Il componente che gestisce gli obbiettivi
	
	public string		objectiveString = "diaper1";				// Obbiettivo cambato
	
	public Color		baseColor = Color.white;
	public Color		confirmColor = Color.green;				// Colore quando giorni aggancorati
	
	public float		transitionTime = 1;

	public int			days = 1;

	//--- Properties ---
	protected ObjectiveManager.ObjectiveData objectivesData;		// Il componente che gestisce gli obbiettivi

	protected TextMesh	textMesh;					// Testo da colorare
	
	//--- Start ---
	protected void Start ()
	{
		objectivesData = SwapScene.GetScene (transform).data[objectivesDataString].data as ObjectiveManager.ObjectiveData;		// Il componente che gestisce gli obbiettivi
	
		textMesh = GetComponent <TextMesh> ();
	}

	//--- ActionSelected ---
	protected void	ActionSelected ()
	{
		StartCoroutine (action ());
	}
	
	//--- action --------
	protected IEnumerator action ()
	{
		// changeDays gets the negated count: with days 1 it receives -1.
		objectivesData.changeDays (-days);
		
		textMesh.color = confirmColor;
		yield return new WaitForSeconds (transitionTime);
		textMesh.color = baseColor;

		// Listeners are notified only after the confirm color has shown for transitionTime
		// seconds.
		objectivesData.change ();
	}
}
