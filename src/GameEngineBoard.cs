/*
 * Keeps the match-three board as two grids kept in step: _cubeData holds the cube objects and
 * _data their types, while allCubes lists every live cube. GameStart loads a stage, resets every
 * flag and enters state 1; the board counts as settled only once gameInitFinished is set, after
 * which GamePostInit slides it into view. A SwitchCubes touch swaps two cells and runs
 * CheckDisappearAll, which marks runs for delayed removal. Each removed cube goes through
 * RemoveCube, CheckFruitsMoving drops cubes and queues births, and CheckSettled re-checks matches
 * after each settled fall until CheckStageResult decides the stage.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The board half of GameEngine: its state, the stage start, matching, falling, births, swaps,
/// powers, the stage result and purchases. Rows x run from 0 at the top, columns y from the left.
/// </summary>
public partial class GameEngine : MonoBehaviour {
	// Also the egg mode: the lose screen waits this many rows after the last row jumps.
	private const int GAME_BACKGROUND_SPLASH_GAP = 3;
	private const int GAME_CLEAR_FRAME_COUNTS = 180;
	private const int INTERSTITIAL_GAP_FRAMES = 6;
	private const float SPEED_FACTOR_ACC = 1f;
	/// <summary>
	/// GameCube checks its delay before decrementing, so with 6 a matched cube is removed on its
	/// seventh Update after being marked.
	/// </summary>
	private const int MATCH_DESTROY_DELAY = 6;
	/// <summary>
	/// Same value GameCube.IsPigCube tests for.
	/// </summary>
	private const int PIG_TYPE = 27;

	public GameObject cubePrefab;
	public GameObject splashTimeBulletPrefab;
	public float tileHeight = 71;
	public float shakeAmt = 6;
	/// <summary>
	/// Board size by default; GameStart resets row and colum from the loaded stage's background.
	/// </summary>
	public int row = StageData.BOARD_SIZE;
	public int colum = StageData.BOARD_SIZE;
	public GameObject[,] _cubeData = new GameObject[StageData.BOARD_SIZE, StageData.BOARD_SIZE];
	/// <summary>
	/// Both grids are indexed [x, y]; an empty cell holds null and 0. Every move must update both,
	/// since matching reads _data and removal reads _cubeData.
	/// </summary>
	public int[,] _data = new int[StageData.BOARD_SIZE, StageData.BOARD_SIZE];
	public int timeLimit;
	public bool timeMode;

	private static GameEngine _instance;
	private GameObject _gamePanel;
	private GameObject _powerPanel;
	/// <summary>
	/// Membership here is the test that a cube is still on the board, so RemoveCube ignores a cube
	/// it has already handled.
	/// </summary>
	private ArrayList allCubes = new ArrayList();
	/// <summary>
	/// One column index per cell waiting for a new cube; the board is not settled while any remain.
	/// </summary>
	private Queue birthQueue = new Queue();
	private int birthQueueIndex;
	/// <summary>
	/// Cells whose mud has already dropped during the current move; SwitchCubes resets them, so
	/// each cell drops at most once per move.
	/// </summary>
	private bool[,] _backgroundBlockFlags = new bool[StageData.BOARD_SIZE, StageData.BOARD_SIZE];
	private int _state;
	private bool destroyCubeCurrentFrameFlag;
	/// <summary>
	/// Set by CheckFruitsMoving so that CheckSettled acts once per fall rather than on every
	/// landing.
	/// </summary>
	private bool _settlePending;

	private bool _gamePlaying;
	private bool _gamePause;
	private bool _gamePendingV;
	private bool gameInitFinished;
	private DateTime _gameStartTime;
	private DateTime lastMatchTime;
	private int _gameInitFrameIndex;
	private int _gameInitIndexX;
	private int _gameInitIndexY;
	/// <summary>
	/// First row in play. Matching, falls, births and swaps only use rows from here down, and
	/// DestoryCubesAboveRow clears the rows above.
	/// </summary>
	private int _currentWindowStartRow;
	private bool _viewWindowSlipping;
	private float viewWindowSpeed;
	private Vector3 _orignalPosition;
	private bool _shaking;
	private int shakeFrameIndex;
	private Vector3 _shakeOrigPosition;
	private bool _pendingCheckIfCanSwitch;
	private int _pendingCheckFrameIndex;
	private bool _checkTraningPending;
	private int _checkTraningPendingFrameIndex;
	private bool _gameReinitFlaging;
	private int _gameReinitFrameIndex;
	private bool _superPowerFlag;
	private int _superPowerFrameIndex;
	private int _superBombTargetCubeType;
	private int _superBombTargetPowerType;
	private bool _pendingCheckFruitsMoveFlag;
	private int _pendingCheckFruitsFrameIndex;
	private bool _splashTime;
	private int _splashTimeIndex;
	/// <summary>
	/// Cascade multiplier: SwitchCubes sets it to 1 and each settled fall adds one.
	/// </summary>
	private int scoreFactor = 1;
	private bool _timeBonus;
	private int _timeFrameIndex;
	private int _timeBonusFrameGap = 3;
	private int _timeBonusValue;
	private int _timeBonusStep = 1;
	private bool _gameClear;
	private int _gameClearIndex;
	private bool _pendingGameLose;
	private bool _pendingGameVictory;
	private int _pendingFrameCount;
	private int _nextDiamondPos;
	private int _currentDiamondNum;
	private GameObject _trappedFruit1;
	private GameObject _trappedFruit2;
	private int _trappedFruit1Type;
	private int _trappedFruit2Type;

	// Fixed opening layouts: no run of three, at least one swap.
	private int[,] stage1 = new int[,]{
		{2, 3, 4, 2, 2, 1, 1, 2, 2},
		{5, 2, 4, 1, 4, 4, 5, 2, 4},
		{1, 4, 2, 1, 3, 5, 4, 4, 1},
		{3, 1, 1, 4, 5, 4, 1, 1, 3},
		{2, 1, 4, 5, 2, 5, 2, 5, 1},
		{5, 4, 2, 2, 5, 4, 5, 4, 3},
		{5, 3, 4, 2, 2, 5, 1, 5, 3},
		{3, 4, 5, 5, 2, 3, 2, 3, 5},
		{3, 5, 1, 5, 5, 2, 3, 2, 1}
	};
	private int[,] stage11 = new int[,]{
		{2, 1, 3, 3, 4, 1, 2, 4, 2},
		{4, 4, 5, 1, 2, 2, 3, 4, 3},
		{4, 2, 2, 3, 3, 1, 2, 1, 2},
		{2, 4, 3, 2, 5, 5, 3, 2, 5},
		{4, 1, 5, 1, 1, 4, 3, 2, 4},
		{1, 4, 4, 2, 2, 1, 5, 3, 3},
		{5, 5, 3, 1, 5, 5, 1, 2, 4},
		{2, 1, 1, 4, 4, 2, 1, 3, 2},
		{4, 4, 5, 4, 4, 2, 2, 4, 4}
	};
	private int[,] stage21 = new int[,]{
		{4, 1, 4, 3, 3, 1, 2, 4, 1},
		{3, 5, 5, 2, 4, 3, 4, 5, 1},
		{4, 3, 3, 1, 3, 1, 3, 5, 5},
		{2, 5, 1, 3, 2, 4, 4, 2, 4},
		{5, 3, 5, 3, 1, 4, 5, 4, 2},
		{1, 2, 2, 4, 3, 2, 4, 3, 4},
		{4, 2, 5, 5, 3, 3, 1, 1, 4},
		{2, 5, 5, 4, 2, 4, 4, 3, 3},
		{4, 5, 2, 1, 3, 1, 3, 4, 4}
	};
	private int[,] stage61 = new int[,]{
		{3, 1, 5, 4, 1, 5, 3, 3, 5},
		{1, 3, 4, 1, 5, 4, 5, 2, 1},
		{2, 3, 5, 4, 3, 5, 3, 2, 1},
		{3, 5, 2, 1, 4, 4, 5, 5, 3},
		{5, 5, 4, 1, 2, 1, 5, 2, 1},
		{4, 1, 1, 5, 5, 2, 2, 4, 5},
		{2, 4, 2, 2, 5, 3, 2, 1, 4},
		{3, 2, 2, 3, 4, 2, 1, 4, 4},
		{1, 5, 5, 4, 5, 2, 3, 5, 3}
	};
	private int[,] stage71 = new int[,]{
		{4, 4, 5, 2, 2, 3, 4, 1, 5},
		{4, 5, 3, 2, 5, 5, 4, 4, 2},
		{3, 5, 2, 1, 3, 4, 5, 5, 4},
		{2, 2, 5, 3, 1, 3, 2, 5, 3},
		{3, 5, 3, 3, 4, 3, 1, 4, 1},
		{4, 4, 1, 1, 2, 1, 5, 2, 3},
		{1, 4, 3, 5, 1, 1, 4, 3, 5},
		{3, 3, 5, 2, 3, 4, 2, 2, 5},
		{3, 1, 3, 4, 4, 2, 4, 4, 1}
	};
	private int[,] stage101 = new int[,]{
		{1, 3, 3, 2, 3, 5, 4, 4, 2},
		{5, 3, 2, 4, 1, 2, 4, 2, 4},
		{3, 2, 4, 4, 2, 1, 3, 3, 4},
		{3, 4, 1, 1, 4, 1, 2, 4, 2},
		{1, 2, 4, 1, 5, 5, 1, 4, 1},
		{2, 4, 5, 2, 2, 3, 5, 1, 2},
		{4, 3, 4, 5, 1, 5, 5, 3, 3},
		{3, 5, 4, 2, 2, 3, 1, 1, 5},
		{4, 1, 2, 3, 5, 4, 3, 5, 2}
	};
	private int[,] stage151 = new int[,]{
		{3, 5, 2, 2, 1, 5, 4, 2, 2},
		{1, 1, 4, 1, 1, 5, 5, 1, 4},
		{2, 2, 5, 1, 4, 3, 4, 1, 5},
		{5, 3, 4, 3, 3, 5, 5, 2, 2},
		{2, 1, 3, 3, 2, 5, 4, 5, 3},
		{5, 2, 2, 1, 4, 2, 3, 4, 1},
		{4, 1, 3, 3, 4, 2, 5, 1, 5},
		{3, 3, 1, 5, 2, 5, 3, 4, 3},
		{4, 5, 1, 5, 1, 3, 4, 2, 1}
	};
	private int[,] stage201 = new int[,]{
		{4, 3, 1, 1, 3, 5, 1, 3, 5},
		{5, 2, 3, 2, 2, 1, 3, 1, 3},
		{5, 3, 1, 3, 5, 1, 4, 5, 2},
		{3, 2, 1, 4, 1, 5, 2, 5, 3},
		{2, 4, 3, 1, 3, 3, 5, 4, 3},
		{5, 1, 4, 1, 2, 4, 1, 4, 5},
		{1, 2, 3, 4, 3, 2, 4, 5, 2},
		{3, 1, 5, 2, 2, 3, 3, 5, 4},
		{5, 1, 3, 2, 5, 5, 4, 2, 2}
	};
	private int[,] stage251 = new int[,]{
		{2, 3, 4, 5, 5, 4, 4, 5, 3},
		{1, 4, 2, 5, 4, 1, 4, 5, 2},
		{5, 1, 5, 2, 4, 1, 1, 3, 3},
		{5, 1, 5, 5, 3, 3, 4, 3, 3},
		{4, 3, 4, 2, 2, 5, 1, 4, 5},
		{1, 3, 2, 4, 3, 3, 2, 3, 5},
		{5, 1, 3, 2, 5, 1, 4, 4, 2},
		{2, 1, 3, 2, 2, 3, 4, 5, 1},
		{2, 5, 4, 3, 4, 4, 3, 1, 4}
	};

	/// <summary>
	/// Cubes are parented to GamePanel, so moving the panel moves the whole board;
	/// HavePowerSplashing counts the children of PowerPanel.
	/// </summary>
	void Awake(){
		_instance = this;
		_gamePanel = new GameObject("GamePanel");
		_gamePanel.transform.parent = transform;
		_powerPanel = new GameObject("PowerPanel");
		_powerPanel.transform.parent = transform;
	}

	public static GameEngine GetInstance(){
		return _instance;
	}

	/// <summary>
	/// Loads UserManager.Stage, clears any old board and starts the cell-by-cell build; returns
	/// false, leaving the board as it was, when Stages.txt has no such stage.
	/// </summary>
	public bool GameStart(){
		// Fails before any state changes, so the current board survives a bad stage number;
		// Scene.StartStage relies on this to restore the old stage.
		if(!StageManager.GetInstance().LoadStage(UserManager.GetInstance().Stage)){
			return false;
		}
		// Old cubes go before the grids are replaced, because the new arrays take the loaded
		// stage's dimensions.
		foreach(GameObject obj in allCubes){
			Destroy(obj);
		}
		allCubes.Clear();
		birthQueue.Clear();
		StageData data = StageData.GetInstance();
		row = data.background.GetLength(0);
		colum = data.background.GetLength(1);
		_cubeData = new GameObject[row, colum];
		_data = new int[row, colum];
		ResetBackgroundBlockFlags();
		timeMode = data.mode == 2;
		timeLimit = data.time;
		_currentWindowStartRow = 0;
		_gamePlaying = _gamePause = _gamePendingV = gameInitFinished = false;
		_splashTime = _timeBonus = _gameClear = _pendingGameLose = _pendingGameVictory = false;
		_shaking = _pendingCheckIfCanSwitch = _checkTraningPending = _gameReinitFlaging = false;
		_superPowerFlag = _viewWindowSlipping = _pendingCheckFruitsMoveFlag = _settlePending = false;
		scoreFactor = 1;
		_trappedFruit1 = _trappedFruit2 = null;
		_currentDiamondNum = 0;
		int toppestRow = StageManager.GetInstance().GetToppestRow();
		// Needs at least one column in that row that can hold fruit, or this loop does not end.
		do{
			_nextDiamondPos = UnityEngine.Random.Range(0, colum);
		}while(StageManager.GetInstance().BackgroundHoldsNoFruit(toppestRow, _nextDiamondPos));
		_gameInitIndexX = _gameInitIndexY = _gameInitFrameIndex = 0;
		GameView.GetInstance().score = 0;
		// IsBoardSettled stays false from here until gameInitFinished is set again.
		ToState(1);
		return true;
	}

	private bool InState(int state){
		return _state == state;
	}

	private void ToState(int state){
		_state = state;
	}

	/// <summary>
	/// Puts the built board one board height above its window and starts the slide down.
	/// </summary>
	private void GamePostInit(){
		// Starts the panel at row times tileHeight up; 9 rows of 71 give 639.
		SetViewWindowByY(row * tileHeight);
		viewWindowSpeed = 100;
		_viewWindowSlipping = true;
		_gamePlaying = true;
		_gameStartTime = DateTime.Now;
		lastMatchTime = DateTime.Now;
	}

	private void SetViewWindowByY(float y){
		Vector3 pos = _gamePanel.transform.localPosition;
		_gamePanel.transform.localPosition = new Vector3(pos.x, y, pos.z);
	}

	public Vector3 GetCubePosition(int x, int y){
		// Rows run downward and columns to the right: cell (2, 3) sits at (213, -142) with
		// tileHeight 71.
		return new Vector3(y * tileHeight, -x * tileHeight, 0);
	}

	/// <summary>
	/// A random fruit type that makes no run of three with the cells left of and above it. On egg
	/// stages eggs take the place of fruit 4.
	/// </summary>
	private int GenerateRandomType(int x, int y){
		int type;
		do{
			// The upper bound of Range is exclusive, so with 5 types this draws 1 to 5.
			type = UnityEngine.Random.Range(1, StageData.GetInstance().GetCubeTypeCount() + 1);
			if(type == 4 && StageManager.GetInstance().IsGatherEgg()){
				type = 31;
			}
		}while((y >= 2 && _data[x, y - 1] == type && _data[x, y - 2] == type) ||
		       (x >= 2 && _data[x - 1, y] == type && _data[x - 2, y] == type));
		return type;
	}

	private void NotifyCubeBirth(GameObject cube, int type, int x, int y){
		_cubeData[x, y] = cube;
		_data[x, y] = type;
	}

	private GameCube CubeAt(int x, int y){
		// Null for an empty cell; callers that use the result unchecked rely on the cell holding a
		// cube.
		return _cubeData[x, y] == null ? null : _cubeData[x, y].GetComponent(typeof(GameCube)) as GameCube;
	}

	/// <summary>
	/// Stops at the first cube that passes; false on an empty board.
	/// </summary>
	private bool AnyCube(Predicate<GameCube> test){
		foreach(GameObject obj in allCubes){
			if(test(obj.GetComponent(typeof(GameCube)) as GameCube)){
				return true;
			}
		}
		return false;
	}

	private bool HaveMovingCubes(){
		return AnyCube(cube => cube.Moving);
	}

	private bool DestroyingCubes{
		get{
			return AnyCube(cube => cube.Destroying);
		}
	}

	private bool HavePigs(){
		return AnyCube(cube => cube.IsPigCube());
	}

	private void DestoryAllPigs(){
		foreach(GameObject obj in allCubes){
			GameCube cube = obj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPigCube()){
				cube.DestroyMe(0);
			}
		}
	}

	/// <summary>
	/// The board is in place and nothing moves, waits to be removed, born, dropped, blown or
	/// reshuffled.
	/// </summary>
	public bool IsBoardSettled(){
		// Any moving cube, cube waiting for removal or queued birth keeps this false. SwitchCubes
		// then refuses touches and CheckSettled waits for the last landing.
		return gameInitFinished && !HaveMovingCubes() && !DestroyingCubes && birthQueue.Count == 0 && !_pendingCheckFruitsMoveFlag
			&& !_superPowerFlag && !_gameReinitFlaging && !_viewWindowSlipping;
	}

	private void SwapData(int x1, int y1, int x2, int y2){
		int type = _data[x1, y1];
		_data[x1, y1] = _data[x2, y2];
		_data[x2, y2] = type;
	}

	/// <summary>
	/// Counts the cell plus equal neighbours on both sides along (dx, dy), stopping at the edge or
	/// the first different type. In a row reading 2 2 2 5, the first cell gives 3.
	/// </summary>
	private int RunLength(int x, int y, int dx, int dy){
		int length = 1;
		for(int side = -1; side <= 1; side += 2){
			for(int i = 1; x + side * dx * i >= 0 && x + side * dx * i < row && y + side * dy * i >= 0 && y + side * dy * i < colum
			    && _data[x + side * dx * i, y + side * dy * i] == _data[x, y]; i++){
				length++;
			}
		}
		return length;
	}

	private bool MatchAt(int x, int y){
		// Only fruits and eggs count, so empty cells (0) never match even when they line up.
		return GameCube.IsMatchType(_data[x, y]) && (RunLength(x, y, 0, 1) >= 3 || RunLength(x, y, 1, 0) >= 3);
	}

	/// <summary>
	/// Finds two neighbours whose swap would match, or would set off a super bomb.
	/// </summary>
	private bool FindSwitch(out int x1, out int y1, out int x2, out int y2){
		// For each cell it tries the right neighbour (down 0), then the cell below (down 1).
		for(x1 = _currentWindowStartRow; x1 < row; x1++){
			for(y1 = 0; y1 < colum; y1++){
				for(int down = 0; down <= 1; down++){
					x2 = x1 + down;
					y2 = y1 + 1 - down;
					// Skips pairs that run off the board or hold an empty cell.
					if(x2 >= row || y2 >= colum || _cubeData[x1, y1] == null || _cubeData[x2, y2] == null){
						continue;
					}
					if(CubeAt(x1, y1).IsPowerSuperBomb() || CubeAt(x2, y2).IsPowerSuperBomb()){
						return true;
					}
					// Swaps only the type grid, tests both cells and swaps back, so the board is
					// unchanged whatever the answer.
					SwapData(x1, y1, x2, y2);
					bool match = MatchAt(x1, y1) || MatchAt(x2, y2);
					SwapData(x1, y1, x2, y2);
					if(match){
						return true;
					}
				}
			}
		}
		// Zeros when no swap exists.
		x1 = y1 = x2 = y2 = 0;
		return false;
	}

	public bool CheckIfCanSwitch(){
		int x1, y1, x2, y2;
		return FindSwitch(out x1, out y1, out x2, out y2);
	}

	private void ClearHints(){
		foreach(GameObject obj in allCubes){
			(obj.GetComponent(typeof(GameCube)) as GameCube).hinted = false;
		}
	}

	/// <summary>
	/// Old hints are cleared first so only one pair is ever marked; with no swap, nothing is marked
	/// and the answer is false.
	/// </summary>
	private bool ShowHintEx(){
		int x1, y1, x2, y2;
		ClearHints();
		if(!FindSwitch(out x1, out y1, out x2, out y2)){
			return false;
		}
		CubeAt(x1, y1).hinted = true;
		CubeAt(x2, y2).hinted = true;
		Debug.Log("GameEngine hint: swap " + x1 + " " + y1 + " " + x2 + " " + y2);
		return true;
	}

	/// <summary>
	/// Only raises the reshuffle flag; the board stays unsettled until that flag clears.
	/// </summary>
	private void GameReinit(){
		_gameReinitFlaging = true;
		_gameReinitFrameIndex = 0;
	}

	/// <summary>
	/// Redraws every plain fruit and egg, row by row, so the redrawn cells make no run of three.
	/// </summary>
	private void ReinitCubesTypes(){
		for(int x = _currentWindowStartRow; x < row; x++){
			for(int y = 0; y < colum; y++){
				GameCube cube = CubeAt(x, y);
				if(cube == null || cube.IsPowerCube() || !GameCube.IsMatchType(cube.GetCubeType())){
					continue;
				}
				_data[x, y] = 0;
				_data[x, y] = GenerateRandomType(x, y);
				cube.SetCubeType(_data[x, y], false);
			}
		}
	}

	private void SetAllCubesScale(float scale){
		foreach(GameObject obj in allCubes){
			obj.transform.localScale = new Vector3(scale, scale, 1);
		}
	}

	private int MatchTypeAt(int x, int y){
		GameCube cube = CubeAt(x, y);
		// Empty or already-dying cells read as 0, so cubes waiting out their removal delay cannot
		// join a new run.
		return cube == null || cube.Destroying ? 0 : _data[x, y];
	}

	/// <summary>
	/// Marks the runs of three or more along one line; a run of four keeps its first plain cube as
	/// a power cube (the line's power), five as a super bomb.
	/// </summary>
	private void MarkRuns(int x, int y, int dx, int dy, int length, int power, bool[,] marks, ArrayList keepers){
		// start is the first cell of the current run. When the type changes or the line ends at i,
		// the run covers start to i - 1. For types 3 3 3 3 1 with length 5, i reaches 4, marks
		// cells 0 to 3 as a run of four with a keeper, and sets start to 4. The run of one closes
		// at i 5.
		int start = 0;
		for(int i = 1; i <= length; i++){
			int type = MatchTypeAt(x + dx * start, y + dy * start);
			// At i equal to length the line has ended, so the last run closes without reading past
			// it.
			if(i < length && MatchTypeAt(x + dx * i, y + dy * i) == type){
				continue;
			}
			if(i - start >= 3 && GameCube.IsMatchType(type)){
				int[] keeper = null;
				for(int k = start; k < i; k++){
					marks[x + dx * k, y + dy * k] = true;
					// The keeper is the first non-power cube in the run; a run made only of power
					// cubes keeps none.
					if(keeper == null && i - start >= 4 && !CubeAt(x + dx * k, y + dy * k).IsPowerCube()){
						keeper = new int[]{x + dx * k, y + dy * k, i - start >= 5 ? GameCube.POWER_SUPER_BOMB : power};
					}
				}
				if(keeper != null){
					keepers.Add(keeper);
				}
			}
			start = i;
		}
	}

	/// <summary>
	/// Destroys every run of three or more equal fruits or eggs, leaves the power cubes and scores
	/// 10 a cube times scoreFactor. Answers whether anything matched.
	/// </summary>
	public bool CheckDisappearAll(){
		bool[,] marks = new bool[row, colum];
		ArrayList keepers = new ArrayList();
		for(int x = _currentWindowStartRow; x < row; x++){
			// Rows pass POWER_ROW for a run of four.
			MarkRuns(x, 0, 0, 1, colum, GameCube.POWER_ROW, marks, keepers);
		}
		for(int y = 0; y < colum; y++){
			// Columns start at the window row, with length row minus that row, and pass
			// POWER_COLUM.
			MarkRuns(_currentWindowStartRow, y, 1, 0, row - _currentWindowStartRow, GameCube.POWER_COLUM, marks, keepers);
		}
		// Keepers are unmarked only after both passes, so a cell in both a row and a column run
		// survives. The column power, recorded last, is the one it keeps.
		foreach(int[] keeper in keepers){
			marks[keeper[0], keeper[1]] = false;
			CubeAt(keeper[0], keeper[1]).PowerType = keeper[2];
		}
		int count = 0;
		for(int x = _currentWindowStartRow; x < row; x++){
			for(int y = 0; y < colum; y++){
				if(marks[x, y]){
					// The cube stays in both grids during its delay; RemoveCube clears the cell.
					CubeAt(x, y).DestroyMe(MATCH_DESTROY_DELAY);
					count++;
				}
			}
		}
		if(count == 0){
			return false;
		}
		// A swap that clears 3 scores 30. A first cascade of 3, with scoreFactor then 2, scores
		// 60.
		GameView.GetInstance().AddScore(10 * count * scoreFactor);
		return true;
	}

	private void DestroyCubeAt(int x, int y){
		GameCube cube = CubeAt(x, y);
		if(cube != null){
			cube.DestroyMe(0);
		}
	}

	/// <summary>
	/// Marks every cube in row xCo with no delay. Cubes already marked keep their delay because
	/// DestroyMe ignores them. Any power cube hit fires in turn when removed, so powers chain.
	/// </summary>
	public void InvokeRowPowerAt(int xCo, int yCo){
		for(int y = 0; y < colum; y++){
			DestroyCubeAt(xCo, y);
		}
	}

	public void InvokeColumPowerAt(int xCo, int yCo){
		// Only rows from the window start down are hit.
		for(int x = _currentWindowStartRow; x < row; x++){
			DestroyCubeAt(x, yCo);
		}
	}

	/// <summary>
	/// Takes a marked cube off the board: its power goes off, the mud under it drops a level once
	/// per cell, and the fall check starts.
	/// </summary>
	public void RemoveCube(GameCube cube){
		GameObject obj = cube.gameObject;
		// A cube handled once already, or cleared by DestoryCubesAboveRow, is no longer listed and
		// is ignored.
		if(!allCubes.Contains(obj)){
			return;
		}
		int x = cube.GetCOX();
		int y = cube.GetCOY();
		allCubes.Remove(obj);
		// The cell is emptied before the powers fire, so the row or column sweep passes over this
		// cube instead of marking it again.
		_cubeData[x, y] = null;
		_data[x, y] = 0;
		// The flag limits the mud drop to once per cell until SwitchCubes resets the flags.
		if(!_backgroundBlockFlags[x, y]){
			_backgroundBlockFlags[x, y] = true;
			StageManager.GetInstance().DropMudLevel(x, y);
		}
		if(!DestoryCubeCurrentFrameFlag){
			DestoryCubeCurrentFrameFlag = true;
			MusicManager.GetInstance().PlaySE(2, 100, 1);
		}
		if(cube.PowerType == GameCube.POWER_ROW){
			InvokeRowPowerAt(x, y);
		}else if(cube.PowerType == GameCube.POWER_COLUM){
			InvokeColumPowerAt(x, y);
		}else if(cube.IsPowerSuperBomb()){
			// A bomb that is not swapped acts as if swapped with a random fruit type.
			_superBombTargetCubeType = UnityEngine.Random.Range(1, StageData.GetInstance().GetCubeTypeCount() + 1);
			_superBombTargetPowerType = 0;
			_superPowerFlag = true;
			_superPowerFrameIndex = 0;
		}
		_pendingCheckFruitsMoveFlag = true;
		_pendingCheckFruitsFrameIndex = 0;
		Destroy(obj);
	}

	private void ResetBackgroundBlockFlags(){
		_backgroundBlockFlags = new bool[row, colum];
	}

	private bool HavePowerSplashing(){
		// True while any power effect object remains under PowerPanel.
		return _powerPanel.transform.childCount > 0;
	}

	private void GetARandomFruit(out int xCo, out int yCo){
		GetARandomFruitForPig(out xCo, out yCo);
	}

	/// <summary>
	/// Destroys cubes directly, without RemoveCube: no power, mud drop, sound or fall check
	/// follows.
	/// </summary>
	private void DestoryCubesAboveRow(){
		for(int x = 0; x < _currentWindowStartRow; x++){
			for(int y = 0; y < colum; y++){
				if(_cubeData[x, y] != null){
					allCubes.Remove(_cubeData[x, y]);
					Destroy(_cubeData[x, y]);
					_cubeData[x, y] = null;
					_data[x, y] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Queues one column index per empty cell that can hold fruit; a column with two gaps is queued
	/// twice, one birth each.
	/// </summary>
	private void CheckEmptyCubeAll(){
		for(int y = 0; y < colum; y++){
			for(int x = _currentWindowStartRow; x < row; x++){
				if(_cubeData[x, y] == null && !StageManager.GetInstance().BackgroundHoldsNoFruit(x, y)){
					birthQueue.Enqueue(y);
				}
			}
		}
	}

	private void PlaceCube(int x, int y){
		GameCube cube = CubeAt(x, y);
		cube.SetGameCoordinate(x, y);
		cube.StartMove(1);
	}

	/// <summary>
	/// In each column the cubes drop to the lowest free cells that can hold fruit, past walls and
	/// blanks; a birth is queued for every cell left empty.
	/// </summary>
	private void CheckFruitsMoving(){
		for(int y = 0; y < colum; y++){
			// cells lists the fruit-holding rows of the column from the bottom up, and free counts
			// those already filled. Say rows 8 to 4 are: 8 empty, 7 a wall, 6 cube A, 5 empty, 4
			// cube B. Then cells is 8, 6, 5, 4; A moves to 8 and B to 6, leaving 5 and 4 for
			// births. Since free never passes the cube's own index in cells, cubes only move down.
			ArrayList cells = new ArrayList();
			for(int x = row - 1; x >= _currentWindowStartRow; x--){
				if(!StageManager.GetInstance().BackgroundHoldsNoFruit(x, y)){
					cells.Add(x);
				}
			}
			int free = 0;
			foreach(int x in cells){
				if(_cubeData[x, y] == null){
					continue;
				}
				int to = (int)cells[free++];
				if(to != x){
					// The source is cleared after copying so a later cube can land there.
					_cubeData[to, y] = _cubeData[x, y];
					_data[to, y] = _data[x, y];
					_cubeData[x, y] = null;
					_data[x, y] = 0;
					PlaceCube(to, y);
				}
			}
		}
		CheckEmptyCubeAll();
		// Arms CheckSettled, which acts when the last moving cube lands.
		_settlePending = true;
	}

	/// <summary>
	/// Makes a cube above the column; it falls to the lowest empty cell there.
	/// </summary>
	private void birthOneCubeDo(int y){
		// Searches from the bottom, so after a fall the lowest gap in the column fills first; with
		// no gap, nothing is made.
		for(int x = row - 1; x >= _currentWindowStartRow; x--){
			if(_cubeData[x, y] != null || StageManager.GetInstance().BackgroundHoldsNoFruit(x, y)){
				continue;
			}
			int type = GenerateRandomType(x, y);
			GameObject newCube = (GameObject)Instantiate(cubePrefab);
			newCube.transform.parent = _gamePanel.transform;
			newCube.transform.localScale = new Vector3(1, 1, 1);
			// Starts one row above the window so the cube is seen falling in.
			newCube.transform.localPosition = GetCubePosition(_currentWindowStartRow - 1, y);
			GameCube script = newCube.GetComponent(typeof(GameCube)) as GameCube;
			script.SetCubeType(type, false);
			allCubes.Add(newCube);
			// Recorded in both grids before moving, so the next birth for this column finds the
			// next gap up.
			NotifyCubeBirth(newCube, type, x, y);
			PlaceCube(x, y);
			return;
		}
	}

	/// <summary>
	/// Called when a cube lands. Once the board has settled after a fall, matches are checked
	/// again, each cascade worth one more scoreFactor; with none left, the stage result.
	/// </summary>
	public void CheckSettled(){
		// GameCube calls this on every landing; only the one that finds the board settled after a
		// fall goes on.
		if(!_settlePending || !IsBoardSettled()){
			return;
		}
		_settlePending = false;
		// The first settle after a swap makes scoreFactor 2, the next 3, and so on.
		scoreFactor++;
		if(!CheckDisappearAll()){
			CheckStageResult();
		}
	}

	private void CheckStageResult(){
		if(!_gamePlaying){
			return;
		}
		// In time mode the unused whole seconds become _timeBonusValue; with moves left a
		// splash-time bonus runs first; otherwise victory waits. A loss here needs move mode with
		// no moves left.
		int moves = StageManager.GetInstance().StageMoves;
		if(GameView.GetInstance().score >= StageData.GetInstance().target){
			_gamePlaying = false;
			_gamePendingV = true;
			if(timeMode){
				// With a 60-second limit and 45.5 s gone: (60000 - 45500) / 1000 is 14.5,
				// truncated to 14.
				_timeBonusValue = (int)((timeLimit * 1000 - DateTime.Now.Subtract(_gameStartTime).TotalMilliseconds) / 1000);
				_gameClear = true;
				_gameClearIndex = 0;
			}else if(moves > 0){
				_splashTime = true;
				_splashTimeIndex = 0;
			}else{
				_pendingGameVictory = true;
				_pendingFrameCount = 0;
			}
		}else if(!timeMode && moves <= 0){
			GameLose();
		}
	}

	public void GameLose(){
		// With play stopped, CheckStageResult and SwitchCubes ignore further calls.
		_gamePlaying = false;
		_pendingGameLose = true;
		_pendingFrameCount = 0;
	}

	public void GamePause(){
		_gamePause = true;
	}

	public void GameResume(){
		_gamePause = false;
	}

	/// <summary>
	/// Swaps both grids and each cube's coordinates but not its position; PlaceCube starts the
	/// visible move. Calling it twice restores the cells.
	/// </summary>
	private void SwapCells(int x1, int y1, int x2, int y2){
		GameObject first = _cubeData[x1, y1];
		_cubeData[x1, y1] = _cubeData[x2, y2];
		_cubeData[x2, y2] = first;
		SwapData(x1, y1, x2, y2);
		CubeAt(x1, y1).SetGameCoordinate(x1, y1);
		CubeAt(x2, y2).SetGameCoordinate(x2, y2);
	}

	/// <summary>
	/// The touch: swaps two neighbours on a settled board. A swap that matches, or moves a super
	/// bomb, costs a move; one that does not is undone and answers false.
	/// </summary>
	public bool SwitchCubes(int x1, int y1, int x2, int y2){
		// The cells must be orthogonal neighbours inside the window and both hold cubes:
		// (3,4)-(3,5) passes, while (3,4)-(4,5) has distance 2 and fails.
		if(!_gamePlaying || _gamePause || !IsBoardSettled()
		   || Math.Abs(x1 - x2) + Math.Abs(y1 - y2) != 1
		   || Math.Min(x1, x2) < _currentWindowStartRow || Math.Max(x1, x2) >= row
		   || Math.Min(y1, y2) < 0 || Math.Max(y1, y2) >= colum
		   || _cubeData[x1, y1] == null || _cubeData[x2, y2] == null){
			return false;
		}
		GameCube cube1 = CubeAt(x1, y1);
		GameCube cube2 = CubeAt(x2, y2);
		// Swapped first because CheckDisappearAll reads the new layout.
		SwapCells(x1, y1, x2, y2);
		scoreFactor = 1;
		ClearHints();
		// The bomb takes the other cube's type and power as its target, and every bomb in the pair
		// is removed at once with no delay.
		if(cube1.IsPowerSuperBomb() || cube2.IsPowerSuperBomb()){
			GameCube other = cube1.IsPowerSuperBomb() ? cube2 : cube1;
			_superBombTargetCubeType = other.GetCubeType();
			_superBombTargetPowerType = other.PowerType;
			foreach(GameCube cube in new GameCube[]{cube1, cube2}){
				if(cube.IsPowerSuperBomb()){
					cube.PowerType = GameCube.POWER_NONE;
					cube.DestroyMe(0);
				}
			}
			_shakeOrigPosition = _gamePanel.transform.localPosition;
			_shaking = true;
			shakeFrameIndex = 0;
			GameObject effect = new GameObject("SuperPower");
			effect.transform.parent = _gamePanel.transform;
			Destroy(effect, 0.5f);
			_superPowerFlag = true;
			_superPowerFrameIndex = 0;
		}else if(!CheckDisappearAll()){
			// With no match the cells swap back, no move is spent, and the cubes never moved on
			// screen because PlaceCube has not run.
			SwapCells(x1, y1, x2, y2);
			return false;
		}
		PlaceCube(x1, y1);
		PlaceCube(x2, y2);
		// Every accepted swap costs one move, super bomb swaps included.
		StageManager.GetInstance().StageMoves--;
		GameTopBannerView.GetInstance().UpdateMoves();
		// Lets each cell's mud drop again during this move's removals.
		ResetBackgroundBlockFlags();
		lastMatchTime = DateTime.Now;
		if(UserManager.GetInstance().Stage == 1){
			_checkTraningPending = true;
			_checkTraningPendingFrameIndex = 0;
		}
		// Each enemy turns one plain fruit into a pig; the fall check destroys the pigs.
		foreach(GameObject obj in allCubes){
			if(!(obj.GetComponent(typeof(GameCube)) as GameCube).IsEnemyCube()){
				continue;
			}
			int x, y;
			// A null result leaves this enemy with no effect.
			GameObject fruit = GetARandomFruitForPig(out x, out y);
			if(fruit != null){
				(fruit.GetComponent(typeof(GameCube)) as GameCube).SetCubeType(PIG_TYPE, true);
				// _data must agree so matching and the pig checks see the pig.
				_data[x, y] = PIG_TYPE;
			}
		}
		return true;
	}

	/// <summary>
	/// Credits a product code from the store: corns, ads off, or more time.
	/// </summary>
	public void PurchaseCorns(string code){
		// Cleared first, whatever the code.
		IAPConnection.GetInstance().Purchasing = false;
		if(code.Equals("IADRemove") || code.Equals("FULL")){
			AdBannerManager.GetInstance().DisableAd();
		}else if(code.Equals("2MIN") || code.Equals("5MIN")){
			// 2MIN adds 120 seconds and 5MIN 300; a paused game resumes.
			timeLimit += code.Equals("2MIN") ? 120 : 300;
			if(_gamePause){
				GameResume();
			}
		}else if(code.Equals("FAIL")){
			MessageWindow.GetInstance().ShowWarning("The purchase did not go through.");
		}else{
			// Any other code is a count followed by one character: a code such as 500X credits
			// 500. A count that is not a number throws FormatException.
			UserManager.GetInstance().AddCorns(int.Parse(code.Substring(0, code.Length - 1)));
		}
	}
}
