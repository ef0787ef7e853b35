/*
 * Checks what a long match leaves behind and how a stage ends. A run of four leaves a row power
 * and a run of five leaves a super bomb. A stage can be won with moves left or with the last move,
 * lost by spending the moves or the time, and stage 1 shows a training tip after a move. Results
 * are read from GameView.resultText and MessageWindow.messageText, while PlayUntil and FramesUntil
 * run the frames.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class ResultTests : GameTest
{
	/// <summary>
	/// On a striped stage-1 board, lines up that many 1s from (8,0) and matches them.
	/// </summary>
	private static void MatchOnesAlongRowEight(int length)
	{
		Scene.StartStage(1);
		SetStripedBoard();
		for (int y = 0; y < length; y++) {
			SetType(8, y, 1);
		}
		Assert.True(Game.CheckDisappearAll());
	}

	[Fact]
	public void AFourRunLeavesARowPowerWhoseBlastClearsTheRow()
	{
		MatchOnesAlongRowEight(4);
		Assert.Equal(GameCube.POWER_ROW, Cube(8, 0).PowerType);
		// The cube at (8,0) stays on as the row power instead of being destroyed with the rest of
		// its run.
		Assert.False(Cube(8, 0).Destroying);
		FramesUntil(() => Game.IsBoardSettled());

		// A new run of three 1s at (6,0) to (8,0) takes in the power cube, so its blast reaches
		// all of row 8.
		SetType(5, 0, 2);
		SetType(6, 0, 1);
		SetType(7, 0, 1);
		Assert.True(Game.CheckDisappearAll());
		FramesUntil(() => Game._cubeData[8, 0] == null);
		// One more frame, so that every cube in row 8 is gone or flagged Destroying before the
		// check.
		Frames(1);
		Assert.All(Enumerable.Range(0, 9), y => Assert.True(Game._cubeData[8, y] == null || Cube(8, y).Destroying));
	}

	[Fact]
	public void ASwappedSuperBombClearsTheOtherCubesType()
	{
		MatchOnesAlongRowEight(5);
		Assert.True(Cube(8, 0).IsPowerSuperBomb());
		FramesUntil(() => Game.IsBoardSettled());

		int target = Game._data[7, 0];
		Assert.True(Game.SwitchCubes(8, 0, 7, 0));
		// Swapping the super bomb costs a move: 15 go down to 14.
		Assert.Equal(14, StageManager.GetInstance().StageMoves);
		// Waits for the log line that names the type taken from (7,0) as the bomb's target.
		FramesUntil(() => log.ToString().Contains("_superBombTargetCubeType = " + target));
		Assert.All(Enumerable.Range(0, 81), i => Assert.True(Game._data[i / 9, i % 9] != target || Cube(i / 9, i % 9).Destroying));
		FramesUntil(() => Game.IsBoardSettled());
	}

	[Fact]
	public void WinningWithMovesLeftEndsWithTheBonusClearThenVictory()
	{
		Scene.StartStage(1);
		PlayUntilResult();
		Assert.StartsWith("Stage 1 clear!", GameView.GetInstance().resultText);
		Assert.Equal(0, StageManager.GetInstance().StageMoves);
		// The bonus clear uses up the moves left, so they end at 0 and the score passes 300 +
		// 2000.
		Assert.True(GameView.GetInstance().score >= 300 + 2000);
		Assert.Contains("Unity Ads video shown", log.ToString());
	}

	[Fact]
	public void WinningWithTheLastMoveIsVictoryWithoutBonus()
	{
		Scene.StartStage(1);
		// With one move left and 290 points, the winning move is the last one, so no bonus follows
		// and the score stays under 2000.
		StageManager.GetInstance().StageMoves = 1;
		GameView.GetInstance().score = 290;
		PlayUntilResult();
		Assert.StartsWith("Stage 1 clear!", GameView.GetInstance().resultText);
		Assert.True(GameView.GetInstance().score < 2000);
	}

	[Fact]
	public void SpendingAllMovesShortOfTheTargetMakesTheRowsJumpThenLoses()
	{
		Scene.StartStage(3);
		PlayUntil(() => StageManager.GetInstance().StageMoves == 0);
		FramesUntil(() => Game.IsBoardSettled());
		Assert.Null(GameView.GetInstance().resultText);
		// The loss comes only after the rows jump, that is after cube (0,2) rises above 0.
		FramesUntil(() => Cube(0, 2).transform.localPosition.y > 0);
		FramesUntil(() => GameView.GetInstance().resultText != null);
		Assert.StartsWith("Stage 3 failed.", GameView.GetInstance().resultText);
	}

	[Fact]
	public void TimeStageWonDropsItsCubesAndPaysACornASecondLeft()
	{
		Scene.StartStage(2);
		DateTime start = DateTime.Now;
		PlayUntilResult();
		// Seconds left on the 10-second clock, with the time used rounded up. The corns paid must
		// lie between that and 10.
		int secondsLeft = 10 - (int)Math.Ceiling(DateTime.Now.Subtract(start).TotalSeconds);
		Assert.StartsWith("Stage 2 clear!", GameView.GetInstance().resultText);
		Assert.InRange(UserManager.GetInstance().Corns, secondsLeft, 10);
		// After the win the cubes drop below -9 * 71.
		Assert.True(Cube(0, 1).transform.localPosition.y < -9 * 71);
	}

	[Fact]
	public void TimeStageRunOutShowsTheFailureThenLoses()
	{
		Scene.StartStage(2);
		// Sleeping past the 10 seconds and then one frame shows "Time is up!" but no result yet.
		// The failure result follows 13 frames later.
		Thread.Sleep(10100);
		Engine.Frame();
		Assert.Equal("Time is up!", MessageWindow.GetInstance().messageText);
		Assert.Null(GameView.GetInstance().resultText);
		Frames(13);
		Assert.StartsWith("Stage 2 failed.", GameView.GetInstance().resultText);
	}

	[Fact]
	public void AMoveOnStageOneShowsTheNextTrainingTip()
	{
		Scene.StartStage(1);
		Assert.True(PlayOneMove());
		FramesUntil(() => MessageWindow.GetInstance().messageText != null);
		Assert.StartsWith("Swap two fruits", MessageWindow.GetInstance().messageText);
	}
}
