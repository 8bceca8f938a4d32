/*
 * Renders the attached camera into an off-screen RenderTexture and assigns it to the material slot
 * named targetTexture on targetRenderer. A render happens only once skipFrames has counted down to
 * zero in Update and every Updater in objects reports updateDone. After that, updated blocks
 * repeat renders until resetFrames or updateChilds restores the countdown from baseSkipFrames.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class BookText : MonoBehaviour {
	public Texture2D texture;
	public Renderer targetRenderer;
	[HideInInspector]
	public int baseSkipFrames = -1;
	public int skipFrames;
	public float multiplier = 1f;
	public string targetTexture = "_MainTex";
	public Updater[] objects;
	[HideInInspector]
	public bool updated;
	protected RenderTexture _renderTexture;
	public float ratio {
		get {
			return (float)texture.height/(float)texture.width;
		}
	}
	// Use this for initialization
	protected void Awake () {
		// Keeps the inspector value of skipFrames so resetFrames can restart the same countdown.
		baseSkipFrames = skipFrames;
	}

	protected void Start () {	
		this.update();
	}
	
	// Update is called once per frame
	protected void Update () {
		if(skipFrames >0)
		{
			skipFrames--;
		}
		
		if(skipFrames == 0 && !updated)
		{
			this.update();
		}
	}

	protected void setup () {
		//Make texture at the right scale.
		_renderTexture = new RenderTexture((int)((float)texture.width*multiplier), (int)((float)texture.height*multiplier), 16);
		this.GetComponent<Camera>().targetTexture = _renderTexture;
	}
	
	public void updateChilds()
	{
		this.resetFrames();
		this.updated = false;
		foreach(var o in objects)
		{
			o.update();
		}
	}

	public void updateAll() {
		updateChilds();
		update();
	}

	public void resetFrames()
	{
		this.skipFrames = baseSkipFrames;
		this.updated = false;
	}

	public void update()
	{
		if(_renderTexture == null)
		{
			this.setup();
		}
		
		if(this.skipFrames != 0)
		{
			return;
		}
		
		foreach(var o in objects)
		{
			if(!o.updateDone())
			{
				return;
			}
		}
		
		this.GetComponent<Camera>().Render();
		if(this.targetRenderer !=null)
			this.targetRenderer.material.SetTexture(targetTexture, _renderTexture);
		this.updated = true;
	}

	public Texture renderTexture {
		get {
			if(_renderTexture == null)
			{
				this.setup();
			}
			return _renderTexture;
		}
	}
}
