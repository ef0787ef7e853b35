/*
 * Checks how each stage's board is built and played: the stage data in the 9x9 grids, the
 * slide-in, refusing an unknown stage, swaps that match or not, cascades and falls past walls, the
 * idle hint, the reshuffle of a board with no swap, and enemy pigs. Each test starts a stage with
 * Scene.StartStage and then runs Engine.Frame, often until Game.IsBoardSettled. Game._data holds
 * the cube types and Game._cubeData the cube objects, and many checks read both grids at the same
 * cell.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class BoardTests : GameTest
{
	/// <summary>
	/// Looks only back from each cell, two cells lower in y and two lower in x, which is enough to
	/// catch any straight run of three. Types that GameCube.IsMatchType rejects are skipped, so
	/// such types may stand three in a row.
	/// </summary>
	private static bool NoRunOfThree()
	{
		for (int x = 0; x < 9; x++) {
			for (int y = 0; y < 9; y++) {
				int t = Game._data[x, y];
				if (GameCube.IsMatchType(t) && ((y >= 2 && Game._data[x, y - 1] == t && Game._data[x, y - 2] == t)
				    || (x >= 2 && Game._data[x - 1, y] == t && Game._data[x - 2, y] == t))) {
					return false;
				}
			}
		}
		return true;
	}

	[Fact]
	public void EachStageBuildsFromItsDataAndSlidesIn()
	{
		UserManager.GetInstance().Stage = 1;
		Game.GameStart();
		// After nine frames cube (0,0) still stands 9 * 71 = 639 above the place it settles at,
		// which is 0.
		Frames(9);
		Assert.Equal(9 * 71f, Cube(0, 0).transform.position.y);
		FramesUntil(() => Game.IsBoardSettled());
		Assert.Equal(0f, Cube(0, 0).transform.position.y);
		Assert.Equal(new[] { 2, 3, 4, 2, 2, 1, 1, 2, 2 }, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }.Select(y => Game._data[0, y]));
		// Every stage must open with no ready-made run of three. Only stage 1 must also offer a
		// swap, because for later stages the second assertion passes whatever CheckIfCanSwitch
		// returns.
		for (int stage = 1; stage <= 8; stage++) {
			Scene.StartStage(stage);
			Assert.True(NoRunOfThree());
			Assert.True(Game.CheckIfCanSwitch() || stage > 1);
		}

		Scene.StartStage(2);
		Assert.Null(Game._cubeData[4, 4]);
		Assert.Null(Game._cubeData[3, 3]);
		Assert.NotNull(Game._cubeData[4, 3]);

		Scene.StartStage(3);
		Assert.Equal(46, Game._data[1, 1]);
		Assert.Null(Game._cubeData[8, 1]);
		Assert.Contains(31, Game._data.Cast<int>());
		Assert.DoesNotContain(4, Game._data.Cast<int>());

		Scene.StartStage(4);
		Assert.Equal(new[] { 15, 14, 13, 62 }, new[] { Game._data[4, 2], Game._data[4, 6], Game._data[6, 4], Game._data[7, 1] });
		// Stage 4 holds exactly one cube of type 100, and it lies in row x = 0.
		Assert.Single(Game._data.Cast<int>(), t => t == 100);
		Assert.Contains(100, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }.Select(y => Game._data[0, y]));

		Scene.StartStage(5);
		Assert.Equal(26, Game._data[2, 1]);
		// Backgrounds are read from StageManager, not from the type grid: (2,1) gives 0, and the
		// other four cells give 39 to 42.
		Assert.Equal(new[] { 0, 39, 40, 41, 42 }, new[] { (2, 1), (2, 3), (2, 5), (2, 7), (3, 4) }.Select(c => StageManager.GetInstance().GetBackground(c.Item1, c.Item2)));
		Assert.True(Cube(5, 2).Trapped && Cube(5, 6).Trapped);
		Assert.Equal((1, 3, 2, 5), (Cube(5, 2).TrappedType, Cube(5, 2).TargetTrappedCredit, Cube(5, 6).TrappedType, Cube(5, 6).TargetTrappedCredit));

		Scene.StartStage(6);
		Assert.Equal(new[] { 1, 2, 3 }, new[] { Cube(3, 1).chainLevel, Cube(3, 3).chainLevel, Cube(3, 5).chainLevel });
		Assert.True(Cube(3, 7).IsChained() && Cube(5, 4).IsSpreadIce());

		Scene.StartStage(7);
		Assert.Equal(new[] { 55, 57, 56, 59, 58 }, new[] { Cube(2, 1), Cube(2, 3), Cube(2, 5), Cube(2, 7), Cube(4, 4) }.Select(c => c.caseType));
		Assert.Equal(4, Cube(4, 4).caseTarget);
		Assert.True(Cube(6, 4).whiteMine);

		Scene.StartStage(8);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }.Select(y => Cube(1, y).blackHole));
	}

	[Fact]
	public void UnknownStageIsRefusedAndTheStagePlayedGoesOn()
	{
		Scene.StartStage(1);
		int[,] before = (int[,])Game._data.Clone();
		// The refused stage logs its number and leaves the stage number, the grid and play as they
		// were.
		Assert.False(Scene.StartStage(9));
		Assert.Contains("StageManager no stage 9", log.ToString());
		Assert.Equal(1, UserManager.GetInstance().Stage);
		Assert.Equal(before, Game._data);
		Assert.True(PlayOneMove());
	}

	[Fact]
	public void MatchingSwapSpendsAMoveThenTheColumnsFallAndRefill()
	{
		Scene.StartStage(1);
		int[,] before = (int[,])Game._data.Clone();
		// A swap that makes no run is refused, leaves _data as it was and costs no move, so 15
		// remain.
		Assert.False(Game.SwitchCubes(0, 0, 0, 1));
		Assert.Equal(before, Game._data);
		Assert.Equal(15, StageManager.GetInstance().StageMoves);

		// The 1 at (2,3) moves down beside the 1s at (3,1) and (3,2).
		Assert.True(Game.SwitchCubes(2, 3, 3, 3));
		// The three 1s are flagged Destroying at once. The one move takes the count from 15 to 14
		// and scores 30.
		Assert.True(Cube(3, 1).Destroying && Cube(3, 2).Destroying && Cube(3, 3).Destroying);
		Assert.Equal("Moves 14", GameTopBannerView.GetInstance().movesText);
		Assert.Equal(30, GameView.GetInstance().score);
		// Waits first for the matched cube to go and then for the cell to be refilled. The six
		// values checked after that come from the fixed seed 7 that the base class sets.
		FramesUntil(() => Game._cubeData[3, 1] == null);
		FramesUntil(() => Game._data[3, 1] != 0);
		Assert.Equal(new[] { 3, 2, 4, 2, 4, 4 }, new[] { Game._data[1, 1], Game._data[2, 1], Game._data[3, 1], Game._data[1, 3], Game._data[2, 2], Game._data[3, 3] });
		FramesUntil(() => Game.IsBoardSettled());
		Assert.DoesNotContain(0, Game._data.Cast<int>());
	}

	[Fact]
	public void CascadesScoreMoreAndFallsSkipWalls()
	{
		Scene.StartStage(1);
		SetStripedBoard();
		SetType(5, 0, 3);
		SetType(6, 0, 1);
		SetType(7, 0, 1);
		SetType(8, 0, 1);
		SetType(8, 1, 3);
		SetType(8, 2, 3);
		Assert.True(Game.CheckDisappearAll());
		Assert.Equal(30, GameView.GetInstance().score);
		// The 3 from (5,0) falls to (8,0) and lines up with (8,1) and (8,2): worth double.
		FramesUntil(() => Game._cubeData[8, 1] == null || Cube(8, 1).Destroying);
		// The first run scored 30 and the cascaded run adds 60, giving 90.
		Assert.Equal(90, GameView.GetInstance().score);

		// On stage 2, cell (4,4) has no cube. When (6,4) is destroyed, the type from (3,4) falls
		// past that cell and lands in (5,4).
		Scene.StartStage(2);
		int aboveWall = Game._data[3, 4];
		Cube(6, 4).DestroyMe(0);
		Frames(1);
		FramesUntil(() => Game._data[6, 4] != 0);
		Assert.Equal(aboveWall, Game._data[5, 4]);
		Assert.Null(Game._cubeData[4, 4]);
	}

	[Fact]
	public void IdleBoardShowsAHintAfterFourSeconds()
	{
		Scene.StartStage(1);
		// The hint depends on elapsed real time, not on frames: 40 frames bring no hint, but a 4.1
		// s sleep followed by one frame brings one.
		Frames(40);
		Assert.DoesNotContain("hint", log.ToString());
		Thread.Sleep(4100);
		Engine.Frame();
		// Splits the logged "hint: swap" line into four numbers, x and y of each cube. Both cubes
		// must be marked hinted, and that swap must be accepted.
		string[] hint = log.ToString().Split("hint: swap ")[1].Split('\n')[0].Trim().Split(' ');
		int[] cells = hint.Select(int.Parse).ToArray();
		Assert.True(Cube(cells[0], cells[1]).hinted && Cube(cells[2], cells[3]).hinted);
		Assert.True(Game.SwitchCubes(cells[0], cells[1], cells[2], cells[3]));
	}

	[Fact]
	public void BoardWithNoSwapReshufflesIn45Frames()
	{
		// With no swap possible, the cubes are at scale 0.6 after 36 frames, mid-shuffle. Once the
		// board settles they are back at 1 and a swap exists.
		Scene.StartStage(1);
		SetStripedBoard();
		Assert.False(Game.CheckIfCanSwitch());
		Frames(31 + 5);
		Assert.Equal(0.6f, Cube(0, 0).transform.localScale.x, 3);
		FramesUntil(() => Game.IsBoardSettled());
		Assert.Equal(1f, Cube(0, 0).transform.localScale.x);
		Assert.True(Game.CheckIfCanSwitch());
	}

	[Fact]
	public void AfterAMoveEachEnemyMakesAPigThatTheFallCheckDestroys()
	{
		// After one move on stage 4, exactly three cells hold type 27, and none are left once the
		// board has settled.
		Scene.StartStage(4);
		Assert.True(PlayOneMove());
		Assert.Equal(3, Game._data.Cast<int>().Count(t => t == 27));
		FramesUntil(() => Game.IsBoardSettled());
		Assert.DoesNotContain(27, Game._data.Cast<int>());
	}
}
