/*
 * Runs the scene's scripted sequence when enabled, and plays ad-hoc action lists on request. After
 * firstWait seconds it settles the tutorial flag from the game data. It then visits the children
 * in name order, and each child's SequenceAction components in ascending order value, running each
 * eligible action to completion. executeActions plays one list at a time and can register on the
 * back stack, so that a back press cancels the list and notifies its help action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Sequence : SequenceAction, IBackStack {

	public float				firstWait			= 2f;
	public SwapScene			scene;

	public string				gameDataString	= "game";

	public bool					tutorialOff;
	public bool					doTutorial;
	public bool					permitTutorial		= true;

	public GenerateChildren		generateChildren;

	public SetupGUI				gui;	// to change gui when pass to new level

	[HideInInspector]
	public bool					withBack;

	protected bool				inExecution;
	protected SequenceAction	currentAction;
	protected Coroutine			execution, currentRun;
	protected HelpAction		currentHelpAction;

	protected bool				tutorialUpdated;

	protected void OnEnable () {
		StartCoroutine (act (scene));
	}

	public void updateTutorial () {
		if (tutorialUpdated) return;	// so can manage tutorial with OnEnable and Awake function
		GameData gameData = (GameData)scene.data[gameDataString].data;
		// For example, doTutorial false, withTutorial true and permitTutorial false give tutorial
		// false.
		tutorial = doTutorial || (gameData.withTutorial && permitTutorial);
		tutorialUpdated = true;
	}

	#region implemented abstract members of SequenceAction

	public override IEnumerator act (SwapScene scene) {
		updateTutorial ();

		yield return new WaitForSeconds (firstWait);

		scene.destroyer.cleanMemory ();
		GameData gameData = (GameData)scene.data[gameDataString].data;
		// doTutorial forces tutorial mode and stores it in the game data. Otherwise the flag is
		// recomputed from the data as it stands after the wait.
		if (doTutorial) {
			gameData.withTutorial = true;
			gameData.change ();
			tutorial = true;
		} else {
			tutorial = gameData.withTutorial && permitTutorial;
		}

		// Child names decide the run order, and they are compared as strings, so a child named 10
		// runs before one named 2.
		Transform[] children = new Transform[transform.childCount];
		int counter = 0;
		foreach (Transform t in transform) {
			children[counter++] = t;
		}
		Array.Sort (children, delegate(Transform t1, Transform t2) { return t1.name.CompareTo (t2.name); });
		foreach (Transform child in children) {
			SequenceAction[] actions = child.GetComponents<SequenceAction> ();
			// Array.Sort is unstable, so actions with equal order values have no guaranteed order
			// between them.
			Array.Sort (actions, delegate(SequenceAction sa1, SequenceAction sa2) { return sa1.order.CompareTo (sa2.order); } );
			foreach (SequenceAction action in actions) {
				// verify if the action must be skipped
				if (action.skip) continue;
				// verify if this action is tutorial
				if (action.tutorial && !tutorial && !doTutorial) continue;
				if (!action.isActiveAndEnabled) continue;
				// Each action runs to completion before the next one starts.
				yield return StartCoroutine (action.act (scene));
			}
		}

		// At the end, tutorialOff turns tutorial mode off, marks the account as present and saves.
		// It then regenerates the children and refreshes the gui so they reflect the new mode.
		if (tutorialOff) {
			gameData.withTutorial = false;
			gameData.withAccount = true;
			gameData.change ();
			if (generateChildren != null) {
				generateChildren.generate ();
			}
			tutorial = false;
			if (gui != null) {
				// to update the gui with tutorial mode...
				gui.update ();
			}
		}

		scene.destroyer.cleanMemory ();
		yield return null;
	}

	public void executeActions (SequenceAction[] actions, HelpAction helpAction = null) {
		// A request that arrives while a list is running is dropped, not queued.
		if (inExecution) return;
		currentHelpAction = helpAction;
		execution = StartCoroutine (doExecution (actions, helpAction));
	}

	protected IEnumerator doExecution (SequenceAction[] actions, HelpAction helpAction = null) {
		inExecution = true;
		// withBack is read once and then cleared, so a caller must set it again before each call
		// that should be cancellable.
		bool wb = withBack;
		if (withBack) {
			scene.backStack.addToStack (this);
		}
		withBack = false;
		foreach (SequenceAction action in actions) {
			currentAction = action;
			// currentRun keeps the running action's coroutine, so back can stop it together with
			// the outer loop.
			yield return currentRun = StartCoroutine (action.act (scene));
		}
		if (wb) {
			scene.backStack.removeElement (this);
		}
		if (helpAction != null) {
			helpAction.terminated ();
		}

		inExecution = false;
	}

	bool IBackStack.back () {
		// Returns false when no list is running, and true after cancelling one.
		if (!inExecution) return false;

		inExecution = false;
		// Stopping execution means the rest of doExecution never runs, so terminated is called
		// below instead.
		StopCoroutine (execution);
		StopCoroutine (currentRun);
		if (currentAction != null) {
			// The cancelled action gets a back message if it has a handler for one; no handler is
			// required.
			currentAction.SendMessage ("back", SendMessageOptions.DontRequireReceiver);
		}
		if (currentHelpAction != null) {
			currentHelpAction.terminated ();
		}

		return true;
	}

	#endregion
}
