using UnityEngine;

/// <summary>
/// One cube on the board. Types: 1 to 6 fruits, 31 egg, 100 diamond, 46 flower, 13/14/15 enemy,
/// 26 bug, 62 key, 27 pig. Power: 0 none, 1 row, 2 column, 5 super bomb.
/// </summary>
public class GameCube : MonoBehaviour {
	public const int POWER_NONE = 0;
	public const int POWER_ROW = 1;
	public const int POWER_COLUM = 2;
	public const int POWER_SUPER_BOMB = 5;
	private const float MOVE_STEP = 12f;
	private const float FALL_CLEAR_STEP = 20f;
	private const int JUMP_FRAMES = 12;

	private int _type;
	private int _power;
	private int _x;
	private int _y;
	private bool _moving;
	private int _moveSpeed;
	private bool _destroying;
	private int _destroyDelay;
	private bool _fallClear;
	private int _jumpFrame;

	// Recorded by the board build; IsChained and IsSpreadIce read the chains and the ice.
	public int chainLevel;
	public bool chainLock;
	public bool spreadIce;
	public int spreadIceStep;
	public int caseType;
	public int caseTarget;
	public int blackHole;
	public bool whiteMine;
	public bool hinted;

	public bool Trapped { get; set; }
	public int TrappedType { get; set; }
	public int TrappedCredit { get; set; }
	public int TargetTrappedCredit { get; set; }

	/// <summary>
	/// A marked cube is removed in its own Update once its delay is spent, because callers loop
	/// over the board's cube list.
	/// </summary>
	void Update () {
		if(_destroying){
			if(_destroyDelay-- <= 0){
				GameEngine.GetInstance().RemoveCube(this);
			}
			return;
		}
		Vector3 pos = transform.localPosition;
		if(_moving){
			Vector3 target = GameEngine.GetInstance().GetCubePosition(_x, _y);
			float step = MOVE_STEP * _moveSpeed;
			transform.localPosition = new Vector3(StepTo(pos.x, target.x, step), StepTo(pos.y, target.y, step), pos.z);
			if(transform.localPosition.x == target.x && transform.localPosition.y == target.y){
				_moving = false;
				GameEngine.GetInstance().CheckSettled();
			}
		}
		if(_fallClear){
			transform.localPosition = new Vector3(pos.x, pos.y - FALL_CLEAR_STEP, pos.z);
		}
		if(_jumpFrame > 0){
			_jumpFrame--;
			transform.localPosition = new Vector3(pos.x, pos.y + (_jumpFrame >= JUMP_FRAMES / 2 ? 4 : -4), pos.z);
		}
	}

	private static float StepTo(float from, float to, float step){
		if(Mathf.Abs(to - from) <= step){
			return to;
		}
		return from < to ? from + step : from - step;
	}

	public void SetGameCoordinate(int x, int y){
		_x = x;
		_y = y;
	}

	public int GetCOX(){
		return _x;
	}

	public int GetCOY(){
		return _y;
	}

	/// <summary>
	/// Moves the cube to its board cell, speed times MOVE_STEP a frame.
	/// </summary>
	public void StartMove(int speed){
		_moveSpeed = speed;
		_moving = true;
	}

	public bool Moving{
		get{
			return _moving;
		}
	}

	public void SetCubeType(int type, bool showEffect){
		_type = type;
	}

	public int GetCubeType(){
		return _type;
	}

	public int PowerType{
		get{
			return _power;
		}
		set{ _power = value;}
	}

	public void DestroyMe(int delay){
		if(_destroying){
			return;
		}
		_destroying = true;
		_destroyDelay = delay;
	}

	public bool Destroying{
		get{
			return _destroying;
		}
	}

	public bool IsPowerCube(){
		return _power != POWER_NONE;
	}

	public bool IsPowerSuperBomb(){
		return _power == POWER_SUPER_BOMB;
	}

	/// <summary>
	/// Fruits and eggs match with their own type; every other cube never matches.
	/// </summary>
	public static bool IsMatchType(int type){
		return (type >= 1 && type <= 6) || type == 31;
	}

	public bool IsDiamondCube(){
		return _type == 100;
	}

	public bool IsEnemyCube(){
		return _type == 13 || _type == 14 || _type == 15;
	}

	public bool IsBugCube(){
		return _type == 26;
	}

	public bool IsPigCube(){
		return _type == 27;
	}

	public bool IsFlowerCube(){
		return _type == 46;
	}

	public bool IsEggCube(){
		return _type == 31;
	}

	public bool IsKey(){
		return _type == 62;
	}

	public bool IsChained(){
		return chainLevel > 0 || chainLock;
	}

	public bool IsSpreadIce(){
		return spreadIce;
	}

	public void EnableChain1(){
		chainLevel = 1;
	}

	public void EnableChain2(bool showEffect){
		chainLevel = 2;
	}

	public void EnableChain3(){
		chainLevel = 3;
	}

	public void EnableChainLock(){
		chainLock = true;
	}

	public void EnableSpreadIce(int step){
		spreadIce = true;
		spreadIceStep = step;
	}

	public void EnableCase(int type, int target){
		caseType = type;
		caseTarget = target;
	}

	public void EnableBlackHole(int number){
		blackHole = number;
	}

	public void EnableWhiteMine1(){
		whiteMine = true;
	}

	/// <summary>
	/// Hands this cube's power on to a random plain fruit in the window.
	/// </summary>
	public void FruitPowerFlyToRandomFruit(){
		int x, y;
		GameObject target = GameEngine.GetInstance().GetARandomFruitForPig(out x, out y);
		if(target == null){
			return;
		}
		(target.GetComponent(typeof(GameCube)) as GameCube).PowerType = _power;
		_power = POWER_NONE;
	}

	/// <summary>
	/// The cube drops off the board when a time stage is cleared.
	/// </summary>
	public void FallClear(){
		_fallClear = true;
	}

	/// <summary>
	/// A short hop up and back down when a stage is lost.
	/// </summary>
	public void SniffStageJump(){
		_jumpFrame = JUMP_FRAMES;
	}
}
