/*
 * Turns drag and two-finger gestures into a clamped look rotation and field-of-view zoom for this
 * camera, and animates the camera either back to identity at naturalZoom or toward the baby
 * transform at babyZoom. Start caches the gesture components and the back stack, and OnEnable
 * calls it itself. Enabling or disabling the component switches the gesture receivers and the
 * extra behaviours on or off. Changes are reported to the shared GUIInfo through its flags and
 * change().
 */
using UnityEngine;
using System.Collections;


[RequireComponent (typeof (Camera), typeof (DragGesture))]


public class CameraRotation : MonoBehaviour , DragGesture.IDragGesture, TwoFingersGestures.ITwoFingersGestures
{
	//- Inspector ----

	public float		horizontalDragPower = 0.01f;
	public float		verticalDragPower = 0.01f;
	public float		maxHorizontal =  1;
	public float		minHorizontal = -1;
	public float		maxVertical =  1;
	public float		minVertical = -1;

	public float		zoomPower = 1;											// Quanto zooma la camera per ogni gesto bizantino
	/// <summary>
	/// These are field-of-view degrees, so maxZoom must be the smaller value: rotoScale uses
	/// maxZoom as the lower clamp bound and minZoom as the upper one.
	/// </summary>
	public float		maxZoom = 40;											// Zoom massimo
	public float		minZoom = 60;											// Zoom minimo
	public float		naturalZoom = 40;										// Zoom naturale
	public bool			permitZoom = true;										// True se è permesso lo zoom 

	public float		babyZoom = 40;											// Livello di zoom se zoomando sul bambino?

	public Camera		fovCamera;

	public Transform	baby;

	[HideInInspector]
	public bool			skipEnabling = false;



	//- Public methods --

	public ButtonRotation	buttonRotation;

	/// <summary>
	/// Acts only when buttonRotation is set; ButtonInput is fetched lazily on the first call, and
	/// the button is unselected before backStack.goBack is called with buttonRotation.
	/// </summary>
	public void	back ()
	{
		if (buttonRotation != null)
		{
			if (buttonInput == null)
				buttonInput = buttonRotation.GetComponent <ButtonInput> ();
			buttonInput.unselect ();
			buttonInput.skipNextDeselect2 = true;

			backStack.goBack (buttonRotation);
		}
	}

	public bool			actived
	{
		get
		{ return _activated; }
		set
		{
			// Before Start has run, the bar is looked up here so auto-retraction can still be
			// toggled.
			if (!initialized && buttonInput != null)
			{
				bar = buttonInput.GetComponentInParent <BarDragInfo> ();
			}

			if (bar != null)
			{
				if (value)
				{
					bar.stopAutoRetract ();
				}
				else
					bar.autoRetract ();
			}


			guiInfo.cameraActived = value;

			_activated = value;
		}
	}

	//- Properties --

	protected Quaternion	currentRotation;										// Rotazione attuale della telecamera
	protected float			currentZoom;											// Zoom attuale della telecamera

	protected DragGesture			drag;
	protected TwoFingersGestures	zoom;

	public MonoBehaviour[]			behaviours;

	protected BackStack		backStack;
	protected GUIInfo		guiInfo;

	protected bool			_activated;

	protected ButtonInput	buttonInput;

	protected BarDragInfo	bar;

	protected bool			initialized = false;

	//--- Awake ---------
	protected void Awake ()
	{
		if (guiInfo == null)
			guiInfo = SwapScene.GetScene (transform).GetComponentInChildren <GUIInfo> ();
	}

	//--- Start ---------
	protected void Start ()
	{
		// OnEnable calls Start before Unity does, so a later call returns at once when drag is
		// already cached.
		if (drag != null)
			return;

		if (fovCamera == null)
			fovCamera = GetComponent <Camera> ();
		
		drag = GetComponent <DragGesture> ();
		zoom = GetComponent <TwoFingersGestures> ();

		backStack = BackStack.getBackStack ();

		if (bar == null && buttonInput != null)
		{
			bar = buttonInput.GetComponentInParent <BarDragInfo> ();
		}

		initialized = true;
	}

	//--- forceEnable ---
	public void forceEnable ()
	{
		// Zoom stays off when permitZoom is false; drag and the extra behaviours are switched on
		// regardless.
		if (permitZoom)
			zoom.enabled = true;
		drag.enabled = true;
		foreach (MonoBehaviour m in behaviours)
			m.enabled = true;
	}

	//--- forceDisable ---
	public void forceDisable ()
	{
		drag.enabled = false;
		if (zoom != null)
			zoom.enabled = false;
		foreach (MonoBehaviour m in behaviours)
			m.enabled = false;
	}

	//--- OnEnable ------
	protected void OnEnable ()
	{
		Start ();

		// skipEnabling lets the component be enabled while gestures stay off until forceEnable is
		// called.
		if (!skipEnabling)
			forceEnable ();

		guiInfo.change ();
	}

	//--- OnDisable -----
	protected void OnDisable ()
	{
		forceDisable ();

		guiInfo.change ();
	}

	//--- DragGesture Receiver ---
	void DragGesture.IDragGesture.drag (DragGesture.DragInfo info)
	{
		// The rotation is captured once per drag; each later call rebuilds it from that capture
		// plus the delta, not from the current frame.
		if (info.start)
		{
			guiInfo.cameraReseted = false;
			guiInfo.change ();

			currentRotation = GetComponent <Camera> ().transform.localRotation;
		}

		Vector2 delta = info.delta;

		float	vdp = delta.y * verticalDragPower;
		float	hdp = delta.x * horizontalDragPower;


		Vector3 vangle = currentRotation.eulerAngles;
		float	vv = vangle.x;
		// Euler angles come back in 0..360; shifting values above 180 turns 350 into -10, so the
		// small symmetric limits work.
		if (vv > 180)
			vv -= 360;

		float	hh = currentRotation.eulerAngles.y;
		if (hh > 180)
			hh -= 360;

		float 	v = Mathf.Clamp (vdp + vv, minVertical, maxVertical);
		// Yaw is applied negated, so hh is subtracted to recover h; with no pitch, yaw 359 gives
		// hh -1 and h = hdp + 1, clamped to 1 by default.
		float 	h = Mathf.Clamp (hdp - hh, minHorizontal, maxHorizontal);

		GetComponent <Camera> ().transform.localRotation = Quaternion.Euler (v, 0, 0) * Quaternion.Euler (0, -h, 0);
	}

	//--- TwoFingersGestures Receiver ---
	void TwoFingersGestures.ITwoFingersGestures.rotoScale (TwoFingersGestures.RotoScaleInfo info)
	{
		if (info.start)
			currentZoom = fovCamera.fieldOfView;

		// Pinch-in divides the change by zoomPower, spreading multiplies it: zoomPower 2 and
		// deltaSize 1.5 give z 2, FOV 60/2 = 30, clamped up to 40.
		float	z = (info.deltaSize - 1) / zoomPower + 1;

		if (info.deltaSize > 1)
			z = (info.deltaSize - 1) * zoomPower + 1;



		fovCamera.fieldOfView = Mathf.Clamp (currentZoom / z, maxZoom, minZoom);
	}


	//--- resetRotation -------
	public void	resetRotation (float time)
	{
		// Cancels any running reset or zoom so only one animation drives the camera.
		StopAllCoroutines ();
		StartCoroutine (doReset (time));
	}

	//--- zoomBaby ------------
	public void	zoomBaby (float time)
	{
		if (baby == null)
			return;

		guiInfo.cameraReseted = false;
		guiInfo.change ();

		StopAllCoroutines ();
		StartCoroutine (doZoom (time));
	}

	//--- doZoom --------------
	protected IEnumerator	doZoom (float time)
	{
		float 		startTime = Time.time;
		Quaternion	startRotation = GetComponent <Camera> ().transform.localRotation;				// Current
		float		startFov = GetComponent <Camera> ().fieldOfView;

		// LookAt only computes the target rotation; the start rotation is restored before the
		// first yield, so no frame shows the jump.
		transform.LookAt (baby);
		Quaternion	endRotation = GetComponent <Camera> ().transform.localRotation;					// Baby
		GetComponent <Camera> ().transform.localRotation = startRotation;

		do										// Interpola dalla posizione attuale a quella del bambino in TIME
		{
			yield return null;
			// Slerp and Lerp clamp t, so the final pass lands exactly on target; with time 0, t is
			// infinite after one frame.
			float	t = (Time.time - startTime) / time;

			GetComponent <Camera> ().transform.localRotation = Quaternion.Slerp (startRotation, endRotation, t);
			GetComponent <Camera> ().fieldOfView = Mathf.Lerp (startFov, babyZoom, t);
		}
		while (Time.time - startTime < time);

		guiInfo.cameraReseted = false;
		guiInfo.change ();
	}
	
	//--- doReset -------------
	protected IEnumerator	doReset (float time)
	{
		guiInfo.change ();

		float 		startTime = Time.time;
		Quaternion	startRotation = GetComponent <Camera> ().transform.localRotation;				// Current
		float		startFov = GetComponent <Camera> ().fieldOfView;
		Quaternion	endRotation = Quaternion.identity;												// Default

		do										// Interpola dalla posizione attuale a quella naturale in TIME
		{
			yield return null;
			float	t = (Time.time - startTime) / time;

			GetComponent <Camera> ().transform.localRotation = Quaternion.Slerp (startRotation, endRotation, t);
			GetComponent <Camera> ().fieldOfView = Mathf.Lerp (startFov, naturalZoom, t);
		}
		while (Time.time - startTime < time);

		// Snaps to the exact end values before the camera is marked as reset.
		GetComponent <Camera> ().transform.localRotation = endRotation;
		GetComponent <Camera> ().fieldOfView = naturalZoom;

		guiInfo.cameraReseted = true;

		guiInfo.change ();
	}
}
