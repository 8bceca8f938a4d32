/*
 * Builds a room whose bar holds a draggable button of the SlotAccessories type and whose drop area
 * carries two actions, ShowObjectDragged and LookAtBaby, each with its own SequenceWait. The drag
 * test moves one finger from the button into the area rect, one touch a frame, and checks the
 * area's selection during the drag and which wait finished after the lift. The column test
 * preselects an icon before the game starts and swipes once. AreaActionTests calls the dispatcher
 * directly and changes the dragged type and the action's enabled and activedArea flags between
 * calls.
 */
using UnityEngine;
using Xunit;
using static Builders;

public class BarTests : GameTest
{
	BarDragInfo bar;
	AreaSelector selector;
	GameObject shown;
	/// <summary>
	/// Two separate waits let the drop test tell which action finished: accessory is
	/// ShowObjectDragged's and observe is LookAtBaby's.
	/// </summary>
	SequenceWait accessory, observe;

	void build(GameObject s)
	{
		bar = new GameObject("bar").AddComponent<BarDragInfo>();
		bar.transform.parent = s.transform;
		GameObject button = new GameObject("button");
		button.transform.parent = bar.transform;
		// The drag test's first touch at (64, 360) is 0.05 and 0.5 of a 1280 by 720 screen,
		// matching this position.
		button.transform.position = new Vector3(0.05f, 0.5f, 0f);
		button.AddComponent<MyButton>();
		button.AddComponent<ButtonInput>();
		button.AddComponent<TouchGesture>();
		button.AddComponent<DragGesture>();
		InputHighlighterButton highlighter = button.AddComponent<InputHighlighterButton>();
		highlighter.type = InputHighlighterButton.DraggingType.SlotAccessories;
		highlighter.bar = bar;

		GameObject area = new GameObject("area");
		area.transform.parent = s.transform;
		// The rect spans x 500 to 800 and y 200 to 500, so of the drag's points (200, 360), (400,
		// 360) and (600, 360) only the last lies inside it.
		area.AddComponent<DropAreaRect>().rect = new Rect(500, 200, 300, 300);
		bar.dropArea = area.GetComponent<DropAreaRect>();
		selector = area.AddComponent<AreaSelector>();
		area.AddComponent<AreaActionDispatcher>();
		shown = new GameObject("accessory");
		// Hidden at first, so its activeSelf after the drop shows that ShowObjectDragged ran.
		shown.SetActive(false);
		ShowObjectDragged show = area.AddComponent<ShowObjectDragged>();
		show.target = shown;
		show.wait = accessory = s.AddComponent<SequenceWait>();
		GameObject look = new GameObject("look");
		look.SetActive(false);
		LookAtBaby lookAt = area.AddComponent<LookAtBaby>();
		lookAt.lookAt = look.AddComponent<SmoothLookAt>();
		lookAt.wait = observe = s.AddComponent<SequenceWait>();
	}

	[Fact]
	public void J11_AButtonDraggedOutOfItsBarHighlightsTheAreaAndRunsTheActionOfItsType()
	{
		startGame("room", build);
		Host.frames(2);
		// Each Host.touch reaches the game only on the following Host.frame, so every touch here
		// is followed by a frame.
		Host.touch(0, TouchPhase.Began, new Vector2(64, 360));
		Host.frame();
		foreach (float x in new[] { 200f, 400f, 600f })
		{
			Host.touch(0, TouchPhase.Moved, new Vector2(x, 360));
			Host.frame();
		}
		// The area is selected once the finger is inside the rect, yet nothing is shown until the
		// finger lifts.
		Assert.True(selector.selected);
		Assert.False(shown.activeSelf);

		Host.touch(0, TouchPhase.Ended, new Vector2(600, 360));
		Host.frames(2);

		// After the lift the selection clears and only the action matching the button's
		// SlotAccessories type has ended its wait; LookAtBaby's has not.
		Assert.False(selector.selected);
		Assert.True(shown.activeSelf);
		Assert.True(accessory.terminated);
		Assert.False(observe.terminated);
	}

	[Fact]
	public void J11_TheColumnsPreselectedIconRunsItsActionAtStartAndStaysSelectedWhenTheColumnOpens()
	{
		DraggableIcon buggy = null;
		GameObject ride = null;
		startGame("room", s =>
		{
			IconPannel column = iconColumn(s);
			buggy = icon(column, "buggy", 0.6f);
			ShowOnly show = buggy.gameObject.AddComponent<ShowOnly>();
			show.objects = child(s, "objects").AddComponent<ShowObjects>();
			show.objectToShow = ride = child(show.objects.gameObject, "ride");
			ride.SetActive(false);
			column.selectedIcon = buggy;
		});
		// The icon was set as selectedIcon inside the builder, and its ShowOnly has already shown
		// the ride by the time startGame returns.
		Assert.True(ride.activeSelf);

		// A 30-pixel swipe at x 60, from y 500 to 470; afterwards the preselected icon still
		// counts as selected but not as enabled.
		swipe(new Vector2(60, 500), new Vector2(60, 470));
		Assert.True(buggy.isSelected());
		Assert.False(buggy.isEnabled());
	}
}

public class AreaActionTests : GameTest
{
	[Fact]
	public void OnlyEnabledActionsOfTheDroppedTypeOnAnActiveAreaRun()
	{
		ShowObjectDragged show = null;
		startGame("room", s =>
		{
			show = s.AddComponent<ShowObjectDragged>();
			show.target = new GameObject("shown");
			show.target.SetActive(false);
			show.wait = s.AddComponent<SequenceWait>();
		});
		// The dispatcher is added after startGame, on the same object as the action it dispatches
		// to.
		AreaActionDispatcher dispatcher = show.gameObject.AddComponent<AreaActionDispatcher>();

		dispatcher.dispatchAction(InputHighlighterButton.DraggingType.Food);
		show.enabled = false;
		dispatcher.dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		show.enabled = true;
		show.activedArea = false;
		dispatcher.dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		// None of the three calls above shows the target: the first has the wrong type (Food), the
		// second finds the action disabled, and the third finds activedArea false.
		Assert.False(show.target.activeSelf);

		show.activedArea = true;
		dispatcher.dispatchAction(InputHighlighterButton.DraggingType.SlotAccessories);
		Assert.True(show.target.activeSelf);
	}
}
