/*
 * Loads a named set of animation clips from Resources and hands them to the AnimationSetObjects
 * registered under this object. Setting animationSet loads every clip name and lets each
 * registered object copy the clips. It then destroys the loaded clips and asks the scene destroyer
 * to clean memory. Children join and leave through SendMessageUpwards calls to the add and remove
 * methods.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class AnimationSetManager : MonoBehaviour {
  public string baseName = "animations/{0}";
  public SwapScene scene;
  
  protected AnimationSet _animationSet;
  public AnimationSet animationSet {
    get {
      return _animationSet;
    }
    set {
      _animationSet = value;
      AnimationClip[] anims = _animationSet.clips.Select(c => { return load(c); } ).ToArray();
      foreach (AnimationSetObject obj in objects)
        assign(obj, anims);
      // The loaded clips can be destroyed here because assignAnimations gave each object its own
      // instances.
      foreach (AnimationClip a in anims)
        Destroy(a);
      scene.destroyer.cleanMemory();
    }
  }
  
  protected AnimationClip load(string clipName) {
    GameObject clip = (GameObject)Resources.Load(string.Format(baseName, clipName));
    AnimationClip anim = clip.GetComponent<Animation>().clip;
    Destroy(clip);
    return anim;
  }
  
  protected List<AnimationSetObject> objects;
  protected bool initialized = false;

  /// <summary>
  /// This lazy setup makes sure objects exists whichever of Awake, add or remove runs first.
  /// </summary>
  protected void init() {
    if (initialized)
      return;
    initialized = true;
    objects = GetComponentsInChildren<AnimationSetObject>().ToList();
  }

  protected void Awake() {
    init();
  }

  protected void addObjectToAnimationSet(AnimationSetObject animObj) {
    init();
    objects.Add(animObj);
    // Requires animationSet to have been assigned, because the current set is reloaded for the
    // newcomer.
    AnimationClip[] anims = _animationSet.clips.Select(c => { return load(c); } ).ToArray();
    assign(animObj, anims);
    foreach (AnimationClip a in anims)
      Destroy(a);
    scene.destroyer.cleanMemory();
  }

  protected void removeObjectToAnimationSet(AnimationSetObject animObj) {
    init();
    objects.Remove(animObj);
    scene.destroyer.cleanMemory();
  }

  protected void assign(AnimationSetObject animObj, AnimationClip[] clips) {
    animObj.assignAnimations(clips);
  }
}
