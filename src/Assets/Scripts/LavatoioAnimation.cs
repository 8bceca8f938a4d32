/*
 * Lets the user drag a handle to scrub through a chain of animation clips, one clip per segment,
 * and on release plays on to fully open or fully closed. Segment ends are local points in
 * positions, projected to the screen through inputCamera. getPosition maps the pointer onto a
 * segment and a fraction, and setupPosition samples that clip at that fraction. Past startHidden,
 * the objects in hiddenObjects are hidden.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(DragGesture))]
public class LavatoioAnimation : MonoBehaviour, DragGesture.IDragGesture {

	public BonePositionInformations[] positions;

	public AnimationClip[] animations;

	public Transform joint;

	public Camera inputCamera;

	// tolleranza per l'apertura
	public float tolleranceOpen = 0.3f;
	public float tolleranceClose = 0.3f;

	public float speed = 1f;

	public MonoBehaviour[] enable;

	protected Vector3 startingPosition;

	/// <summary>
	/// The listed behaviours are enabled and disabled together with this one.
	/// </summary>
	protected void OnEnable() {

		foreach(MonoBehaviour m in enable) {

			m.enabled = true;
		}
	}

	protected void OnDisable() {

		foreach(MonoBehaviour m in enable) {

			m.enabled = false;
		}
	}

	protected Vector2 getPoint(Vector3 point) {

		return inputCamera.WorldToScreenPoint(point);
	}

	protected float startingT;

	/// <summary>
	/// Progress is counted as segment plus t, so with startHidden 2.7 hiding starts once segment 2
	/// passes t 0.7. Out-of-range segments snap to the first start or the last end; the clip is
	/// frozen with speed 0 and sampled at once.
	/// </summary>
	public void setupPosition(int segment, float t) {

		// disables all animations
		foreach (AnimationClip a in animations) {

			GetComponent<Animation>()[a.name].enabled = false;
		}

		if (segment < 0) {

			segment = 0;
			t = 0f;
		}

		if (segment > positions.Length - 1) {

			segment = positions.Length - 1;
			t = 1f;
		}

		t = Mathf.Clamp(t, 0f, 1f);

		float final = t + segment;

		// Renderers and AreaSelectors are switched only when progress crosses to the other side of
		// startHidden.
		if (final > startHidden != hidden) {

			hidden = final > startHidden;

			foreach(Transform go in hiddenObjects) {

				foreach(Renderer r in go.GetComponentsInChildren<Renderer>(true)) {

					r.enabled = !hidden;
				}

				foreach(AreaSelector a in go.GetComponentsInChildren<AreaSelector>(true)) {
					
					a.enabled = !hidden;
				}

			}
		}

		// enables and setups current animation

		AnimationState state = GetComponent<Animation>()[animations[segment].name];

		state.speed = 0f;
		state.wrapMode = WrapMode.ClampForever;
		state.weight = 1f;
		state.enabled = true;

		state.normalizedTime = t;


		GetComponent<Animation>().Sample();
	}

	/// <summary>
	/// Projects the point onto each segment in turn: on a 100-pixel segment, a point 50 pixels
	/// along gives t 0.5. Negative t is raised to 0, and the first segment with t below 1 wins;
	/// past all segments it returns the last one with t 1.
	/// </summary>
	protected int getPosition(Vector2 newPosition, out float t) {

		for(int i = 0; i < positions.Length; i++) {

			Vector2 start = getPoint(transform.TransformPoint(positions[i].positions[0]));

			Vector2 end;

			if (i != positions.Length - 1) {
				
				end = getPoint(transform.TransformPoint(positions[i + 1].positions[0]));
			} else {

				end = getPoint(transform.TransformPoint(positions[i].positions[1]));
			}

			t = Vector2.Dot((end - start).normalized, newPosition - start);
			t = t / (end - start).magnitude;

			t = Mathf.Max(0, t);

			if (t < 1) {

				return i;
			}

		}

		t = 1;

		return positions.Length - 1;
	}

	public float startHidden = 2.7f;
	public Transform[] hiddenObjects;
	protected bool hidden;

	/// <summary>
	/// normalT spans all segments from 0 to 1: with three segments, 0.5 gives section 1 and t 0.5.
	/// It steps by speed per second until it passes an end, then snaps there.
	/// </summary>
	protected IEnumerator doAnimation(bool expand, float normalT, bool changeExpansion) {

		bool condition;

		do {

			float delta = speed * Time.deltaTime;
			int section = (int)Mathf.Floor(normalT * positions.Length);
			float t = (normalT * positions.Length) - section;

			if (!expand) {

				delta = -delta;
			}

			setupPosition(section, t);

			yield return null;

			normalT += delta;

			if (expand) {

				condition = (section < positions.Length - 1 || t < 1f) && !(section > positions.Length - 1);
			} else {

				condition = ((section > 0 || t > 0f) && !(section < 0));
			}



		} while (condition);

		if (expand) {

			setupPosition(positions.Length - 1, 1f);
		} else {

			setupPosition(0, 0f);
		}

		if (changeExpansion) {
			
			// objectExpansion is sent to this object's components only when the release crossed a
			// tolerance.
			SendMessage("objectExpansion", expand, SendMessageOptions.DontRequireReceiver);
		}

		yield return null;
	}

	/// <summary>
	/// On the first event, running animations stop and the joint's world position becomes the
	/// anchor; the drag delta is added to the anchor's screen point.
	/// </summary>
	void DragGesture.IDragGesture.drag (DragGesture.DragInfo info)
	{
		if (info.start) {

			StopAllCoroutines();

			startingPosition = joint.position;
		}

		float t;

		int segment = getPosition(getPoint(startingPosition) + info.delta, out t);

		if (info.start) {
			
			startingT = (segment + t) / positions.Length;
			
			setupPosition(segment, t);
		}

		setupPosition(segment, t);

		if (info.stop) {

			float normalT = (segment + t) / positions.Length;

			// expand starts from the side the drag began on. With both tolerances at 0.3, a
			// release above 0.7 opens and any release at or below 0.7 closes, because the close
			// test runs last.
			bool expand = startingT > 0.5;
			bool changeExpansion = false;

			if (normalT >= tolleranceOpen) {

				expand = true;
				changeExpansion = true;
			}

			if (normalT <= (1 - tolleranceClose)) {

				expand = false;
				changeExpansion = true;
			}

			

			StartCoroutine(doAnimation(expand, normalT, changeExpansion));
		} 
	}

}
