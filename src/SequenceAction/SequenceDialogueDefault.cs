/*
 * Holds shared dialogue references. A SequenceDialogue with useDefault copies these fields on
 * first use from the nearest one on its own object or its parents.
 */
using UnityEngine;

public class SequenceDialogueDefault : MonoBehaviour {
	public DrLiveChange		drLive;
	public WaitForNextMessage	wait;
	public HideDrLive		textBox;
	public SyncronizeText	syncronizer;
	public GameObject[]		objectsToEnable;
	public MonoBehaviour[]	behavioursToEnable;
	public MonoBehaviour[]	behavioursToDisable;

	public SkipFontAnimation	firstWait;
	public WaitForInput			secondWait;

	public FontFormatterBase fontFormatter;
	public FontFormatterTextPro textForTest;
}
