/*
 * Hiding remembers whether the diaper was active; showing brings it back only if it was, and the
 * first show activates it.
 */
using UnityEngine;

public class DiaperHide : MonoBehaviour {
    public GameObject diaper;
    protected bool diaperHidden = true;

    public void showDiaper(bool show) {
        if (!show) {
            diaperHidden = diaper.activeSelf;
        }
        diaper.SetActive(show && diaperHidden);
    }
}
