/*
 * Area action whose partial action highlights the area of the SlotPositioning on its parent, and
 * whose use plays a sound and removes that slot's object.
 */
using UnityEngine;

public class RemoveFromSlot : AreaActionBase
{
	public string audioRemotionTag = "removeSound";

	protected SlotPositioning slotPositioning;
	protected AudioSource audioSource;

	protected void Start()
	{
		slotPositioning = transform.parent.GetComponent<SlotPositioning>();
	}

	public override InputHighlighterButton.DraggingType type
	{
		get { return InputHighlighterButton.DraggingType.Use; }
	}

	public override void partialAct(bool highlight)
	{
		slotPositioning.area.selectArea(highlight);
	}
	public override void act()
	{
		if(audioSource == null)
			audioSource = GameObject.FindGameObjectsWithTag(audioRemotionTag)[0].GetComponent<AudioSource>();
		if(audioSource != null)
			audioSource.Play();
		slotPositioning.removeObject();
	}
}
