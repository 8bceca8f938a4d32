/*
 * Runs one help element when the button is clicked. Awake groups the elements by priority and
 * sorts the priorities with ReverseComparer. ButtonClicked picks a random usable element from the
 * first group that has one, sets the GUIInfo drLive flag and hides disableDuringHelp. terminated
 * undoes those changes and releases the button. `executed` is true when idle and false while an
 * element runs, and it blocks new help until terminated.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class HelpAction : MonoBehaviour {
    public bool executed = true;
    public HelpElement[] elements;
    public string gameDataString = "game";
	public bool actived = true;
    public GameObject[] disableDuringHelp;

    /// <summary>
    /// Maps each priority to its elements, kept in inspector order.
    /// </summary>
    protected Dictionary<int, List<HelpElement>> prioritizedElements;
    protected int[] orderedKeys;
    protected GameData gameData;
	protected GUIInfo guiInfo;
	protected System.Random r = new System.Random();

    protected GUIInfo getInfo() {
        SwapScene s = SwapScene.GetScene();
        if (s == null) {
            return null;
        }
        return s.GetComponentInChildren<GUIInfo>();
    }
    protected void Awake() {
        prioritizedElements = new Dictionary<int, List<HelpElement>>();
        foreach (HelpElement e in elements) {
            if (!prioritizedElements.ContainsKey(e.priority)) {
                prioritizedElements[e.priority] = new List<HelpElement>();
            }
            prioritizedElements[e.priority].Add(e);
        }
        orderedKeys = prioritizedElements.Keys.ToArray();
        Array.Sort(orderedKeys, new ReverseComparer<int>());
        // Game data is read from the scene's data dictionary under gameDataString.
        gameData = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
    }
    protected void ButtonClicked() {
		// Help is skipped when inactive, already running or in tutorial mode.
		if (!actived) {
			return;
		}
        if (!executed) {
            return;
        }
        if (gameData.withTutorial) {
            return;
        }
        // guiInfo is fetched lazily; getInfo returns null when there is no current scene.
        if (guiInfo == null) {
            guiInfo = getInfo();
        }
        guiInfo.drLive = true;
        guiInfo.change();
        foreach (GameObject g in disableDuringHelp) {
            g.SetActive(false);
        }
        foreach (int i in orderedKeys) {
            List<HelpElement> options = new List<HelpElement>();
            foreach (HelpElement h in prioritizedElements[i]) {
                // An element is a candidate only if its actived property is true, the component is
                // enabled and its object is active.
                if (h.actived && h.enabled && h.gameObject.activeSelf) {
                    options.Add(h);
                }
            }
            if (options.Count == 0) {
                continue;
            }
            // Cleared before execute so that the element's end can call terminated to set it back.
            executed = false;
            options[r.Next(options.Count)].execute(this);
            break;
        }
        // `executed` is still true here when no group had a candidate, so the GUI and object
        // changes above are undone at once.
        if (executed) terminated();
    }
    /// <summary>
    /// Runs a given element directly, skipping the priority choice and the per-element checks but
    /// keeping the running and tutorial guards.
    /// </summary>
    public void startHelpElement(HelpElement element) {
        if (!executed) {
            return;
        }
        if (gameData.withTutorial) {
            return;
        }
        if (guiInfo == null) {
            guiInfo = getInfo();
        }
        guiInfo.drLive = true;
        guiInfo.change();
        foreach (GameObject g in disableDuringHelp) {
            g.SetActive(false);
        }
        element.execute(this);
    }
    /// <summary>
    /// Needs guiInfo to have been fetched by an earlier call. It restores drLive, the hidden
    /// objects and the button's pressed and clicked state.
    /// </summary>
    public void terminated() {
        executed = true;
        guiInfo.drLive = false;
        guiInfo.change();
        foreach (GameObject g in disableDuringHelp) {
            g.SetActive(true);
        }
        GetComponent<MyButton>().pressIcon(false);
        GetComponent<ButtonInput>().clicked = false;
    }
}
