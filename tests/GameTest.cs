using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets fresh PlayerPrefs, a fixed random seed, the scene as the start builds it, and
/// the log the game writes.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly TextWriter _console = Console.Out;
	protected readonly StringWriter log = new StringWriter();

	protected GameTest() : this(1920)
	{
	}

	protected GameTest(int screenHeight)
	{
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(7);
		Console.SetOut(log);
		Scene.Build(1080, screenHeight);
	}

	public void Dispose()
	{
		Console.SetOut(_console);
	}

	protected static GameEngine Game {
		get { return GameEngine.GetInstance(); }
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++) {
			Engine.Frame();
		}
	}

	protected static void FramesUntil(Func<bool> done)
	{
		for (int i = 0; i < 5000 && !done(); i++) {
			Engine.Frame();
		}
		Assert.True(done());
	}

	protected static GameCube Cube(int x, int y)
	{
		return Game._cubeData[x, y].GetComponent<GameCube>();
	}

	protected static void SetType(int x, int y, int type)
	{
		Cube(x, y).SetCubeType(type, false);
		Game._data[x, y] = type;
	}

	/// <summary>
	/// Diagonal stripes of five types: no run of three and no swap that makes one.
	/// </summary>
	protected static void SetStripedBoard()
	{
		for (int x = 0; x < 9; x++) {
			for (int y = 0; y < 9; y++) {
				SetType(x, y, (x + y) % 5 + 1);
			}
		}
	}

	/// <summary>
	/// Makes the first swap that matches, as a player would; false when the game takes none.
	/// </summary>
	protected static bool PlayOneMove()
	{
		for (int x = 0; x < 9; x++) {
			for (int y = 0; y < 9; y++) {
				if (Game.SwitchCubes(x, y, x, y + 1) || Game.SwitchCubes(x, y, x + 1, y)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Plays moves on a settled board until done.
	/// </summary>
	protected static void PlayUntil(Func<bool> done)
	{
		FramesUntil(() => {
			if (!Game.IsBoardSettled() || !PlayOneMove()) {
				Engine.Frame();
			}
			return done();
		});
	}

	protected static void PlayUntilResult()
	{
		PlayUntil(() => GameView.GetInstance().resultText != null);
	}
}
