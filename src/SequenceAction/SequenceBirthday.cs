/*
 * Shows the birthday object and dialogue once the baby is at least birthdayDays old. It does this
 * a single time, recorded in the saved status.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SequenceBirthday : SequenceDialogue {

	public int								birthdayDays		= 180;
	public GameObject						birthdayObject;

	public string							babyStatusDataString = "babyStatus";

	public bool								test;

	public override IEnumerator act (SwapScene scene) {
		BabyStatusData babyStatusData = scene.data[babyStatusDataString].data as BabyStatusData;
		int days = (DateTime.Now - babyStatusData.creationTime).Days;
		// For example, creation 200 days ago with the default 180 triggers it. test forces it even
		// after a birthday has already happened.
		if ((days >= birthdayDays && !babyStatusData.hadBirthday) || test) {
			birthdayObject.SetActive (true);
			babyStatusData.hadBirthday = true;
			babyStatusData.change ();
			yield return StartCoroutine (showDrLive (scene));
		}
	}

}
