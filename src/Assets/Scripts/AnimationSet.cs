/*
 * Lists the clip names that AnimationSetManager loads as one set.
 */
using UnityEngine;

public class AnimationSet : MonoBehaviour {
  public string[] clips;
}
