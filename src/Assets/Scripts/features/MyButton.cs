/*
 * A GUITexture button that swaps its texture between normal and pressed images, fades its alpha
 * for active, inactive and drag states, and turns the InputController components on its own
 * GameObject on and off. Positions are read and written in pixels but stored on the transform as
 * screen fractions. Setting a position or touch size also refreshes an attached DropAreaRect,
 * widened by padding around the same center. Awake resets the texture and activates or deactivates
 * the object per startActivated, and Start copies sizes from copyButton. Fades run as one
 * coroutine, restarted on each call, which sets endActivation when it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent (typeof(GUITexture))]
public class MyButton : MonoBehaviour {

	public Texture normalImage;
	public Texture pressedImage;

	public InputController[] skipEnabling;

	public bool activable = true;

	public bool pressed = false;

	public float fadeTime = 0.5f;
	public float dragFadeTime = 0.5f;
	public float inactiveTransparence = 0.5f;

	public float dragTransparence = 0.5f;

	public float sizeFactor = 1.0f;

	public float padding = 0.1f;

	public bool startActivated = true;

	/// <summary>
	/// -1 marks that no fade has run yet; the first fade seeds it from the texture's current alpha.
	/// </summary>
	protected float currentTransparence = -1;

	public bool firstTime = true;

	public bool currentSkipTransparence = false;


	public bool shadowButton = false;

	public MyButton copyButton;

	[HideInInspector]
	public bool endActivation = false;

	/// <summary>
	/// While true, fades still update currentTransparence but leave the texture alpha alone;
	/// setting it false applies the tracked alpha at once, unless no fade has run yet.
	/// </summary>
	public bool skipTransparence{
		set{
			currentSkipTransparence = value;
			if (!value)
				if (currentTransparence != -1){
					Color color = GetComponent<GUITexture>().color;
					color.a = currentTransparence;
					GetComponent<GUITexture>().color = color;
				}
		}
		get{ 
			return currentSkipTransparence;
		}
	}

	protected Rect _touchSize;

	/// <summary>
	/// Touch rectangle in pixels, offset by the button's pixel position: position (100, 50) with
	/// _touchSize (-20, -10, 40, 20) gives Rect(80, 40, 40, 20).
	/// </summary>
	public Rect area{
		get{
			Vector3 p = position;
			return new Rect (p.x + _touchSize.x, position.y + _touchSize.y, _touchSize.width, _touchSize.height);
		}
	}

	protected Rect _size;

	public Rect size{get{return GetComponent<GUITexture>().pixelInset;}}

	/// <summary>
	/// The getter scales the transform's fractional x and y by the screen size, and the setter
	/// divides back; on an 800x600 screen, x 0.25 reads as 200. z is not scaled.
	/// </summary>
	public Vector3 position{
		get{
			Vector3 pos = transform.position;
			return new Vector3 (pos.x  * Screen.width, transform.position.y * Screen.height, transform.position.z);
		}
		set{
			Vector3 pos;
			pos.x  = value.x / Screen.width;
			pos.y = value.y / Screen.height;
			pos.z = value.z;
			transform.position = pos;
			if (areaRect == null) {
				areaRect = GetComponent<DropAreaRect> ();
			}
			// The drop area is the touch area grown by padding about the same center: with padding
			// 0.1, a 40x20 area becomes 44x22.
			if (areaRect != null) {
				areaRect.rect = area;
				Vector2 v = areaRect.rect.center;
				areaRect.rect.width *= 1 + padding;
				areaRect.rect.height *= 1 + padding;
				areaRect.rect.center = v;
			}
		}
	}

	/// <summary>
	/// Same pixel conversion on the local transform, though the getter takes z from the world
	/// position.
	/// </summary>
	public Vector3 localPosition{
		get{
			Vector3 pos = transform.localPosition;
			return new Vector3 (pos.x  * Screen.width, transform.localPosition.y * Screen.height, transform.position.z);
		}
		set{
			Vector3 pos;
			pos.x  = value.x / Screen.width;
			pos.y = value.y / Screen.height;
			pos.z = value.z;
			transform.localPosition = pos;
			if (areaRect == null) {
				areaRect = GetComponent<DropAreaRect> ();
			}
			if (areaRect != null) {
				areaRect.rect = area;
				Vector2 v = areaRect.rect.center;
				areaRect.rect.width *= 1 + padding;
				areaRect.rect.height *= 1 + padding;
				areaRect.rect.center = v;
			}
		}
	}


	public Rect touchSize{get{return _touchSize;}}


	protected DropAreaRect areaRect;

	protected bool activated = false;

	/// <summary>
	/// If startActivated is false the GameObject is deactivated here, so Unity postpones its Start
	/// until it is activated.
	/// </summary>
	void Awake () {
		unpressIcon ();
		areaRect = GetComponent<DropAreaRect> ();
		activate (startActivated);
	}

	/// <summary>
	/// Copies copyButton's touch size and unscaled icon size, then applies this button's own
	/// sizeFactor, and clears firstTime.
	/// </summary>
	public void forceSetupNow(){
		if (copyButton != null) {
			resizeTouchSizeIcon (copyButton.touchSize);
			resizeIcon (copyButton._size);
		}
		firstTime = false;
	}

	protected void Start(){
		// Once firstTime is false this dereferences copyButton, so copyButton must be assigned in
		// that case.
		if (firstTime || copyButton.isActiveAndEnabled) {
			forceSetupNow ();
		}
	}

	public void activate(bool a){
		gameObject.SetActive (a);
	}

	/// <summary>
	/// Keeps the unscaled rect in _size and sets pixelInset scaled by sizeFactor; sizeFactor 2
	/// turns (-16, -16, 32, 32) into (-32, -32, 64, 64).
	/// </summary>
	public void resizeIcon(Rect size){
		_size = size;
		GetComponent<GUITexture>().pixelInset = new Rect(size.xMin * sizeFactor, size.yMin * sizeFactor, size.width * sizeFactor, size.height * sizeFactor);
	}

	public void resizeTouchSizeIcon(Rect size){
		_touchSize = size;
		if (areaRect == null) {
			areaRect = GetComponent<DropAreaRect> ();
		}
		if (areaRect != null) {
			areaRect.rect = area;
			Vector2 v = areaRect.rect.center;
			areaRect.rect.width *= 1 + padding;
			areaRect.rect.height *= 1 + padding;
			areaRect.rect.center = v;
		}
	}

	public struct DragInfo{
		public GameObject button;
		public Vector2 position;
	}

	public void pressIcon(bool press = true){
		pressed = press;
		if (press) {
			GetComponent<GUITexture> ().texture = pressedImage;
		} else {
			unpressIcon();
		}
	}

	public void unpressIcon(){
		GetComponent<GUITexture>().texture = normalImage;
	}

	public void fastSetInactive(){setInactive(0);}
	public void fastSetActive(){setActive(0);}

	public void setInactive(){setInactive (fadeTime);}
	public void setActive(){setActive (fadeTime);}
	public void setInactive(float time){doActivation (false, time);}
	public void setActive(float time){doActivation (true, time);}

	/// <summary>
	/// Drag fades target dragTransparence and leave input controllers enabled; -1 selects fadeTime.
	/// </summary>
	public void startDrag(float time = -1f){doActivation (false, time != -1?time:fadeTime, false);}
	public void stopDrag(float time = -1f){doActivation (true, time != -1?time:fadeTime, false);}


	/// <summary>
	/// Stops every coroutine on this component, so a new fade cancels one in progress instead of
	/// running alongside it.
	/// </summary>
	protected void doActivation(bool toActive, float time, bool inactive = true){
		StopAllCoroutines ();
		StartCoroutine (activationCoroutine (toActive, time, inactive));
	}

	public void hide(bool h = true){GetComponent<GUITexture> ().enabled = !h;}
	public void show(bool s = true){GetComponent<GUITexture> ().enabled = s;}

	/// <summary>
	/// Moves currentTransparence by deltaTime/time each frame: up to 0.5 when activating, down to
	/// half the chosen transparence when deactivating. With time 0.5 and 50 frames per second the
	/// step is 0.04, so 0.5 reaches the inactive floor of 0.25 in about seven frames. With time 0
	/// the step is 1.
	/// </summary>
	protected IEnumerator activationCoroutine(bool toActive, float time, bool inactive = true){
		
		float transparence = inactive ? inactiveTransparence : dragTransparence;
		// Input is disabled at the start of an inactive fade only, and re-enabled only after an
		// activation fade completes.
		if (inactive && !toActive) {
			inputEnabled (false);
		}
		Color color = GetComponent<GUITexture> ().color;
		if (currentTransparence == -1)
			currentTransparence = color.a;
		for(;;){
			float step = time != 0?(Time.deltaTime) / time : 1.0f;
			if(toActive){
				if(currentTransparence >= 0.5f){
					currentTransparence = 0.5f;
					break;
				}
				currentTransparence += step;
			}else{
				if(currentTransparence <= transparence/2){
					currentTransparence = transparence/2;
					break;
				}
				currentTransparence -= step;
			}
			if (!skipTransparence) {
				color.a = currentTransparence;
				GetComponent<GUITexture> ().color = color;
			}
			yield return  0;
		}
		if (toActive)
		{
			inputEnabled(true);
		}
		if (!skipTransparence) {
			color.a = currentTransparence;
			GetComponent<GUITexture> ().color = color;
		}
		endActivation = true;
	}

	/// <summary>
	/// Sets enabled on each InputController of this GameObject except those listed in skipEnabling,
	/// compared by reference.
	/// </summary>
	protected void inputEnabled(bool enable){
		foreach (InputController ic in GetComponents<InputController>()) {
			bool s = false;
			foreach (InputController ic2 in skipEnabling) {
				if (ic2 == ic) {
					s = true;
					break;
				}
			}
			if(s)
				continue;
			ic.enabled = enable;
		}
	}

}
