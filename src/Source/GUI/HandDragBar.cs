/*
 * Animates a hint hand that slides repeatedly along the centre of a drag bar. Update hides the
 * hand while any touch is down or the bar's expansion changes, and restarts the loop once both
 * stop. With signalExpansion on, the component registers as the bar's receiver. barExpansion
 * reacts only while this component is the receiver and the bar is expanded; it then clears the
 * receiver, disables the input and marks the caller ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HandDragBar : HandMovements 
{
	public BarDragInfo bar;
	public bool hideWhenDragBar;
	public bool signalExpansion;
	[HideInInspector]
	public bool hidden;
	public float displacement = .25f;
	public float endDisplacement = -1;
	public float firstWait = .2f;
	public float transitionTime = 2;
	public float secondWait = .2f;
	public float hiddenWait = .2f;
	public float startingHidden = .1f;
	public InputObject inputObject;
	public Texture baseTexture;
    public SequenceExpandBar caller;
    protected float lastExpansion;

	protected override IEnumerator moveHand()
	{
		if (hideWhenDragBar)
		{
			enabled = true;
		}
		if (signalExpansion)
		{
			bar.receiver = this;
		}
		if (inputObject)
		{
			inputObject.enabled = true;
		}
		var start = getPoint(true);
		var stop = getPoint(false);
		loadHand(baseTexture);
		yield return wait(startingHidden);
		while (true)
		{
			position = start;
			visible = true;
			yield return wait(firstWait);
			yield return move(linearMovement(start, stop), transitionTime);
			yield return wait(secondWait);
			visible = false;
			yield return wait(hiddenWait);
		}
	}

	/// <summary>
	/// x is the area's horizontal centre; y sits at (1 - displacement) of the height for the start
	/// and at endDisplacement for the stop, so area y 0, height 100 and displacement .25 give a
	/// start y of 75 and a default stop y of 25.
	/// </summary>
	protected Vector2 getPoint(bool starting)
	{
		var area = bar.area;
		var x = area.x + area.width / 2;
		float y;
		if (starting)
		{
			y = area.y + area.height * (1 - displacement);
		}
		else
		{
			y = area.y + area.height * endDisplacement;
		}
		return new Vector2(x, y);
	}

	protected void Start ()
	{
		// A negative endDisplacement means the value of displacement is used.
		if (endDisplacement < 0)
		{
			endDisplacement = displacement;
		}
	}

	protected void Update()
	{
		// A touch or any change in bar.expansion counts as activity; hidden records that the loop
		// was stopped, so it restarts only once when activity ends.
		var currentTap = Input.touchCount != 0;
		var expandedBar = bar.expansion != lastExpansion;
		lastExpansion = bar.expansion;
		if (currentTap || expandedBar)
		{
			if (!hidden)
			{
				StopAllCoroutines();
				visible = false;
			}
			hidden = true;
		}
		else
		{
			if (hidden)
			{
				hidden = false;
				StartCoroutine(moveHand());
			}
		}
	}

	protected void barExpansion(bool expanded)
	{
		if (!bar.receiver) return;
		// Ignores the call unless this exact component is the registered receiver.
		if (bar.receiver.GetInstanceID() != GetInstanceID()) return;
		if (!expanded) return;
		bar.receiver = null;
		if (inputObject)
		{
			inputObject.enabled = false;
		}
        if(caller != null)
        {
            caller.ended = true;
        }
	}

	public override void stopAnimation()
	{
		base.stopAnimation();
		enabled = false;
        // With lastExpansion at 1, a later expansion value of 1 is not treated as a change.
        lastExpansion = 1;
	}
}
