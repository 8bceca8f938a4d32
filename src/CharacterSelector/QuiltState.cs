/*
 * Ties a bed quilt's expanded state, held in the scene's room data, to a character's sleep and
 * awake state and its animation. Start waits for the character, applies the stored quilt state
 * with firstSetup raised, then runs setup every reSetupTime seconds. setupAwake and lateAwake form
 * a timer loop: each picks a random delay from the on or off range and schedules lateAwakeOn or
 * lateAwakeOff, which updates the awake flag and, while the quilt is expanded or waking was asked,
 * schedules the next round. changeExpansion stores a new quilt state, notifies the GUI info and
 * restarts that loop.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(DragAnimation))]
public class QuiltState : MonoBehaviour {
	public SwapScene scene;
	public string roomDataString = "room";
	public Transform child;

	public float minTimeAwakeOn = 3f;
	public float maxTimeAwakeOn = 15f;
	public float minTimeAwakeOff = 15f;
	public float maxTimeAwakeOff = 180f;

	public Objective objective;
	public ObjectiveHug objectiveDay;
	public GUIInfo guiInfo;

	public float reSetupTime = 1f;

	protected System.Random random = new System.Random();
	protected bool _sleeping = false;
	protected CharacterManageDresses manageDresses;
	[HideInInspector]
	public CharacterBase characterBase;
	protected DragAnimation dragAnimation;
	protected InputObject inputObject;
	protected RoomData room;
	protected bool firstSetup;

	public bool sleeping {
		get {
			return _sleeping;
		}
		set {
			_sleeping = value;
			setupSleep ();
			setupAwake (true);
		}
	}

	public void setupSleep(){
		if (!initialized) {
			return;
		}
		// Dragging is blocked only when the quilt is expanded over a character that is awake or
		// not sleeping; sleep-now mode always allows it.
		dragAnimation.enabled = !(expanded && (!characterBase.state.sleeping || characterBase.state.awake)) || characterBase.sleepNowActived;
	}

	public bool initialized {
		get;
		protected set;
	}

	protected void draggedExpansion(bool expand){
		if (!expand && objective != null && objective.current && manageDresses.withPajama) {
			objective.done = true;
		}
	}

	protected IEnumerator Start () {
		// Polls once per frame until a character appears under child; the dress manager is picked
		// up on the same pass.
		do {
			characterBase = child.GetComponentInChildren<CharacterBase>();
			manageDresses = child.GetComponentInChildren<CharacterManageDresses>();
			yield return null;
		} while (characterBase == null);

		room = scene.data [roomDataString].data as RoomData;

		inputObject = GetComponent<InputObject>();
		dragAnimation = GetComponent<DragAnimation> ();

		// firstSetup is true only around this call, so any setup, setupAwake or lateAwake it
		// triggers takes its first-setup branch.
		firstSetup = true;
		dragAnimation.expand (room.quiltExpanded, true);
		firstSetup = false;

		initialized = true;
		setupSleep ();

		InvokeRepeating ("setupTimed", reSetupTime, reSetupTime);
	}

	protected void setupTimed(){
		setup (true);
	}

	public void setupAwake(bool fast = false){
		stopLateAwakes ();
		// Schedules the opposite of the current awake flag, so each round tries to flip it.
		bool awakeOn = !characterBase.state.awake;
		float minTime = awakeOn ? minTimeAwakeOn : minTimeAwakeOff;
		float maxTime = awakeOn ? maxTimeAwakeOn : maxTimeAwakeOff;
		// With the on range 3 to 15 and NextDouble 0.5, the delay is 9 seconds; the clamp keeps it
		// inside the range.
		float nextTime = (float)(random.NextDouble() * (maxTime - minTime) + minTime);
		nextTime = Mathf.Clamp(nextTime, minTime, maxTime);

		if (!fast) {
			setup (false);
		}
		if (firstSetup) {
			lateAwake (awakeOn);
		} else {
			Invoke ("lateAwake" + (awakeOn ? "On" : "Off"), nextTime);
		}
	}

	public void lateAwake(bool awake){
		CharacterBase.State state = characterBase.state;
		// sem isso, o personagem fica acordando e dormindo o tempo inteiro
		if (state.awake != awake && !characterBase.sleepNowActived) {
			// The character becomes awake only if it is sleeping, waking was asked and the quilt
			// is not up; otherwise the flag goes false.
			state.awake = state.sleeping && awake && !state.quiltUp;
			characterBase.state = state;
		}

		if (room.quiltExpanded || awake) {
			if (firstSetup) {
				// The delay comes from the range opposite to awake, while the same call is
				// repeated.
				float minTime = awake ? minTimeAwakeOff : minTimeAwakeOn;
				float maxTime = awake ? maxTimeAwakeOff : maxTimeAwakeOn;
				float nextTime = (float)(random.NextDouble() * (maxTime - minTime) + minTime);
				nextTime = Mathf.Clamp(nextTime, minTime, maxTime);

				Invoke ("lateAwake" + (awake ? "On" : "Off"), nextTime);
			} else {
				setupAwake (false);
			}
		}
	}

	public void lateAwakeOn(){
		lateAwake (true);
	}
	
	public void lateAwakeOff(){
		lateAwake (false);
	}

	public void stopLateAwakes(){
		stopLateAwakesOn ();
		stopLateAwakesOff ();
	}

	public void stopLateAwakesOn(){
		CancelInvoke ("lateAwakeOn");
	}

	public void stopLateAwakesOff(){
		CancelInvoke ("lateAwakeOff");
	}

	public bool expanded {
		get {
			if (room == null) {
				room = scene.data[roomDataString].data as RoomData;
			}
			return room.quiltExpanded;
		}
	}

	public void setup(bool fast = false){
		bool inputExpand = room.quiltExpanded;
		CharacterBase.State state = characterBase.state;
		// Input stays on while the quilt is down, while the character is asleep and not awake, or
		// in sleep-now mode; fast calls stop after this.
		inputObject.enabled = !inputExpand || (state.sleeping && !state.awake) || characterBase.sleepNowActived;
		if (fast) {
			return;
		}

		// quiltUp equal to the expansion means the character is out of step with the quilt, so it
		// is resynced; the animation is not played during first setup.
		if (state.quiltUp == inputExpand || firstSetup) {
			if (!characterBase.startedSleepNow) {
				state.quiltUp = !inputExpand;
				characterBase.state = state;
			}

			characterBase.setupAnimationNow (!firstSetup);
		}
	}

	protected void changeExpansion(bool expanded){
		if (characterBase == null) {
			return;
		}

		// The new state is stored before setupAwake, because its setup call reads
		// room.quiltExpanded.
		room.quiltExpanded = expanded;
		room.change ();
		if (guiInfo != null) {
			guiInfo.quiltUp = !expanded;
			guiInfo.change();
		}

		setupAwake (false);
	}
		
	protected void Update(){
		if (room == null) {
			room = scene.data[roomDataString].data as RoomData;
		}
		// Time counts toward the day objective only while the quilt is down in sleep-now mode.
		if (objectiveDay != null && !room.quiltExpanded && characterBase.sleepNowActived
		   && objectiveDay.current) {
			objectiveDay.addTime(Time.deltaTime);
		}
	}
}
