using System.Linq;
using UnityEngine;
using Xunit;

// Writes what a PlayAnimation tells its end receiver.
public class PlayAnimationLog : MonoBehaviour
{
	void startPlayAnimation(bool reversing) { Debug.Log(name + (reversing ? " closes" : " opens")); }
}

public class NavigationTests : GameTest
{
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
		Host.frames(40);
		second.act();
		Host.frames(40);
		BackStack.getBackStack().locked = true;
		back();
		Assert.DoesNotContain(lines(), l => l.EndsWith("closes"));
		BackStack.getBackStack().locked = false;
		back();
		Host.frames(40);
		back();

		Assert.Equal(new[] { "first opens", "second opens", "second closes", "first closes" },
			lines().Where(l => l.EndsWith("opens") || l.EndsWith("closes")).ToArray());
	}
}
