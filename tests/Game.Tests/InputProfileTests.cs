/*
 * Checks that pushing an InputManager profile applies its changes and that popping it brings back
 * the state of the profile below. Two profiles sit on the input service object and share one bar.
 * The Game profile disables the bar, enables a hidden hud and toggles two bar buttons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InputProfileTests : GameTest
{
	static InputProfile profile(GameObject input, InputManager.Type type, BarDragInfo bar)
	{
		InputProfile p = input.AddComponent<InputProfile>();
		p.profileType = type;
		// Both sides use the same bar, so the left-button lists of the Game profile act on it.
		p.barLeft = p.barRight = bar;
		return p;
	}

	static ButtonDragInput button(BarDragInfo bar, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = bar.transform;
		return go.AddComponent<ButtonDragInput>();
	}

	[Fact]
	public void J10_AStackedProfileSetsUpItsInputAndTheOneBelowComesBack()
	{
		InputProfile game = null;
		BarDragInfo bar = null;
		ButtonDragInput bottle = null, toy = null;
		GameObject hud = null;
		startGame("room", s =>
		{
			bar = new GameObject("bar").AddComponent<BarDragInfo>();
			bottle = button(bar, "bottle");
			toy = button(bar, "toy");
			hud = new GameObject("game hud");
			// The hud starts inactive, so that its activation can be attributed to the Game
			// profile.
			hud.SetActive(false);
		}, root =>
		{
			// The services callback runs after the scene's fill in startGame, so the bar, the
			// buttons and the hud already exist when the profiles refer to them.
			GameObject input = root.transform.Find("input").gameObject;
			profile(input, InputManager.Type.Normal, bar);
			game = profile(input, InputManager.Type.Game, bar);
			game.behavioursToDisable = new MonoBehaviour[] { bar };
			game.objectsToEnable = new[] { hud };
			game.buttonsToEnableLeft = new[] { bottle };
			game.buttonsToDisableLeft = new[] { toy };
		});
		InputManager manager = InputManager.getInput();
		// Whatever profile the stack starts with is replaced by Normal, so Game is pushed on top
		// of a known base.
		manager.removeLast();
		manager.addToStack(InputManager.Type.Normal);

		manager.addToStack(InputManager.Type.Game);
		// Only the toy, which is listed in buttonsToDisableLeft, is expected among the bar's
		// disabled buttons.
		Assert.Equal(new[] { toy.gameObject }, bar.disabledButtons.ToArray());
		Assert.True(hud.activeSelf);
		Assert.False(bar.enabled);

		// Popping Game is expected to undo all three of its changes.
		manager.removeLast();
		Assert.Empty(bar.disabledButtons);
		Assert.False(hud.activeSelf);
		Assert.True(bar.enabled);
	}
}
