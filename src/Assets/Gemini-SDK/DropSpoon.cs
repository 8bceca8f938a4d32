/*
 * Animates a short-lived GUITexture drop that falls down the screen while fading out. Start picks
 * a random life, size and speed between the min and max fields. setupPosition converts a pixel
 * position to screen fractions and enables the component. Update moves and fades the drop until
 * its life runs out, then hands it back to the generator.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(GUITexture))]
public class DropSpoon : MonoBehaviour {
	public float minSize=0.02f;
	public float maxSize=0.05f;
	public float minLife=2f;
	public float maxLife=4f;
	public float minSpeed=0.01f;
	public float maxSpeed=0.03f;
	
	protected float life;
	protected float startTime;
	protected float speed;
	protected Vector3 pos;
	
	
	public float z;
	public ChildAnimationOnDragSpoon generator{protected get;set;}
	
	public void Start() {
		System.Random random = new System.Random();
		startTime=Time.time;
		life=(float)random.NextDouble()*(maxLife-minLife)+minLife;
		Vector3 mySize=transform.localScale;
		mySize.x=mySize.y=(float)random.NextDouble()*(maxSize-minSize)+minSize;
		mySize.z=1f;
		transform.localScale=mySize;
		speed=(float)random.NextDouble()*(maxSpeed-minSpeed)+minSpeed;
	}
	
	public void setupPosition(Vector2 position){
		pos.x=position.x/Screen.width;
		pos.y=position.y/Screen.height;
		pos.z=z;
		this.enabled=true;
	}
	
	public void Update() {
		float rate=(Time.time-startTime)/life;
		this.GetComponent<GUITexture>().enabled=true;
		if (rate>=1) {
			destroyDrop();
		} else {
			Color color=GetComponent<GUITexture>().color;
			// Alpha falls linearly from 0.5 at birth to 0 at the end of life; for example, rate
			// 0.4 gives (1-0.4)/2 = 0.3.
			color.a=(1-rate)/2;
			GetComponent<GUITexture>().color=color;
			pos.y-=Time.deltaTime*speed;
			transform.position=pos;
		}
	}
	public void destroyDrop() {
		// generator must be assigned before the drop's life ends, because removal goes through it.
		generator.removeDrop(this);
	}
}
