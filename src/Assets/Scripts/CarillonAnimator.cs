/*
 * Spins a music box when touched, plays its sound and calms a crying character for a while. A
 * touch restarts the move coroutine: it ramps the spin up, completes the named objective if the
 * character was crying and awake, and asks the character to stop crying with musicBox turned on.
 * It then waits, plays the sound, ramps down and clears the flag. Update turns the speed into
 * rotation every frame.
 */
using System.Collections;
using UnityEngine;

public class CarillonAnimator : MonoBehaviour, TouchGesture.ITouchGesture {
  public Transform target;
  public BackgroundAudio background;
  public CharacterBase characterBase;

  protected float speed = 0.0f;
  public float activatedSpeed = 3.0f;
  public float acceleration = 1.0f;
  public float duration = 10.0f;
  public float preTime = 1.0f;
  public float postTime = 1.0f;
  public Vector3 axis = Vector3.up;
  public float minimumStopCrying = 3.0f;
  public float maximumStopCrying = 30.0f;
  public string objectiveName = "cryHouse";

  /// <summary>
  /// Falls back to the main camera's BackgroundAudio and the scene's CharacterBase when these are
  /// not set in the inspector.
  /// </summary>
  protected void instantiated() {
    GetComponent<InputObject>().enabled = true;
    if (background == null)
      background = Camera.main.GetComponent<BackgroundAudio>();
    if (characterBase == null)
      characterBase = SwapScene.GetScene().GetComponentInChildren<CharacterBase>();
  }
  
  void TouchGesture.ITouchGesture.act() {
    // Touches are ignored while the sound plays. Otherwise any running sequence restarts from the
    // current speed.
    if (GetComponent<AudioSource>().isPlaying)
      return;
    StopAllCoroutines();
    StartCoroutine(move());
  }

  private void changeState(bool begin) {
    CharacterBase.State s = characterBase.state;
    // Leaves the flag alone while sleepNowActived is set, and writes the state back only when the
    // value changes.
    if (s.musicBox != begin && !characterBase.sleepNowActived) {
      s.musicBox = begin;
      characterBase.state = s;
    }
  }

  protected IEnumerator move() {
    CharacterBase.State s = characterBase.state;
    bool crying = s.crying && !characterBase.state.sleeping;

    yield return StartCoroutine(startStop(true));

    if (crying && objectiveName != string.Empty) {
      Objective o = SwapScene.GetScene().objectiveManager.objectives[objectiveName];
      if (o.current)
        o.done = true;
    }

    // The callback passed to stopCry, not this coroutine, turns musicBox on.
    characterBase.stopCry(minimumStopCrying, maximumStopCrying, () => { changeState(true); });

    yield return new WaitForSeconds(background.waitForTime(preTime + duration + postTime));
    yield return new WaitForSeconds(preTime);
    GetComponent<AudioSource>().Play();
    yield return new WaitForSeconds(duration);
    yield return StartCoroutine(startStop(false));
    changeState(false);
    characterBase.canStartCry();
  }

  protected void deleted() {
    GetComponent<InputObject>().enabled = false;
    background.setTime(postTime);
    characterBase.cancelStopCry();
    changeState(false);
    SendMessageUpwards("rescanInputStackFast", SendMessageOptions.DontRequireReceiver);
    characterBase.canStartCry();
  }

  /// <summary>
  /// Each frame, speed changes by acceleration times the frame time and is clamped to
  /// 0..activatedSpeed. Clamp returns the bound exactly, so the equality test ends the loop. With
  /// acceleration 1 and activatedSpeed 3, a ramp lasts about three seconds.
  /// </summary>
  protected IEnumerator startStop(bool starting) {
    while (true) {
      yield return null;
      float t = acceleration * Time.deltaTime;
      if (!starting)
        t = -t;
      speed += t;
      speed = Mathf.Clamp(speed, 0.0f, activatedSpeed);
      if (starting && speed == activatedSpeed || !starting && speed == 0.0f)
        break;
    }
  }

  protected void Update() {
    if (speed != 0.0f)
      target.localRotation *= Quaternion.AngleAxis(speed * Time.deltaTime, axis);
  }
}
