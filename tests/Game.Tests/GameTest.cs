using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world, with its own persistent folder, and reads what the game logs.
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		Host.reset();
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", folder);
		Console.SetOut(log);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	protected string[] lines() { return log.ToString().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries); }
}
