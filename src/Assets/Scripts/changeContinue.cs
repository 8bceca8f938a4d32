using UnityEngine;

// The menu's continue button: it continues the saved game when there is one (an account), and starts a new game
// otherwise. selectFunction chooses again after the account is erased or a backup is loaded.
public class changeContinue : MonoBehaviour
{
	public string gameDataString = "game";
	public GameObject continueGame;
	public GameObject newGame;

	protected void Start()
	{
		selectFunction();
	}

	public void selectFunction()
	{
		// GameData must exist under gameDataString in this scene. Exactly one of the two buttons
		// stays active.
		GameData game = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
		continueGame.SetActive(game.withAccount);
		newGame.SetActive(!game.withAccount);
	}
}
