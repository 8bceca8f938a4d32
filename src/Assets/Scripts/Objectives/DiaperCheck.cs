/*
 * Opens the referenced object viewer on the diaper: dirty shows object 0 among the others with
 * swipe on, clean shows object 1 alone with swipe off.
 */
using UnityEngine;

/// <summary>
/// Visualizza il pannolino vecchio/nuovo
/// </summary>

public class DiaperCheck : AreaActionBase
{
	public bool		dirty;											// Se true, pannolino sporco

	public override InputHighlighterButton.DraggingType type
	{
		get { return InputHighlighterButton.DraggingType.Observe; }
	}
	
	protected ObjectViewer				viewer;
	protected ObjectViewerInput			input;

	[HideInInspector]
	public ObjectiveDiaper		objective;

	protected void setup ()
	{
		// Viewer and input come from the Reference target once and are then cached.
		if (viewer != null)
			return;

		viewer = GetComponent <Reference> ().referenced.GetComponent <ObjectViewer> ();
		input = GetComponent <Reference> ().referenced.GetComponent <ObjectViewerInput> ();
	}

	public override void act ()
	{
		setup ();

		// The optional objective is prepared before the viewer is configured and expanded.
		if (objective != null)
			objective.setupDiaper ();

		if (dirty)
		{
			viewer.centralObject = 0;
			viewer.showOtherObjects = true;
			input.swipeEnabled = true;
		}
		else
		{
			viewer.centralObject = 1;
			viewer.showOtherObjects = false;
			input.swipeEnabled = false;
		}

		viewer.expand ();
	}
}
