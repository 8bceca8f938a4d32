/*
 * A fading particle that falls down the screen. Start picks a random lifetime, square size and
 * fall speed within the min and max ranges. setupPosition turns a pixel position into screen
 * fractions and enables the component. Each Update lowers alpha and moves the drop down until its
 * life ends, then asks the generator to remove it.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class Drop : MonoBehaviour
{
	public ChildAnimationOnDrag generator { protected get; set; }
	public float z;
	
	public float minSize = 0.02f;
	public float maxSize = 0.05f;
	
	public float minLife = 2.0f;
	public float maxLife = 4.0f;
	
	public float minSpeed = 0.01f;
	public float maxSpeed = 0.03f;
	
	protected float life;
	
	protected float startTime;
	
	protected float speed;
	
	protected Vector3 pos;
	
	public void Start()
	{
		System.Random rand = new System.Random();
		startTime = Time.time;
		life = (float) rand.NextDouble() * (maxLife - minLife) + minLife;
		
		Vector3 lScale = transform.localScale;
		lScale.x = lScale.y = (float)rand.NextDouble() * (maxSize - minSize) + minSize;
		lScale.z = 1;
		transform.localScale = lScale;
		
		speed = (float)rand.NextDouble() * (maxSpeed - minSpeed) + minSpeed; 
	}
	
	
	public void setupPosition(Vector2 position)
	{
		// Pixel coordinates become fractions of the screen, matching the GUITexture's use of
		// transform.position.
		pos.x = position.x / Screen.width;
		pos.y = position.y / Screen.height;
		pos.z = z;
		enabled = true;
	}
	
	public void Update()
	{
		float ratio = (Time.time - startTime) / life;
		GetComponent<GUITexture>().enabled = true;
		if (ratio >= 1f)
		{
			destroyDrop();
			return;
		}
		
		Color c = GetComponent<GUITexture>().color;
		// Alpha starts at 0.5 and falls linearly to 0: half way through the life, ratio 0.5 gives
		// 0.25.
		c.a = (1 - ratio) / 2;
		GetComponent<GUITexture>().color = c;
		pos.y -= Time.deltaTime * speed;
		transform.position = pos;
	}
	
	/// <summary>
	/// Removal is left to the generator, which must have been set before the drop expires.
	/// </summary>
	public void destroyDrop()
	{
		generator.removeDrop(this);
	}
}
