/*
 * Adds its own copies of a manager's clips to its Animation component. It registers upward in
 * Start and unregisters in OnDestroy. Before each assignment it removes and destroys the clips it
 * recorded earlier, and as mainObject it reports each copy upward.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationSetObject : MonoBehaviour {
  public bool mainObject = false;

  protected List<AnimationClip> currentClips = null;

  public void assignAnimations(AnimationClip[] clips) {
    destroy();
    currentClips = new List<AnimationClip>();
    foreach (AnimationClip a in clips) {
      AnimationClip clip = Instantiate<AnimationClip>(a);
      // Each copy is added under the source clip's name, so playback uses the names listed in the
      // set.
      GetComponent<Animation>().AddClip(clip, a.name);
      if (mainObject)
        SendMessageUpwards("registerClip", new Character.RegisterClip(GetComponent<Animation>(), clip));
    }
  }

  protected void Start() {
    SendMessageUpwards("addObjectToAnimationSet", this);
  }
  
  protected void destroy() {
    if (currentClips != null) {
      foreach (AnimationClip c in currentClips) {
        GetComponent<Animation>().RemoveClip(c);
        Destroy(c);
      }
    }
  }

  protected void OnDestroy() {
    destroy();
    SendMessageUpwards("removeObjectToAnimationSet", this);
  }
}
