using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

[RequireComponent (typeof (MyButton))]

public class ButtonShot : MonoBehaviour
{
	public int					startImage = 0;

	public Camera				shotCamera;							// Camera usata per mostrare  i taget presenti nella foto

	public Camera				showShotCamera;						// Camera usata per effettuare lo screenshot (cambia il parametro Culling Mask)
	public Camera				showShotCameraIOS;					// Camera FIX usata per effettuare lo screenshot (cambia il parametro Culling Mask)

	public string				basename = "screenshot {0:yyyy-MM-dd HH:mm:ss}";
	public string				prependName = "i Live ";			// Stringa messa inizio nome foto
	public string				galleryName = "i Live";

	public TextBoxShower		box;							// Campo di testo da mostrare quando bottone disabilitato e utente schiaccia


	[HideInInspector]
	public bool					wait = false;		// True se non posso scattare

	[HideInInspector]
	public bool					inShot;				// True se fin ora di scattare una foto

	public int					referenceRenderer = 15;			// Vedi Reference. Renderer su cui applicare la foto scattata
	public float				time = 0.5f;					// Tempo visualizzazione foto scattata
	public float				quality = 75f;					// Qualità del JPG
	public GameObject			receiver;

	public string				objectsDataString = "objects";
	protected ObjectsData		objectsData;

	protected Texture2D			t1;									// Fa lo screenshot della camera "showShotCamera"
	protected Texture2D			t2;									// Fa lo screenshot del raster
	protected Camera 			currentShotCamera = null;			// Camera creata per effettuare lo screenshot
	protected Renderer			shotRenderer;						// Renderer su cui applicare la foto scattata
	protected ShotManager		diaframma;
	protected AudioSource		audio;


	//--- Start ---------
	protected void Start ()
	{
		objectsData = SwapScene.GetScene (null).data [objectsDataString].data as ObjectsData;
		audio = GetComponent <AudioSource> ();
	}

	//--- clickAction ---
	protected void clickAction ()
	{
		// Without premium, a shot is taken only when a receiver is set; otherwise the text box is
		// shown, if there is one.
		if (!objectsData.premium && receiver == null)
		{
			if (box != null)
				box.show ();
		}
		else
			StartCoroutine (doShot ());
	}

	//--- doShot --------
	protected IEnumerator doShot ()
	{
		// A pending shot waits while wait is true, then gives up if another shot is still running,
		// so two shots never overlap.
		while (wait)
			yield return null;

		if (inShot)
			yield break;

		inShot = true;

		// The previous shot's textures are freed before new ones are allocated at the current
		// screen size.
		if (t1 != null)
			Destroy (t1);
		if (t2 != null)
			Destroy (t2);
		t1 = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
		t2 = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);

		if (currentShotCamera != null)
			Destroy (currentShotCamera.gameObject);
		currentShotCamera = Instantiate (showShotCamera);
		foreach (Reference r in currentShotCamera.GetComponentsInChildren <Reference> (true))
			if (r.reference == referenceRenderer)
			{
				shotRenderer = r.GetComponent <Renderer> ();
				break;
			}



		diaframma = currentShotCamera.GetComponentInChildren <ShotManager> ();
		diaframma.screenshotCamera = shotCamera;
		diaframma.button = this;

		//wait for graphics to render
		yield return new WaitForEndOfFrame();

		//create a texture to pass to encoding
		t2.ReadPixels (new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		t2.Apply ();

		// The active render texture is saved here and restored after shotCamera has drawn into its
		// own temporary target.
		RenderTexture rt = RenderTexture.active;
		RenderTexture tt = currentShotCamera.targetTexture;
		// The temporary target is screen-sized with a 24-bit depth buffer; t1 reads it because it
		// is made the active render texture.
		shotCamera.targetTexture = new RenderTexture (Screen.width, Screen.height, 24);
		RenderTexture.active = shotCamera.targetTexture;
		shotCamera.Render ();
		
		t1.ReadPixels (new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		t1.Apply ();

		Destroy (shotCamera.targetTexture);
		shotCamera.targetTexture = tt;
		RenderTexture.active = rt;


		string path = basename;
		path = galleryName + "/" + path;

		// The {0:...} placeholder in basename takes the current time, giving
		// "galleryName/screenshot yyyy-MM-dd HH:mm:ss".
		path = string.Format (path, DateTime.Now);

		// On iPhone the gallery folder under persistentDataPath is created before the save.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string p = Path.Combine (Application.persistentDataPath, path);
			string file = Path.GetDirectoryName (p);
			Directory.CreateDirectory (file);
		}

		ScreenshotManager.SaveImage (t1, string.Format (path, DateTime.Now), "MyImages", "jpg");

		Renderer r1 = diaframma.GetComponent <Renderer> ();
		r1.enabled = true;
		diaframma.transform.localScale = Vector3.one;
		// bmax.x at unit scale is mapped to the screen's right edge at the same depth, and the
		// scale is that edge's x over bmax.x: with bmax.x 2 and an edge at world x 3, the scale is
		// 1.5.
		Vector3 bmax = r1.bounds.max;
		bmax.y = 0;
		Vector3 min = currentShotCamera.WorldToScreenPoint (bmax);

		min.x = Screen.width;
		min = currentShotCamera.ScreenToWorldPoint (min);

		diaframma.transform.localScale = Vector3.one * min.x / bmax.x;
		diaframma.enabled = true;

		if (audio != null)
			audio.Play ();

		if (shotRenderer != null)
			shotRenderer.material.mainTexture = t2;

		currentShotCamera = null;

		// inShot stays true until the photo has been shown for time seconds and the receiver has
		// been told.
		yield return new WaitForSeconds (time);

		if (receiver != null)
			receiver.SendMessage ("shot", SendMessageOptions.DontRequireReceiver);

		inShot = false;
	}
}
