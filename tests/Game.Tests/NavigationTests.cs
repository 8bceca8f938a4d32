/*
 * Tests going back through layers. Animated layers and plain IBackStack layers are opened or
 * pushed, then closed with the Escape key or with direct BackStack calls. Each layer writes a line
 * to Debug.Log when it opens, closes or stays. The tests then compare those lines from lines(), by
 * suffix or in full, against the expected order, including the cases where the stack is locked, a
 * layer refuses to close, and removeNextElement chains one close to another.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Writes what a PlayAnimation tells its end receiver.
public class PlayAnimationLog : MonoBehaviour
{
	/// <summary>
	/// reversing true means the layer is closing, so the line ends in "closes", which is the suffix
	/// the test filters on.
	/// </summary>
	void startPlayAnimation(bool reversing) { Debug.Log(name + (reversing ? " closes" : " opens")); }
}

public class NavigationTests : GameTest
{
	/// <summary>
	/// Builds a named child of the scene holding an Animation with a one-second clip of the same
	/// name. It adds a PlayAnimation aimed at that clip, with the CameraRotation of an inactive
	/// camera object, and names the layer itself as end receiver so its PlayAnimationLog writes the
	/// open or close line.
	/// </summary>
	static PlayAnimation layer(GameObject scene, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = scene.transform;
		Animation animation = go.AddComponent<Animation>();
		AnimationClip clip = Host.animationClip(name, 1f);
		animation.AddClip(clip, name);
		GameObject camera = new GameObject("camera");
		camera.SetActive(false);
		PlayAnimation play = go.AddComponent<PlayAnimation>();
		play.objectToAnimate = animation;
		play.animationClip = clip;
		play.cameraRotation = camera.AddComponent<CameraRotation>();
		play.endReceiver = go;
		go.AddComponent<PlayAnimationLog>();
		return play;
	}

	/// <summary>
	/// One frame with Escape down and one with it up, so the press and the release each land in
	/// their own frame.
	/// </summary>
	static void back()
	{
		Host.key(KeyCode.Escape, true);
		Host.frame();
		Host.key(KeyCode.Escape, false);
		Host.frame();
	}

	[Fact]
	public void J06_BackKeyClosesTheTopLayerFirstAndNotWhileLocked()
	{
		PlayAnimation first = null, second = null;
		startGame("room", s => { first = layer(s, "first"); second = layer(s, "second"); });
		first.act();
		// Waits 40 frames so the first layer's animation has time to play before the second opens.
		Host.frames(40);
		second.act();
		Host.frames(40);
		// While locked, the back press must not close anything, so no logged line may end in
		// "closes".
		BackStack.getBackStack().locked = true;
		back();
		Assert.DoesNotContain(lines(), l => l.EndsWith("closes"));
		BackStack.getBackStack().locked = false;
		// Once unlocked, the first back closes the top layer (second); after waiting, the next
		// back closes first.
		back();
		Host.frames(40);
		back();

		Assert.Equal(new[] { "first opens", "second opens", "second closes", "first closes" },
			lines().Where(l => l.EndsWith("opens") || l.EndsWith("closes")).ToArray());
	}
}

// A layer that logs its closing, and may refuse it.
class Layer : IBackStack
{
	public string name;
	public bool refuses;
	public bool back() { Debug.Log(name + (refuses ? " stays" : " closes")); return !refuses; }
}

public class BackStackTests : GameTest
{
	[Fact]
	public void GoingBackToALowerLayerClosesTheOnesAboveFirstAndARefusingLayerStays()
	{
		startGame("room");
		BackStack stack = BackStack.getBackStack();
		// bottom refuses, so every request to close it logs "stays" and leaves it on the stack.
		Layer bottom = new Layer { name = "bottom", refuses = true }, middle = new Layer { name = "middle" }, top = new Layer { name = "top" };
		stack.addToStack(bottom);
		stack.addToStack(middle);
		stack.addToStack(top);

		// Expected: going back to bottom closes top, then middle, then asks bottom, which stays;
		// goBackOnTop then asks bottom again, giving the second "bottom stays".
		stack.goBack(bottom);
		stack.goBackOnTop();

		Assert.Equal(new[] { "top closes", "middle closes", "bottom stays", "bottom stays" }, lines());
	}

	[Fact]
	public void ALayerClosingCanCloseTheNextOneAfterIt()
	{
		startGame("room");
		BackStack stack = BackStack.getBackStack();
		Layer hug = new Layer { name = "hug" }, feed = new Layer { name = "feed" };
		stack.addToStack(hug);
		stack.addToStack(feed);
		// With hug set as removeNextElement, closing feed is expected to also close hug, leaving
		// the stack empty so the next goBackOnTop returns false.
		stack.removeNextElement = hug;

		stack.goBackOnTop();

		Assert.Equal(new[] { "feed closes", "hug closes" }, lines());
		Assert.False(stack.goBackOnTop());
	}
}
