/*
 * Shows a sequence of help images through a temporary slides camera. ButtonClicked, when allowed,
 * runs start to open the slides or next to advance them. start pauses the buggy, shot button and
 * bar, then builds the camera, finds its plane and fades it in. next swaps the texture, and after
 * the last slide it fades out and restores everything. stop does the same restore at once, without
 * fading. Receivers learn through broadcast slides messages when the slides open and close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HelpSlides : MonoBehaviour {

	public bool actived = true;

	public InputObject[] inputs;
	public Camera slidesCamera;

	public int referencePlane = 20;

	public float time = 1.0f;

	[HideInInspector]
	public bool wait = false;
	public ButtonShot buttonShot;
	public string[] slides;
	public string[] iosSlides;
	public BuggyMover buggy;
	public CrawlAction crawl;

	public InputObject[] backInputs;
	public bool fillBackInputs = false;

	[HideInInspector]
	public bool showed = false;

	[HideInInspector]
	public GameObject receiver = null;

	public string objectiveName;

	protected InputStack inputStack;
	protected BarDragInfo bar;

	protected Camera currentCamera;
	protected Renderer plane;
	
	protected int currentSlide;
	protected bool inTransition;

	// Use this for initialization
	protected void Awake () {
	}

	/// <summary>
	/// A click passes when slides are already showing or no objective is named. It also passes when
	/// the named objective is among the scene's current dynamic objectives.
	/// </summary>
	protected bool selected() {
		// Se já está mostrando, pode fechar
		if (showed) {
			return true;
		}

		// Objetivo
		if (string.IsNullOrEmpty (objectiveName)) {
			return true;
		}

		foreach (Objective objective in MySceneManager.getCurrent().objectiveManager.currentDynamicObjectives) {
			if (objectiveName == objective.objectiveName) {
				return true;
			}
		}

		return false;
	}

	public void ActionSelected() {
		ButtonClicked ();
	}

	public void ButtonClicked() {
		if (!actived) {
			return;
		}

		if (!selected ()) {
			return;
		}

		// Clicks during a fade are ignored, so a new start or next is not begun over one in
		// progress.
		if (inTransition) {
			return;
		}
		
		IEnumerator a;

		if (!showed) {
			a = start();
		} else {
			a = next();
		}

		StartCoroutine (a);
	}

	protected void loadSlide(int i) {
		// Loads the named texture from Resources and puts a copy on the plane's shared material,
		// so every renderer using that material shows it.
		Texture slide = Instantiate(Resources.Load (slides [i])) as Texture;
		plane.sharedMaterial.mainTexture = slide;
	}

	protected IEnumerator start() {
		if (crawl != null) {
			crawl.terminateSlides = true;
		}
		
		if (null != receiver) {
			receiver.BroadcastMessage ("slides", true, SendMessageOptions.DontRequireReceiver);
			receiver.BroadcastMessage ("startSlides", SendMessageOptions.DontRequireReceiver);
		}

		// Holds the opening while wait is set; the receivers have already been told by now.
		while (wait) {
			yield return null;
		}

		if (null != buttonShot) {
			buttonShot.wait = true;
		}
		
		bar = GetComponentInParent <BarDragInfo> ();
		if (null != bar) {
			bar.stopAutoRetract ();
		}
		
		if (null != buggy) {
			buggy.pause = true;
		}
		
		// Removes a camera left from an earlier showing before creating a new one.
		if (null != currentCamera) {
			Destroy (currentCamera.gameObject);
		}

		SwapScene scene = SwapScene.GetScene (transform);
		currentCamera = Instantiate(slidesCamera);
		currentCamera.transform.parent = scene.transform;
		
		// The plane is the first Reference child whose number equals referencePlane. start and
		// next use its material, so the camera prefab must contain one.
		Reference[] refs = currentCamera.GetComponentsInChildren <Reference> ();
		foreach (Reference r in refs) {
			if (r.reference==referencePlane) {
				plane = r.GetComponent <Renderer> ();
				break;
			}
		}
		
		inputStack = scene.inputStack;

		// Snapshots the current exclusive inputs so closing the slides can restore them.
		if (fillBackInputs) {
			backInputs = inputStack.exclusiveObjects.ToArray ();
		}

		showed = true;
		loadSlide (currentSlide = 0);
		
		// The fade starts from the plane's current alpha. With time 1 and alpha 0, alpha rises by
		// the frame time each frame and reaches 1 after about one second.
		float v = plane.sharedMaterial.color.a;
		
		currentCamera.enabled = true;
		foreach (InputObject input in inputs) {
			input.enabled = true;
		}
		inputStack.disableInputs (inputs, true);
		
		inTransition = true;
		
		yield return null;
		
		while (v<1f) {
			v += Time.deltaTime / time;

			Color color = plane.sharedMaterial.color;
			color.a = Mathf.Min (v, 1f);
			plane.sharedMaterial.color = color;
			
			yield return null;
		}
		
		inTransition = false;
	}

	protected IEnumerator next() {
		// Past the last slide, it fades out over time seconds and then undoes start. It turns off
		// the camera and inputs, restores the back inputs (or all inputs if none were saved), and
		// resumes the bar, shot button, buggy and crawl.
		if (++currentSlide<slides.Length) {
			loadSlide (currentSlide);
		} else {
			showed = false;
			
			float v = plane.sharedMaterial.color.a;
			
			inputStack.disableInputs ((List<InputObject>) null, true);

			inTransition = true;
			
			while (v>0f) {
				v -= Time.deltaTime / time;

				Color color = plane.sharedMaterial.color;
				color.a = Mathf.Max (v, 0f);
				plane.sharedMaterial.color = color;
				
				yield return null;
			}

			inTransition = false;
			
			currentCamera.enabled = false;
			foreach (InputObject input in inputs) {
				input.enabled = false;
			}
			if (backInputs.Length==0) {
				inputStack.enableInputs ();
			} else {
				inputStack.disableInputs (backInputs, true);
			}

			if (null != bar) {
				bar.autoRetract ();
			}
			
			Destroy (currentCamera.gameObject);
			currentCamera = null;

			if (null != buttonShot) {
				buttonShot.wait = false;
			}
			
			if (null != buggy) {
				buggy.pause = false;
			}
			
			if (crawl != null) {
				crawl.terminateSlides = false;
			}
			
			if (null != receiver) {
				receiver.BroadcastMessage ("slides", false, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Closes at once with the same restore as next's final step, and also broadcasts endSlides.
	/// Does nothing if no slides are showing.
	/// </summary>
	public void stop() {
		if (!showed) {
			return;
		}

		showed = false;
		inTransition = false;
		
		currentCamera.enabled = false;
		foreach (InputObject input in inputs) {
			input.enabled = false;
		}
		if (backInputs.Length==0) {
			inputStack.enableInputs ();
		} else {
			inputStack.disableInputs (backInputs, true);
		}
		
		if (null != bar) {
			bar.autoRetract ();
		}
		
		Destroy (currentCamera.gameObject);
		currentCamera = null;

		if (null != buttonShot) {
			buttonShot.wait = false;
		}
		
		if (null != buggy) {
			buggy.pause = false;
		}
		
		if (crawl != null) {
			crawl.terminateSlides = false;
		}
		
		if (null != receiver) {
			receiver.BroadcastMessage ("slides", false, SendMessageOptions.DontRequireReceiver);
			receiver.BroadcastMessage ("endSlides", SendMessageOptions.DontRequireReceiver);
		}
	}
}
