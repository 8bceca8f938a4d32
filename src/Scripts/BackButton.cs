using UnityEngine;

// An on-screen Back button (its InputObject's tap): goes back on the top layer, as the device key does.
// During the tutorial it works only where the tutorial permits it.
public class BackButton : MonoBehaviour, TouchGesture.ITouchGesture
{
	public string gameDataString = "game";
	public bool permitInTutorial;

	void TouchGesture.ITouchGesture.act()
	{
		SwapScene scene = SwapScene.GetScene(transform);
		GameData game = scene.data[gameDataString].data as GameData;
		if (game.withTutorial && !permitInTutorial)
			return;
		scene.backStack.goBackOnTop();
	}
}
