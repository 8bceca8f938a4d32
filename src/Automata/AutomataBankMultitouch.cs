/*
 * Turns raw touch callbacks into per-finger InfoTouch records and feeds them to registered
 * MultitouchEvent recognisers, keeping at most one of them active. Enabling hooks update onto the
 * events bank's per-frame delegate. update waits for a frame with no touches, then subscribes to
 * the four touch callbacks and swaps itself for timeUpdate. Each callback refreshes touches and
 * calls updateEvent, which either picks a new active event by priority or advances the current
 * one, possibly replacing it while it is unconfirmed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutomataBankMultitouch {
	/**
	 * \brief callback to the BasicTouches bank
	 */
	public AutomataBankBasicTouches input;
	/**
	 * \brief callback to the BasicEvents bank
	 */
	public AutomataBankBasicEvents events;
	/**
	 * \brief is the bank enabled
	 */
	protected bool enabled;
	 
	/// <summary>
	/// Stored by value in the dictionary, so each change is made on a copy that must be written
	/// back.
	/// </summary>
	public struct InfoTouch {
		/// initial position of touch
		public Vector2 start;
		
		/// derived from touch info
		public Vector2 drag;
		
		/// drag from start
		public Vector2 totalDrag;
		
		/// derived from touch info
		public Vector2 pos;
		
		/// time at beginning
		public float startTime;
		
		/// derived from time
		public float time;
		
		/// derived from time
		public float deltaTime;

		public float totalDeltaTime;

		public Touch touch;

		/// <summary>
		/// For example, start (10,10), previous pos (30,10) and new position (35,12) give drag
		/// (5,2) and totalDrag (25,2).
		/// </summary>
		void standardUpdate (Touch info) {
			drag = info.position - pos;
			pos = info.position;
			totalDrag = pos - start;
			updateTime ();
			time = Time.time;
			touch = info;
		}
		
		/// <summary>
		/// pos equals start before the update, so the first drag and totalDrag are both zero.
		/// </summary>
		public void begin (Touch info) {
			pos = start = info.position;
			startTime = Time.time;
			standardUpdate (info);
		}
		
		public void end (Touch info) {
			standardUpdate (info);
		}
		
		public void move (Touch info) {
			standardUpdate (info);
		}
		
		public void cancel (Touch info) {
			standardUpdate (info);
		}

		public void updateTime () {
			deltaTime = Time.time - time;
			totalDeltaTime = Time.time - startTime;
		}
	}

	public delegate void EventDelegateType (int? n);

	public delegate void StartedDelegateType ();
	
	protected List<MultitouchEvent> inputEvents;
	
	public Dictionary<int, InfoTouch> touches;
	

	/// <summary>
	/// An ended finger's record is removed at the start of the next callback, so events can still
	/// see it during this updateEvent.
	/// </summary>
	protected int? removeTouchNum;

	public int touchCount;

	public bool completeRelease;

	protected bool resetStates = false;
	
	void removeTouch () {
		if (removeTouchNum.HasValue) {
			touches.Remove(removeTouchNum.Value);
			removeTouchNum = null;
		}
	}
	
	/// <summary>
	/// A repeated begin for a finger already tracked is ignored and not counted.
	/// </summary>
	protected void touchBegin (Touch info) {
		removeTouch ();
		try {
			touches.Add (info.fingerId, new InfoTouch ());
		} catch (System.ArgumentException) {
			return;
		}
		touchCount ++;
		lastEvent = eventType.Begin;
		InfoTouch t = touches [info.fingerId];
		t.begin (info);
		touches [info.fingerId] = t;
		updateEvent (info.fingerId);
	}
	
	protected void touchEnd (Touch info) {
		removeTouch ();
		removeTouchNum = info.fingerId;
		touchCount --;
		lastEvent = eventType.End;
		try {
			InfoTouch t = touches[info.fingerId];
			t.end(info);
			touches[info.fingerId] = t;
			updateEvent (info.fingerId);
		} catch (KeyNotFoundException) {}
	}
	
	protected void touchMove (Touch info) {
		removeTouch ();
		lastEvent = eventType.Move;
		try {
			InfoTouch t = touches[info.fingerId];
			t.move(info);
			touches[info.fingerId] = t;
			updateEvent (info.fingerId);
		} catch (KeyNotFoundException) {}
	}
	
	protected void touchCancel (Touch info) {
		removeTouch ();
		removeTouchNum = info.fingerId;
		touchCount --;
		lastEvent = eventType.Cancel;
		try {
			InfoTouch t = touches[info.fingerId];
			t.cancel(info);
			touches[info.fingerId] = t;
			updateEvent (info.fingerId);
		} catch (KeyNotFoundException) {}
	}
	
	public enum eventType {Begin, End, Move, Cancel, timeUpdate};
	public eventType lastEvent;

	public struct structEvent {
		public MultitouchEvent evt;
	}
	public structEvent? activeEvent = null;

	/// <summary>
	/// With no active event, all recognisers listen and the best activable one becomes active.
	/// Otherwise the active one may be swapped out while unconfirmed or possibly ending; it is then
	/// advanced, and it clears the slot when finished.
	/// </summary>
	protected virtual void updateEvent (int? n) {
		if (activeEvent == null) {
			doResetStates ();
			if (touches.Count == 0) {
				completeRelease = true;
				doCompleteRelease ();
			}
			foreach (MultitouchEvent evt in inputEvents) {
				evt.listenEvent (n);
			}
			MultitouchEvent act = selectElement (n);
			if (act != null){
				structEvent t = new structEvent ();
				t.evt = act;
				activeEvent = t;
				act.isActive = true;
			}
		} else {
			completeRelease = false;
			MultitouchEvent act = activeEvent.Value.evt;
			// The partial background delegate takes precedence over the full one. The base
			// selectElement returns null for this maybe call, so the active event is kept unless a
			// subclass overrides it.
			if (!act.isConfirmed || act.maybeEndedPermanent || act.maybeEndedEvent || act.maybeCancelPermanent || act.maybeCancelEvent) {
				if (EventDelegatePartialBackground != null) {
					doResetStates (act);
					EventDelegatePartialBackground (n);
					MultitouchEvent newAct = selectElement (n, true, true); // seleziona l'evento più adatto in base a ciò che è stato fatto
					if (newAct != null) {
						structEvent t = new structEvent ();
						t.evt = newAct;
						activeEvent = t;
						act.resetState ();
						newAct.isActive = true;
					} // Se newAct == null l'evento non cambia
				} else if (EventDelegateBackground != null) {
					EventDelegateBackground (n);
					resetStates = true;
					doCompleteRelease ();
				}
			}
			// The maybe flags are cleared before the event processes this step, so they describe
			// only this step.
			act.maybeEndedEvent = false;
			act.maybeCancelEvent = false;
			act.listenEventActive (n);
			// Only a confirmed finish resets the other recognisers and broadcasts the release
			// state; an unconfirmed one is just dropped.
			if (act.isEnded || act.isCancelled) {
				if (act.isConfirmed) {
					resetStates = true;
					doCompleteRelease ();
					doResetStates (act);
				}
				activeEvent = null;
				act.resetState ();
			} else if (!act.isConfirmed) {
				MultitouchEvent newAct = selectElement (n, true); // seleziona l'evento più adatto se l'evento non è concluso e non era definitivo
				if (newAct != null) {
					structEvent t = new structEvent ();
					t.evt = newAct;
					activeEvent = t;
					doResetStates (act);
					act.resetState ();
					newAct.isActive = true;
				} // Se newAct == null l'evento non cambia
			}
		}
	}

	protected virtual void timeUpdate () {
		// update time per ogni touch
		removeTouch ();
		lastEvent = eventType.timeUpdate;
		// Updated structs are written to this copy because a dictionary cannot be modified while
		// it is being enumerated.
		Dictionary<int, InfoTouch> temp = new Dictionary<int, InfoTouch> (touches);
		// When Unity reports no touches, the tracked fingers and the count are cleared so that
		// stale entries do not linger.
		if (Input.touchCount != 0 && touchCount >= 0) {
			foreach (KeyValuePair<int, InfoTouch> t in touches) {
				t.Value.updateTime ();
				InfoTouch s = t.Value;
				s.updateTime ();
				temp[t.Key] = s;
			}
			touches = temp;
		} else {
			touchCount = 0;
			touches = new Dictionary<int, InfoTouch> ();
		}
		// A null finger id marks a time tick rather than a touch change.
		updateEvent (null);
	}

	/// <summary>
	/// Among enabled recognisers that should be active, or that are activable when not changing,
	/// the highest priority wins, and ties keep the earliest registered. A maybe-active recogniser
	/// with a higher priority blocks the choice: a winner at 2 with a maybe-active at 5 returns
	/// null, while a maybe-active at 1 lets the winner stand.
	/// </summary>
	protected virtual MultitouchEvent selectElement (int? n, bool change = false, bool maybe = false) {
		if (maybe) {
			return null;
		}
		MultitouchEvent act = null;
		bool maybeActived = false;
		float priorityTemp = 0f;
		foreach (MultitouchEvent e in inputEvents) {
			if(e.isEnabled())
			{
				if (e.shouldBeActive || e.isActivable && !change) {
					if (act == null || act.priority < e.priority) {
						act = e;
					}
				}
				if (e.maybeActive) {
					if (maybeActived) {
						priorityTemp = Mathf.Max(priorityTemp, e.priority);
					} else {
						maybeActived = true;
						priorityTemp = e.priority;
					}
				}
			}
		}
		if (act != null && maybeActived){
			if (priorityTemp > act.priority) {
				return null;
			}
		}
		return act;
	}

	public EventDelegateType EventDelegateBackground, EventDelegatePartialBackground;

	/// <summary>
	/// Does nothing until resetStates has been set by a confirmed finish or by background handling;
	/// evt is spared.
	/// </summary>
	protected void doResetStates (MultitouchEvent evt = null) {
		if (!resetStates) {
			return;
		}
		foreach (MultitouchEvent e in inputEvents) {
			if (evt == null || e != evt)
				e.exitOtherState ();
		}
	}

	protected void doCompleteRelease () {
		foreach (MultitouchEvent e in inputEvents) {
			e.completeRelease = completeRelease;
		}
	}

	public StartedDelegateType StartedDelegate;

	/// <summary>
	/// Subscribes only on a frame with no fingers down, so a touch already in progress is not
	/// picked up halfway. Swapping itself for timeUpdate makes this run once per enable.
	/// </summary>
	protected void update () {
		if (Input.touchCount == 0) {
			input.CancelTouchDelegate += touchCancel;
			input.BeginTouchDelegate += touchBegin;
			input.MoveTouchDelegate += touchMove;
			input.EndTouchDelegate += touchEnd;
			events.updateDelegate -= update;
			events.updateDelegate += timeUpdate;
			if (StartedDelegate != null) {
				StartedDelegate ();
			}
		}
	} 


	public void register (MultitouchEvent evt) {
		inputEvents.Add(evt);
		evt.register (this);
	}

	public void unregister (MultitouchEvent evt) {
		evt.unregister ();
		inputEvents.Remove (evt);
	}

	/// <summary>
	/// Setting enabled and then calling enable(false) clears touches and delegate links, so
	/// enable(e) starts from a known state.
	/// </summary>
	public AutomataBankMultitouch (AutomataBankBasicTouches ins, AutomataBankBasicEvents evs, bool e = true) {
		input = ins;
		events = evs;
		inputEvents = new List<MultitouchEvent> ();
		resetStates = false;
		enabled = true;
		enable (false);
		enable (e);
	}

	/// <summary>
	/// Acts only on a change of state: disabling clears touches and unsubscribes everything, while
	/// enabling only hooks update, which subscribes the touch callbacks later.
	/// </summary>
	public virtual void enable (bool e) {
		if (!e && enabled) {
			touchCount = 0;
			completeRelease = true;
			doCompleteRelease ();
			touches = new Dictionary<int, InfoTouch> ();
			input.CancelTouchDelegate -= touchCancel;
			input.BeginTouchDelegate -= touchBegin;
			input.MoveTouchDelegate -= touchMove;
			input.EndTouchDelegate -= touchEnd;
			events.updateDelegate -= update;
			events.updateDelegate -= timeUpdate;
		} else if (e && !enabled) {
			events.updateDelegate += update;
		}
		enabled = e;
	}

	public void disable () {
		enable (false);
	}

	public bool isEnabled () {
		return enabled;
	}

	~AutomataBankMultitouch () {
		input.CancelTouchDelegate -= touchCancel;
		input.BeginTouchDelegate -= touchBegin;
		input.MoveTouchDelegate -= touchMove;
		input.EndTouchDelegate -= touchEnd;
		events.updateDelegate -= timeUpdate;
		events.updateDelegate -= update;
	}
}
