/*
 * Shows a live counter of coins, parent points or happiness points from the scene data on a
 * TextMeshProUGUI or a legacy TextMesh, and pulses its colour and size when the number changes.
 * Awake finds the text component and the data objects. Start scales the size range to the real
 * font size and draws the first value. Update then polls every frame and compares against
 * oldValue. finalize commits extraPoints into the data and clears the offsets.
 */
using UnityEngine;
using System.Collections;

public class TextMonitor : MonoBehaviour {
	// Type of text
	public enum MonitorType {Coins, ParentPoints, HappinessPoints};
	public MonitorType monitorType;

	public string objectsDataString = "objects";
	public string babyStatusDataString = "babyStatus";

	public Color startColor;
	public Color endColor;
	public float startSize;
	public float endSize;
	/// <summary>
	/// Value passed as placeholder {1}; with the default multiplier 0.01, a font size of 36 gives
	/// 0.36.
	/// </summary>
	protected float size {
		get {
			if (textUI != null) {
				return textUI.fontSize * sizeMultiplier;
			} else {
				return text.fontSize * sizeMultiplier;
			}
		}
	}
	public EaserEase easerTypeForColors;
	public EaserEase easerTypeForSize;
	public string baseString = "<quad material=1 size={1} x=0 y=0 width=1 height=1 />  {0}";
	public string alternativeString = "<quad material=1 size={1} x=0 y=0 width=1 height=1 />  {0} / {2}";
	public float animationTime;
	public float sizeMultiplier = 0.01f;
	public float waitBetweenAnimations = 1f;
	public int extraPoints;
	public bool withNormalValues = true;
	public bool alternativeMode = false;
	public int alternativeTotal = 15;

	protected int oldValue;
	public int shift;

	protected TextMesh text;
	protected TMPro.TextMeshProUGUI textUI;

	protected ObjectsData objectsData;
	protected BabyStatusData babyStatusData;

	/// <summary>
	/// TextMeshProUGUI wins if present and TextMesh is only the fallback, so exactly one of textUI
	/// and text is used below.
	/// </summary>
	protected void Awake () {
		textUI = GetComponent <TMPro.TextMeshProUGUI> ();
		if (textUI == null) {
			text = GetComponent <TextMesh> ();
		}
		resizer = GetComponent <ResizeTextPro> ();

		SwapScene tempScene = SwapScene.GetScene (this.transform);
		Data storage = tempScene.data;

		objectsData = storage [objectsDataString].data as ObjectsData;
		babyStatusData = storage [babyStatusDataString].data as BabyStatusData;
	}
	
	protected void Start () {
		// For example, a font size of 40 with startSize 20 gives 2, so startSize becomes 40 and
		// endSize doubles too.
		float resizeLength = (textUI != null ? textUI.fontSize : text.fontSize) / startSize;
		startSize *= resizeLength;
		endSize *= resizeLength;
		update (true);
	}

	protected void Update () {
		update ();
	}

	protected void update (bool firstTime = false) {
		// In alternative mode only the offsets are shown, over alternativeTotal.
		int value = extraPoints + shift;
		if (withNormalValues && !alternativeMode) {
			switch (monitorType) {
			case MonitorType.Coins:
				value += objectsData.unusedCoins;
				break;
			case MonitorType.ParentPoints:
				value += babyStatusData.parentPoints;
				break;
			case MonitorType.HappinessPoints:
				value += babyStatusData.happyPoints;
				break;
			}
		}

		// The first draw skips the pulse; later redraws happen only when the value changes, and
		// each one starts a pulse.
		if(firstTime || value != oldValue) {
			if (!firstTime) {
				StartCoroutine (animate ());
			}
			oldValue = value;
			float t_size = size;
			string tempText;
			if (alternativeMode) {
				tempText = string.Format (alternativeString, value, t_size, alternativeTotal);
			} else {
				tempText = string.Format (baseString, value, t_size);
			}
			if (textUI != null) {
				textUI.text = tempText;
			} else {
				text.text = tempText;
				// TextMesh also needs the size set on its second material.
				GetComponent<Renderer>().materials[1].SetFloat("_TextSize", t_size);
			}
		}
	}

	public void refreshFast () {
		update (true);
		StartCoroutine (animate (true));
	}

	protected bool inAnimation;

	protected ResizeTextPro resizer;

	/// <summary>
	/// Plays one half of the pulse over animationTime, either forward from the start look to the
	/// end look or back again. The return half forces rt to 0 at its end so the text settles on the
	/// start look. The text is rebuilt each frame because size follows the font size just set.
	/// </summary>
	protected IEnumerator animationPart (bool first) {
		float startTime = Time.time;
		while (true) {
			yield return null;
			float t = (Time.time - startTime) / animationTime;
			float rt = first ? t : 1.0f-t;
			if (!first && t >= 1f) {
				rt = 0f;
			}
			if (textUI != null) {
				textUI.color = Easer.EaseColor (easerTypeForColors, startColor, endColor, rt);
				if (resizer) {
					resizer.resize (rt);
				} else {
					textUI.fontSize = Easer.Ease (easerTypeForSize, Mathf.Round (startSize), Mathf.Round (endSize), rt);
				}
			} else {
				text.color = Easer.EaseColor (easerTypeForColors, startColor, endColor, rt);
				text.fontSize = (int)Mathf.Round (Easer.Ease (easerTypeForSize, Mathf.Round (startSize), Mathf.Round (endSize), rt));
			}

			string tempText;
			if (alternativeMode) {
				tempText = string.Format (alternativeString, oldValue, size, alternativeTotal);
			} else {
				tempText = string.Format (baseString, oldValue, size);
			}

			if (textUI != null) {
				textUI.text = tempText;
			} else {
				text.text = tempText;
				GetComponent<Renderer>().materials[1].SetFloat("_TextSize", size);
			}
			if (t >= 1f) {
				break;
			}
		}
	}

	/// <summary>
	/// inAnimation drops overlapping requests until both halves and the waitBetweenAnimations pause
	/// have ended; animate(true) only sets the flag and clears it.
	/// </summary>
	protected IEnumerator animate (bool fast = false) {
		if (inAnimation) {
			yield break;
		}
		inAnimation = true;
		if (!fast) {
			yield return StartCoroutine (animationPart (true));
			yield return StartCoroutine (animationPart (false));
			yield return new WaitForSeconds (waitBetweenAnimations);
		}
		inAnimation = false;
	}

	/// <summary>
	/// Coins go to winCoins, not unusedCoins. Clearing shift and extraPoints stops update from
	/// counting them again.
	/// </summary>
	public void finalize () {
		switch (monitorType) {
		case MonitorType.Coins:
			objectsData.winCoins += extraPoints;
			objectsData.change ();
			break;
		case MonitorType.ParentPoints:
			babyStatusData.parentPoints += extraPoints;
			babyStatusData.change ();
			break;
		case MonitorType.HappinessPoints:
			babyStatusData.happyPoints += extraPoints;
			babyStatusData.change ();
			break;
		}
		shift = 0;
		extraPoints = 0;
	}
}
