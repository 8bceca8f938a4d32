using UnityEngine;


/// <summary>
/// Permette di modificare il comportamento della HugBaby.
/// </summary>

public class ChangeHugBabyParameters : MonoBehaviour
{
	// Parameters set in Start
	protected AnimationClip	originalFirstClip;
	protected AnimationClip	originalSecondClip;
	protected AnimationClip	originalFirstClipReverse;
	protected AnimationClip	originalSecondClipReverse;
	protected Vector3		originalDisplacementVector;
	protected int			originalReference;
	protected float			originalAnimation1Time;
	protected float			originalAnimation2Time;
	protected bool			originalReenablingDisable;


	public float		animation1Time = 2;									// Tempo prima animazione
	public float		animation2Time = 1;									// Tempo seconda animazione

	//--- Inspector ----

	public HugBaby		hugBaby;											// Il componente che gestisce il contenitore la bambina

	public AnimationClip	firstClip;										// Prima animazione di scale
	public AnimationClip	secondClip;										// Seconda animazione di rotazione
	public AnimationClip	firstClipReverse;								// Prima animazione di scale (alla fine, se Interrupt Reverse)
	public AnimationClip	secondClipReverse;								// Seconda animazione di rotazione (alla fine, se Interrupt Reverse)

	public GameObject	animationToGoBack;									// Colui che riceverà a HugNext all'inizio se non è abilitata una animazione
	public Vector3		displacementVector;									// Vettore di spostamento se la bambina ruota
	public int			reference;											// Reference cercata nella lista raster (vedi Reference)
	public bool			reenablingDisable;									// Se true riabilita HugBaby quando hug terminata

	public bool			endingWithHugTermination;							// True se clienzio quando ricevo anch'io un HugTermination

	//--- Start ---------
	protected void Start ()
	{
		originalFirstClip = hugBaby.firstClip;
		originalSecondClip = hugBaby.secondClip;
		originalFirstClipReverse = hugBaby.firstClipReverse;
		originalSecondClipReverse = hugBaby.secondClipReverse;
		originalDisplacementVector = hugBaby.displacementVector;
		originalReference = hugBaby.referenceEnding;
		originalAnimation1Time = hugBaby.animation1Time;
		originalAnimation2Time = hugBaby.animation2Time;
		originalReenablingDisable = hugBaby.reenablingDisable;
	}

	//--- startPlayAnimation --
	// Avvio bambina con i nuovi paramteri
	protected void	startPlayAnimation (bool reversing)	// Se True sto riavviando la bimba al contrario, quindi termino l'animazione
	{
		if (reversing)
			ending ();
		else
		{
			hugBaby.firstClip = firstClip;
			hugBaby.secondClip = secondClip;
			hugBaby.firstClipReverse = firstClipReverse;
			hugBaby.secondClipReverse = secondClipReverse;
			// animationToGoBack without an IBackStack component leaves this null.
			IBackStack	nextStack = null;
			if (animationToGoBack != null)
				nextStack = animationToGoBack.GetComponent <IBackStack> ();
			hugBaby.animationToGoBack = nextStack;
			hugBaby.animationHugNextReceiver = gameObject;
			hugBaby.displacementVector = displacementVector;
			hugBaby.referenceEnding = reference;
			hugBaby.animation1Time = animation1Time;
			hugBaby.animation2Time = animation2Time;
			hugBaby.reenablingDisable = reenablingDisable;

			// reinitialize comes after every field is set, so HugBaby picks them up together.
			hugBaby.reinitialize ();
		}
	}

	//--- hugTerminated ----
	// Se la bambina riceve un hugTermination, se vuole, termino l'animazione
	protected void	hugTerminated ()
	{
		// Runs ending only when endingWithHugTermination is set; otherwise the new values stay on
		// HugBaby.
		if (endingWithHugTermination)
			ending ();
	}

	//--- ending ---------
	protected void	ending ()
	{
		hugBaby.firstClip = originalFirstClip;
		hugBaby.secondClip = originalSecondClip;
		hugBaby.firstClipReverse = originalFirstClipReverse;
		hugBaby.secondClipReverse = originalSecondClipReverse;
		// These two were not saved at Start, so they are cleared rather than restored.
		hugBaby.animationToGoBack = null;
		hugBaby.animationHugNextReceiver = null;
		hugBaby.displacementVector = originalDisplacementVector;
		hugBaby.referenceEnding = originalReference;
		hugBaby.animation1Time = originalAnimation1Time;
		hugBaby.animation2Time = originalAnimation2Time;
		hugBaby.reenablingDisable = originalReenablingDisable;

		hugBaby.reinitialize ();
	}
}
