/*
 * Tests that touches reach the right gesture: a tap reaches the TouchGesture, and a swipe reaches
 * the SwipeGesture with its direction. It also checks this still holds after the InputStack is
 * switched off and on again. GestureLog writes every hit to the debug log, and the tests read the
 * log back through lines() and filter it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Writes the taps and swipes that reach it.
public class GestureLog : MonoBehaviour, TouchGesture.ITouchGesture, SwipeGesture.ISwipeGesture
{
	public void act() { Debug.Log(name + " tapped"); }
	public void swipe(Vector2 direction) { Debug.Log(name + " swiped " + (direction.x > 0 ? "right" : "left")); }
}

public class TouchTests : GameTest
{
	/// <summary>
	/// Adds a named gesture object under the scene with the given priority, plus a GestureLog so
	/// its hits are logged under that name.
	/// </summary>
	static T gesture<T>(GameObject scene, string name, float priority) where T : InputSpecialization
	{
		GameObject go = new GameObject(name);
		go.transform.parent = scene.transform;
		T gesture = go.AddComponent<T>();
		gesture.correctionPriority = priority;
		go.AddComponent<GestureLog>();
		return gesture;
	}

	/// <summary>
	/// Feeds one finger through Began, a Moved for each further point and Ended at the last point,
	/// a frame apiece, then 3 frames to settle. A single point makes a tap.
	/// </summary>
	static void touch(params Vector2[] path)
	{
		Host.touch(0, TouchPhase.Began, path[0]);
		Host.frame();
		foreach (Vector2 p in path.Skip(1))
		{
			Host.touch(0, TouchPhase.Moved, p);
			Host.frame();
		}
		Host.touch(0, TouchPhase.Ended, path.Last());
		Host.frames(3);
	}

	// A button taking taps and, above it, a viewer taking swipes to the right.
	static void buttonAndViewer(GameObject s)
	{
		s.AddComponent<InputOptions>();
		gesture<TouchGesture>(s, "button", 0);
		// The viewer has priority 1, above the button at 0, and takes only swipes to the right.
		gesture<SwipeGesture>(s, "viewer", 1).directions = new[] { HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Right };
	}

	[Fact]
	public void J07_ATapReachesTheTouchTargetAndASwipeTheSwipeTargetWithItsDirection()
	{
		startGame("room", buttonAndViewer);
		Host.frames(2);
		touch(new Vector2(100, 100));
		// A 450-pixel move to the right over three Moved frames makes the swipe.
		touch(new Vector2(100, 300), new Vector2(250, 300), new Vector2(400, 300), new Vector2(550, 300));

		Assert.Equal(new[] { "button tapped", "viewer swiped right" }, lines().Where(l => l.Contains("tapped") || l.Contains("swiped")).ToArray());
	}

	[Fact]
	public void J07_AStackSwitchedOffAndOnAgainRoutesEachTapOnce()
	{
		startGame("room", buttonAndViewer);
		InputStack stack = SwapScene.GetScene().GetComponent<InputStack>();
		// The stack is off for one frame and then on again. The three touches must give exactly
		// three log lines, so each tap is routed once.
		stack.enabled = false;
		Host.frame();
		stack.enabled = true;
		Host.frames(2);
		touch(new Vector2(100, 100));
		touch(new Vector2(100, 300), new Vector2(250, 300), new Vector2(400, 300), new Vector2(550, 300));
		touch(new Vector2(100, 100));

		Assert.Equal(new[] { "button tapped", "viewer swiped right", "button tapped" }, lines().Where(l => l.Contains("tapped") || l.Contains("swiped")).ToArray());
	}
}
