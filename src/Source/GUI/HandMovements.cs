/*
 * Base for animated hint hands drawn as a GUITexture positioned in normalized screen coordinates.
 * Subclasses implement moveHand as a coroutine built from wait and move steps. startAnimation
 * stops anything running, hides the hand and starts moveHand by name.
 */
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(GUITexture))]
public abstract class HandMovements : MonoBehaviour 
{
	protected delegate Vector2 MovementAction(float t);

	protected void loadHand(Texture hand)
	{
		GetComponent<GUITexture>().texture = hand;
	}

	public virtual void stopAnimation()
	{
		StopAllCoroutines();
		visible = false;
	}
	public virtual void startAnimation()
	{
		stopAnimation();
		StartCoroutine("moveHand");
	}
	public bool visible
	{
		get { return GetComponent<GUITexture>().enabled; }
		set { GetComponent<GUITexture>().enabled = value; }
	}

	/// <summary>
	/// Reads and writes pixels while the transform holds screen fractions; x 0.5 on a 1080-wide
	/// screen reads as 540, and z is preserved.
	/// </summary>
	public Vector2 position
	{
		get
		{
			var p = transform.position;
			return new Vector2(p.x * Screen.width, transform.position.y * Screen.height);
		}
		set
		{
			Vector3 p;
			p.x = value.x / Screen.width;
			p.y = value.y / Screen.height;
			p.z = transform.position.z;
			transform.position = p;
		}
	}

	/// <summary>
	/// t is elapsed time divided by time; once t passes 1, the position is snapped to action(1), so
	/// the end point is always reached.
	/// </summary>
	protected IEnumerator doMove(MovementAction action, float time)
	{
		float start = Time.time;
		float t = 0;
		while (true)
		{
			position = action(t);
			yield return null;
			t = (Time.time - start) / time;
			if (t > 1)
			{
				position = action(1);
				break;
			}
		}
	}

	protected Coroutine move(MovementAction action, float time)
	{
		return StartCoroutine(doMove(action, time));
	}

	protected IEnumerator doWait(float time)
	{
		yield return new WaitForSeconds(time);
	}

	protected Coroutine wait(float time)
    {
		return StartCoroutine(doWait(time));
	}

	protected MovementAction linearMovement(Vector2 start, Vector2 stop)
	{
		return delegate(float t)
		{
			return Vector2.Lerp(start, stop, t);
		};
	}

	protected abstract IEnumerator moveHand();

}
