/*
 * Exercises two framework pieces: an automata whose states log in order, and the raw input chain.
 * In the chain, simulated touches fed through one InputGenerator reach the InputTest controller,
 * which writes each call it gets to the log that the tests read back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FrameworkTests : GameTest
{
	[Fact]
	public void J09_AutomataRunsItsStatesInOrderWhenItsObjectStarts()
	{
		Host.build(() => new GameObject("automata").AddComponent<testAutomata>());
		Host.frame();

		// Only log lines starting with "s" are kept, so other output cannot disturb the expected
		// order.
		Assert.Equal(new[] { "s1", "s2", "s3" }, lines().Where(l => l.StartsWith("s")).ToArray());
	}

	// The raw input chain: one generator, and the example controller that writes what reaches it; first frame run.
	static void inputChain()
	{
		Host.build(() =>
		{
			GameObject input = new GameObject("input");
			input.AddComponent<InputGeneratorChain>().generators = new[] { input.AddComponent<InputGenerator>() };
			new GameObject("controller").AddComponent<InputTest>().transform.parent = input.transform;
		});
		Host.frame();
	}

	[Fact]
	public void J08_TouchBecomesDragCallsOnTheInputController()
	{
		inputChain();
		// The finger moves 60 px and then 40 px, and each move is expected to log one Drag.
		Host.touch(0, TouchPhase.Began, new Vector2(100, 100));
		Host.frame();
		Host.touch(0, TouchPhase.Moved, new Vector2(160, 100));
		Host.frame();
		Host.touch(0, TouchPhase.Ended, new Vector2(200, 100));
		Host.frame();

		Assert.Equal(2, lines().Count(l => l == "Drag"));
	}

	[Fact]
	public void J08_TwoFingersPinchedTogetherAreAScale()
	{
		inputChain();
		Host.touch(0, TouchPhase.Began, new Vector2(200, 300));
		Host.touch(1, TouchPhase.Began, new Vector2(600, 300));
		Host.frame();
		// Eight steps of 20 px bring the fingers from 400 px apart to 80 px apart. At x = 160 they
		// are at 360 and 440.
		for (int x = 20; x <= 160; x += 20)
		{
			Host.touch(0, TouchPhase.Moved, new Vector2(200 + x, 300));
			Host.touch(1, TouchPhase.Moved, new Vector2(600 - x, 300));
			Host.frame();
		}

		Assert.Equal("Scale", lines().Last());
	}

	[Fact]
	public void J08_TwoTapsFarApartAreTwoSingleTaps()
	{
		inputChain();
		foreach (Vector2 p in new[] { new Vector2(100, 100), new Vector2(600, 400) })
		{
			Host.touch(0, TouchPhase.Began, p);
			Host.frame();
			Host.touch(0, TouchPhase.Ended, p);
			Host.frames(2);
		}
		// The 30 idle frames come before reading the log. The two taps, 500 px apart in x, are
		// expected as two separate PartialTouch lines.
		Host.frames(30);

		Assert.Equal(new[] { "PartialTouch 1 True", "PartialTouch 1 True" }, lines().Where(l => l.StartsWith("PartialTouch")).ToArray());
	}
}
