/*
 * Base step for Sequence, sorted by order. The default act waits one frame.
 */
using UnityEngine;
using System.Collections;

public abstract class SequenceAction : MonoBehaviour {

	public float		order;
	public bool			tutorial;

	public bool			skip;

	public virtual IEnumerator act (SwapScene scene) { yield return null; }

}
