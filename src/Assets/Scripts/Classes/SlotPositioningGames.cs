/*
 * Slot that, when used, takes the Game on the viewer's central object, calls init, optionally
 * forwards the action to slotPositioningRoute, and then starts the game; removeObject stops it.
 */
using UnityEngine;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;

[RequireComponent(typeof(AreaSelector))]
[RequireComponent(typeof(DropAreaCollider))]
public class SlotPositioningGames : AreaActionBase
{
	public ObjectViewer viewer;
	public SlotPositioning slotPositioningRoute;
	public string roomDataString = "room";
	public bool forRoom;

	[HideInInspector]
	public Game game;

	protected SwapScene scene;

	protected void Awake()
	{
		scene = SwapScene.GetScene(transform);
	}
	public override InputHighlighterButton.DraggingType type
	{
		// forRoom decides whether the slot accepts room or accessory drags.
		get { return forRoom ? InputHighlighterButton.DraggingType.SlotRoom : InputHighlighterButton.DraggingType.SlotAccessories; }
	}
	public override void act()
	{
		List<BoxCollider> list = viewer.GetComponent<ReorderableListBoxCollider>().list;
		game = list[viewer.centralObject].GetComponent<Game>();
		game.init(this);
		if(slotPositioningRoute != null)
			slotPositioningRoute.act();

		var obj = game.GetComponent<ObjectViewerInfo>();
		if(obj != null)
			obj.tryInsert(false);
		// The route is used for only one act: after this, partialAct and removeObject no longer
		// reach it.
		slotPositioningRoute = null;
		game.start(this);
	}
	public override void partialAct(bool highlight)
	{
		if(slotPositioningRoute != null)
			slotPositioningRoute.partialAct(highlight);
	}

	/// <summary>
	/// game is set only in act, so this relies on act having run first.
	/// </summary>
	public void removeObject()
	{
		slotPositioningRoute = null;
		game.stop(this);
	}
}
