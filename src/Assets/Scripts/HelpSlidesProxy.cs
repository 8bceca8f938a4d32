/*
 * Forwards a touch gesture to the same gated ButtonClicked path.
 */
using UnityEngine;

public class HelpSlidesProxy : MonoBehaviour, TouchGesture.ITouchGesture {

	// Conteúdo
	public HelpSlides helpSlides;
		
	void TouchGesture.ITouchGesture.act ()
	{
		helpSlides.ButtonClicked ();
	}
}
