/*
 * Shows a GUITexture icon that is sized in pixels but positioned in screen fractions. Awake finds
 * the first component on the parent transform that implements IAction, and activate reports each
 * change of active state to it. Enabling input is delegated to base_evt, which subclasses assign.
 * Each frame, Update advances any fade that setTransparency started.
 */
using System;
using UnityEngine;

[RequireComponent (typeof (GUITexture))]
public class Icon : MonoBehaviour {
	
	public class Action {
		public Icon icon;
		public Action(Icon i) {
			icon=i;
		}
	}
	
	public interface IAction{
		void doAction(Action action);
	}
	
	public class ActiveAction : Action {
		public bool active;
		public ActiveAction(Icon i, bool a) : base(i) {active=a;}
	}
	
	public class FirstSelectionAction : Action {
		public FirstSelectionAction(Icon i) : base (i) {}
	}
	
	
	public Texture normal,touched;
	[HideInInspector]
	public float startX,startY;
	[HideInInspector]
	public bool partiallyActive;
	
	protected GUITexture texture;
	protected float w,h;
	protected bool pressed;
	protected IAction parent;
	protected MultitouchEvent base_evt;
	protected bool bactive;
	protected float fadeTime = 0f;
	protected float fadeTarget;
	protected bool selected;
	
	/// <summary>
	/// Resetting the local scale to 1 exposes the parents' lossy scale, which is then divided out
	/// so the icon spans x by y pixels. For example, 64 pixels on a 1280-wide screen under a parent
	/// scale of 0.5 gives a local scale of 0.1. Child icons receive the same pixel size.
	/// </summary>
	public virtual void setSize (float x, float y){
		w=x; h=y;
		transform.localScale = new Vector3(1f, 1f, 1f);
		float wSize=w/Screen.width/transform.lossyScale.x;
		float hSize=h/Screen.height/transform.lossyScale.y;
		transform.localScale = new Vector3(wSize, hSize, 1f);
		foreach (Transform child in transform) {
			Icon icon = child.GetComponent<Icon>();
			if (icon != null) {
				icon.setSize(x,y);
			}
		}
	}

	/// <summary>
	/// The values in vector are not used for this icon itself: it resets the local scale to 1,
	/// records the resulting pixel size in w and h, and passes vector on to its child icons.
	/// </summary>
	public virtual void setSize (Vector2 vector){
		transform.localScale = new Vector3(1f, 1f, 1f);
		w=transform.lossyScale.x*Screen.width;
		h=transform.lossyScale.y*Screen.height;
		foreach (Transform child in transform) {
			Icon icon = child.GetComponent<Icon>();
			if (icon != null) {
				icon.setSize(vector);
			}
		}
	}

	public void resetSize() {
		setSize(w,h);
	}
	
	public float getWidth() {
		return w;
	}
	
	public float getHeight() {
		return h;
	}

	public void setOrder(float o) {
		transform.position=new Vector3(transform.position.x,transform.position.y,o);
		foreach (Transform icon in transform) {
			SetupOrder so = icon.GetComponent<SetupOrder>();
			if (so!=null) {
				so.setOrder(o);
			}
		}
	}

	public float getOrder() {
		return transform.position.z;
	}

	protected void Awake(){
		texture=GetComponent<GUITexture>();
		pressed=false;
		bactive=false;
		transform.localScale = new Vector3 (1, 1, 1);
		partiallyActive=false;
		selected=false;
		// The icon must have a parent transform. Actions go to the first component there that
		// implements IAction, and activate needs one to be present.
		foreach (var cmp in transform.parent.GetComponents<Component>()) {
			parent=cmp as IAction;
			if (parent!=null)
				break;
		}
	}

	/// <summary>
	/// Each frame, alpha moves toward fadeTarget by the fraction deltaTime/fadeTime of the
	/// remaining gap, and fadeTime shrinks by deltaTime. For example, with 0.5 s left, a 0.1 s
	/// frame covers a fifth of the gap. A frame at least as long as the time left snaps alpha to
	/// the target and ends the fade.
	/// </summary>
	protected virtual void updateTransparency(){
		if (fadeTime <= 0)
			return;
		float actualA=transparency();
		float unadjustedSmoothing = Time.deltaTime / fadeTime;
		float adjSmoothing = Mathf.Clamp(unadjustedSmoothing, 0f, 1f);
		if (adjSmoothing==1){
			setTransparency(fadeTarget);
			fadeTime=0;
		}else{
			float deltaA=fadeTarget-actualA;
			setTransparency(actualA+deltaA*adjSmoothing);
			fadeTime-=Time.deltaTime;
		}
	}
	
	protected new void Update(){
		updateTransparency();
	}
	
	public void reposition(){
		setPosition(startX,startY);
	}
	
	public void setPosition(Vector2 v){
		setPosition(v.x/Screen.width,v.y/Screen.height);
	}
	
	public void setPosition(float x,float y){
		transform.localPosition=new Vector3(x,y,transform.localPosition.z);
	}
	
	public Vector2 getPosition(){
		Vector3 pos=transform.localPosition;
		return new Vector2(pos.x,transform.localPosition.y);
	}
	
	public float getX(){
		return transform.localPosition.x*Screen.width;
	}
	
	public float getY(){
		return transform.localPosition.y*Screen.height;
	}
	
	public virtual void show(bool s=true){
		texture.enabled=s;
	}

	public void hide(){
		show(false);
	}
	
	public bool isShowed(){
		return texture.enabled;
	}
	
	public void enable(bool e=true){
		base_evt.enable(e);
	}
	
	public void disable(){
		base_evt.disable();
	}
	
	public bool isEnabled(){
		return base_evt.isEnabled();
	}
	
	public void redraw(){
		if (pressed) {
			texture.texture=touched;
		} else{ 
			texture.texture=normal;
		}
	}
	
	public MultitouchEvent getEvent(){
		return base_evt;
	}
	
	public virtual void doAction(Action action){
		
	}
	
	public bool isActive(){
		return bactive;
	}
	
	/// <summary>
	/// The parent is notified only on a real change, so repeated calls with the same value send
	/// nothing.
	/// </summary>
	public virtual void activate(bool b=true) {
		if (b!=bactive) {
			bactive=b;
			parent.doAction(new ActiveAction(this,b));
		}
	}

	public void deactivate() {
		activate(false);
	}
	
	public float transparency() {
		return texture.color.a;
	}
	
	/// <summary>
	/// A zero or negative time sets alpha at once. Without force, a fade already running keeps
	/// going and will overwrite the new alpha. With force and zero time, fadeTime becomes 0, which
	/// stops that fade. A positive time starts a fade from the current alpha.
	/// </summary>
	public void setTransparency(float tr, float time = 0f, bool force = false) {
		texture = GetComponent<GUITexture>();
		if (time <= 0) {
			Color aux = texture.color;
			aux.a=tr;
			texture.color=aux;
			if (!force)
				return;
		}
		fadeTarget = tr;
		fadeTime = time;
	}
	
	public bool isSelected(){
		return selected;
	}
	
	public virtual void selectIcon(bool sel=true) {
		selected=sel;
	}
	
	public void deselectIcon() {
		selectIcon(false);
	}
	
	public virtual void exitAction() {
		
	}
	
	public virtual void close() {
	}
}
