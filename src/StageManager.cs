/*
 * Holds the state of the stage being played. LoadStage reads a stage through the shared StageData
 * and copies its mode, moves and background grid. The board code then reads the copy through the
 * code tests and rewrites it through the mud and blank setters, leaving StageData's grid
 * unchanged. Rescue credits and the case target are read from StageData at each call, so they
 * follow whichever stage StageData last loaded. Cells are indexed [x, y] with x as the row, 0 to
 * 8.
 */
using UnityEngine;

/// <summary>
/// The running stage: moves left, mode, and the background grid, which the board build and the
/// mud rules read and rewrite. Background codes are listed in Resources/Stages.txt.
/// </summary>
public class StageManager : MonoBehaviour {
	private const int BACKGROUND_PLAIN = 0;
	/// <summary>
	/// Mud levels under a fruit run from 39 (lowest) to 42 (highest), and DropMudLevel counts down
	/// along them.
	/// </summary>
	private const int BACKGROUND_MUD = 39;
	private const int BACKGROUND_MUD1 = 40;
	private const int BACKGROUND_MUD2 = 41;
	private const int BACKGROUND_MUD3 = 42;

	private static StageManager _instance;
	/// <summary>
	/// Set only by LoadStage; IsGatherEgg tests it for 3.
	/// </summary>
	private int _stageMode;
	private int _stageMoves;
	/// <summary>
	/// Starts all zero (plain), so the getters work before any stage is loaded; LoadStage replaces
	/// it with a clone.
	/// </summary>
	private int[,] _background = new int[StageData.BOARD_SIZE, StageData.BOARD_SIZE];

	void Awake(){
		_instance = this;
	}

	public static StageManager GetInstance(){
		return _instance;
	}

	/// <summary>
	/// When the stage is missing, it logs and returns false, and the mode, moves and grid of the
	/// previous stage stay as they were.
	/// </summary>
	public bool LoadStage(int stage){
		StageData data = StageData.GetInstance();
		if(!data.Load(stage)){
			Debug.Log("StageManager no stage " + stage);
			return false;
		}
		_stageMode = data.mode;
		_stageMoves = data.moves;
		// Clone gives a separate array, so DropMudLevel and the setters change this copy and not
		// StageData.background.
		_background = (int[,])data.background.Clone();
		return true;
	}

	/// <summary>
	/// The setter stores the value as given; GameTopBannerView.UpdateMoves must run again for the
	/// banner to show it.
	/// </summary>
	public int StageMoves{
		get{
			return _stageMoves;
		}
		set{ _stageMoves = value;}
	}

	public int StageMode{
		get{
			return _stageMode;
		}
	}

	public bool IsGatherEgg(){
		return _stageMode == 3;
	}

	/// <summary>
	/// Index 1 gives rescue1; any other index, 0 or 2 alike, gives rescue2.
	/// </summary>
	public int GetRescueCredit(int index){
		return index == 1 ? StageData.GetInstance().rescue1 : StageData.GetInstance().rescue2;
	}

	public int GetCaseTarget(){
		return StageData.GetInstance().caseTarget;
	}

	/// <summary>
	/// The first row that has a cell able to hold a fruit.
	/// </summary>
	public int GetToppestRow(){
		// Scans rows from the top and, within a row, from left to right; the first cell whose code
		// lies outside 1 to 6 ends the scan with its row. Example: if row 0 is all walls (1) and
		// row 1 has a plain cell (0), it returns 1.
		for(int x = 0; x < _background.GetLength(0); x++){
			for(int y = 0; y < _background.GetLength(1); y++){
				if(!BackgroundHoldsNoFruit(x, y)){
					return x;
				}
			}
		}
		// A grid where every code is 1 to 6 also gives 0, the same answer as when row 0 has a
		// usable cell.
		return 0;
	}

	/// <summary>
	/// Walls and the blank and mud cells without fruit (codes 1 to 6).
	/// </summary>
	public bool BackgroundHoldsNoFruit(int x, int y){
		// A range check: codes 1 to 6 are exactly the ones matched by BackgroundBlockWall through
		// BackgroundBlankNoFruitMud3, and code 0 and codes 7 and above count as able to hold
		// fruit.
		return _background[x, y] >= 1 && _background[x, y] <= 6;
	}

	public int GetBackground(int x, int y){
		return _background[x, y];
	}

	/// <summary>
	/// Mud under a fruit drops one level: mud3, mud2, mud1, mud, then plain.
	/// </summary>
	public void DropMudLevel(int x, int y){
		// Example: 42 becomes 41, 41 becomes 40, 40 becomes 39, and 39 becomes 0. Codes outside 39
		// to 42 are left alone, including the no-fruit mud codes 3 to 6 and the fruit-bug mud
		// codes 13 to 16.
		if(_background[x, y] == BACKGROUND_MUD){
			SetBackgroundBlank(x, y);
		}else if(_background[x, y] > BACKGROUND_MUD && _background[x, y] <= BACKGROUND_MUD3){
			_background[x, y]--;
		}
	}

	public void SetBackgroundBlank(int x, int y){
		_background[x, y] = BACKGROUND_PLAIN;
	}

	public void SetBackgroundMud(int x, int y){
		_background[x, y] = BACKGROUND_MUD;
	}

	public void SetBackgroundMud1(int x, int y){
		_background[x, y] = BACKGROUND_MUD1;
	}

	public void SetBackgroundMud2(int x, int y){
		_background[x, y] = BACKGROUND_MUD2;
	}

	public void SetBackgroundMud3(int x, int y){
		_background[x, y] = BACKGROUND_MUD3;
	}

	/// <summary>
	/// Each test below matches one exact code. The no-fruit mud codes 3 to 6 and the fruit-bug mud
	/// codes 13 to 16 are separate from the levels 39 to 42 that the mud setters and DropMudLevel
	/// use.
	/// </summary>
	public bool BackgroundBlockWall(int x, int y){
		return _background[x, y] == 1;
	}

	public bool BackgroundBlockBlankNoFruit(int x, int y){
		return _background[x, y] == 2;
	}

	public bool BackgroundBlankNoFruitMud(int x, int y){
		return _background[x, y] == 3;
	}

	public bool BackgroundBlankNoFruitMud1(int x, int y){
		return _background[x, y] == 4;
	}

	public bool BackgroundBlankNoFruitMud2(int x, int y){
		return _background[x, y] == 5;
	}

	public bool BackgroundBlankNoFruitMud3(int x, int y){
		return _background[x, y] == 6;
	}

	public bool BackgroundFlower1(int x, int y){
		return _background[x, y] == 7;
	}

	public bool BackgroundBlockEnemy1(int x, int y){
		return _background[x, y] == 8;
	}

	public bool BackgroundBlockEnemy2(int x, int y){
		return _background[x, y] == 9;
	}

	public bool BackgroundBlockEnemy3(int x, int y){
		return _background[x, y] == 10;
	}

	public bool BackgroundChainKey(int x, int y){
		return _background[x, y] == 11;
	}

	public bool BackgroundBlankFruitBug(int x, int y){
		return _background[x, y] == 12;
	}

	public bool BackgroundBlankFruitBugMud(int x, int y){
		return _background[x, y] == 13;
	}

	public bool BackgroundBlankFruitBugMud1(int x, int y){
		return _background[x, y] == 14;
	}

	public bool BackgroundBlankFruitBugMud2(int x, int y){
		return _background[x, y] == 15;
	}

	public bool BackgroundBlankFruitBugMud3(int x, int y){
		return _background[x, y] == 16;
	}

	public bool BackgroundBlockBlankTrappedFruit(int x, int y){
		return _background[x, y] == 17;
	}

	public bool BackgroundBlockTrappedInMudFruit(int x, int y){
		return _background[x, y] == 18;
	}

	public bool BackgroundBlockChain(int x, int y){
		return _background[x, y] == 19;
	}

	public bool BackgroundBlockDChain(int x, int y){
		return _background[x, y] == 20;
	}

	public bool BackgroundBlockTChain(int x, int y){
		return _background[x, y] == 21;
	}

	public bool BackgroundChainLock(int x, int y){
		return _background[x, y] == 22;
	}

	public bool BackgroundSpreadIce(int x, int y){
		return _background[x, y] == 23;
	}

	public bool BackgroundCaseJewelRed(int x, int y){
		return _background[x, y] == 24;
	}

	public bool BackgroundCaseJewelWhite(int x, int y){
		return _background[x, y] == 25;
	}

	public bool BackgroundCaseJewelBlue(int x, int y){
		return _background[x, y] == 26;
	}

	public bool BackgroundCaseJewelPurple(int x, int y){
		return _background[x, y] == 27;
	}

	public bool BackgroundCaseJewelGreen(int x, int y){
		return _background[x, y] == 28;
	}

	public bool BackgroundBlackHole1(int x, int y){
		return _background[x, y] == 29;
	}

	public bool BackgroundBlackHole2(int x, int y){
		return _background[x, y] == 30;
	}

	public bool BackgroundBlackHole3(int x, int y){
		return _background[x, y] == 31;
	}

	public bool BackgroundBlackHole4(int x, int y){
		return _background[x, y] == 32;
	}

	public bool BackgroundBlackHole5(int x, int y){
		return _background[x, y] == 33;
	}

	public bool BackgroundBlackHole6(int x, int y){
		return _background[x, y] == 34;
	}

	public bool BackgroundBlackHole7(int x, int y){
		return _background[x, y] == 35;
	}

	public bool BackgroundBlackHole8(int x, int y){
		return _background[x, y] == 36;
	}

	public bool BackgroundBlackHole9(int x, int y){
		return _background[x, y] == 37;
	}

	/// <summary>
	/// Code 38 is the last code with its own test; codes 39 to 42 are handled only through the mud
	/// constants above.
	/// </summary>
	public bool BackgroundWhiteMine1(int x, int y){
		return _background[x, y] == 38;
	}
}
