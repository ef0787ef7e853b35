/*
 * Drives the match board frame by frame. Update runs a fixed sequence of frame-counted phases:
 * panel shake, a delayed no-move check, the training step, the reshuffle animation, the super bomb
 * sweep, view-window scrolling and a delayed fruit fall. It then enters one branch of an
 * end-of-stage chain (splash time, time bonus, game clear, pending lose or victory, pause, or the
 * live timer and hint check). Last come the row-by-row board fill in state 1 and one queued cube
 * birth per frame. These phases share flags and frame counters that other code raises and this
 * code consumes. Every branch of the chain except live play returns early, which skips the fill
 * and the birth queue for that frame.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;

public partial class GameEngine : MonoBehaviour {
	/// <summary>
	/// Wraps destroyCubeCurrentFrameFlag; Update sets it back to false early in every frame, so a
	/// true value only describes the current frame.
	/// </summary>
	public bool DestoryCubeCurrentFrameFlag{
		get{
			return destroyCubeCurrentFrameFlag;
		}
		set{ destroyCubeCurrentFrameFlag = value;}
	}
	
	/// <summary>
	/// Walks every entry of allCubes without stopping at the first hit, and reports whether any
	/// GameCube answers IsPowerCube.
	/// </summary>
	private bool HavePowerFruits(){
		bool foundPowerCube = false;
		GameCube checkCube;
		foreach(GameObject obj in allCubes){
			checkCube = obj.GetComponent(typeof(GameCube)) as GameCube;
			if(checkCube.IsPowerCube()){
				foundPowerCube = true;
			}
		}
		return foundPowerCube;
	}
	
	/// <summary>
	/// Same scan as HavePowerFruits, but it also detonates each power cube with DestroyMe(0); the
	/// splash-time branch reads a false result as the sign that no power cubes remain.
	/// </summary>
	private bool InvokeAllPowerFruits(){
		bool foundPowerCube = false;
		GameCube checkCube;
		foreach(GameObject obj in allCubes){
			checkCube = obj.GetComponent(typeof(GameCube)) as GameCube;
			if(checkCube.IsPowerCube()){
				foundPowerCube = true;
				checkCube.DestroyMe(0);
			}
		}
		return foundPowerCube;
	}

	void Update () {
		if(_shaking){
			shakeFrameIndex ++;
			// Every jitter offset is measured from _shakeOrigPosition rather than from the current
			// position, so offsets never accumulate; past 12 frames the panel snaps back to that
			// exact origin.
			if(shakeFrameIndex > 12){
				_gamePanel.transform.localPosition = _shakeOrigPosition;
				_shaking = false;
			}else{
				_gamePanel.transform.localPosition = new Vector3(_shakeOrigPosition.x + UnityEngine.Random.Range(-shakeAmt, shakeAmt),
				                                                _shakeOrigPosition.y + UnityEngine.Random.Range(-shakeAmt, shakeAmt),
				                                                _shakeOrigPosition.z);
			}
		}
		//Normal case
		DestoryCubeCurrentFrameFlag = false;
		//first check whether user can switch at all.
		if(_pendingCheckIfCanSwitch){
			// The check runs once, on the 31st frame after the flag is raised (the window-slide
			// finish resets the counter to 0), and reshuffles the board when no valid swap exists.
			_pendingCheckFrameIndex ++;
			if(_pendingCheckFrameIndex > 30){
				_pendingCheckIfCanSwitch = false;
				if(!CheckIfCanSwitch()){
					GameReinit (); 
				}
			}
		}
		// The counter only advances on frames with no moving cubes, so the training step fires
		// after 7 still frames, which need not be consecutive.
		if(_checkTraningPending && !HaveMovingCubes()){
			_checkTraningPendingFrameIndex ++;
			if(_checkTraningPendingFrameIndex > 6){
				_checkTraningPending = false;
				MessageWindow.GetInstance().CheckNextTrainingStep();
			}
		}
		// Reshuffle timeline: frames 1–14 shrink to 1 - i/15 (i=5 gives about 0.667), frame 15
		// reassigns types, frames 16–29 grow by (i-15)/15 (i=20 gives 0.333), frames 30–44 leave
		// the scale at 14/15, and frame 45 snaps it to 1 and ends the animation.
		if(_gameReinitFlaging){
			_gameReinitFrameIndex ++;
			if(_gameReinitFrameIndex < 15){
				SetAllCubesScale(1.0f - _gameReinitFrameIndex * 1.0f / 15);
			}else if(_gameReinitFrameIndex == 15){
				ReinitCubesTypes();
			}else if(_gameReinitFrameIndex < 30){
				SetAllCubesScale((_gameReinitFrameIndex - 15) * 1.0f / 15);
			}else{
				if(_gameReinitFrameIndex >= 45){
					SetAllCubesScale(1.0f);
					_gameReinitFlaging = false;
					// When CheckDisappearAll returns true the no-move check is skipped for this
					// pass; otherwise a board with no possible swap is reshuffled again at once.
					if(CheckDisappearAll()){
						
					}else{
						if(!CheckIfCanSwitch()){
							Debug.Log("There is no swich you can do. Should restart this game!!! again");
							GameReinit();
						}
					}
					// Restarting lastMatchTime keeps the 4-second hint timer in the live-play
					// branch from firing right after a reshuffle.
					lastMatchTime = DateTime.Now;
				}
			}
		}
		if(_superPowerFlag){
			// The sweep waits until the panel no longer has a direct child named "SuperPower",
			// then for 6 more frames (counter above 5), and clears the flag after a single pass.
			if(_gamePanel.transform.FindChild("SuperPower")==null){
				_superPowerFrameIndex ++;
				if(_superPowerFrameIndex > 5){
					Debug.Log("_superBombTargetCubeType = " + _superBombTargetCubeType);
					foreach(GameObject obj in allCubes){
						GameCube cube = obj.GetComponent(typeof(GameCube)) as GameCube;
						// Destroys every cube of the target type, except super bombs themselves,
						// whose row (GetCOX) is at or past the window's start row; when the target
						// power type is 5, every other cube is destroyed as well.
						if (cube != null && !cube.IsPowerSuperBomb() && cube.GetCubeType () == _superBombTargetCubeType
						    && cube.GetCOX() >= _currentWindowStartRow) {
							//WILD CARD here!
							cube.DestroyMe (0);
						} else if (_superBombTargetPowerType == 5) {
							cube.DestroyMe(0);
						}
					}
					_superPowerFlag = false;
				}
			}
		}
		if(_viewWindowSlipping){
			// Target y is -startRow * tileHeight; with a start row of 3 and a tileHeight of 80
			// that is -240. The per-frame step is speed times deltaTime, so speed is in units per
			// second.
			float validY = - _currentWindowStartRow * tileHeight;
			float moveV = viewWindowSpeed * Time.deltaTime;
			// Within 150 units of the target the speed drops by 2 per frame down to a floor of
			// 100; farther away it rises by 2 per frame up to a cap of 240.
			if(Mathf.Abs(_gamePanel.transform.localPosition.y - validY) <= 150){
				viewWindowSpeed -= 2;
				if(viewWindowSpeed < 100){
					viewWindowSpeed = 100;
				}
			}else{
				viewWindowSpeed += 2;
				if(viewWindowSpeed > 240){
					viewWindowSpeed = 240;
				}
			}
			// Arrival is declared when the remaining distance fits within this frame's step, and
			// the position snaps exactly to the target so it cannot overshoot.
			if(Mathf.Abs(_gamePanel.transform.localPosition.y - validY) <= moveV){
				SetViewWindowByY(validY);
				_viewWindowSlipping = false;
				if(!gameInitFinished){
					gameInitFinished = true;
					lastMatchTime = DateTime.Now;
				}
				
				// The window covers 9 rows, which matches the start..start+8 range used in
				// GetARandomFruitForPig, so the board's row count is moved to just below it.
				row = _currentWindowStartRow + 9;
				
				//destroy all cubes which is not in window.
				DestoryCubesAboveRow();
				CheckEmptyCubeAll();
				_orignalPosition = _gamePanel.transform.localPosition;
				//do banner text again.
				GameTopBannerView.GetInstance().UpdateTargetObj();
				CheckDisappearAll();
				if(!CheckIfCanSwitch()){
					Debug.Log("There is no swich you can do. Should restart this game!!! windowslider");
					GameReinit();
				}
				// Besides the immediate swap check above, a second check is scheduled for 30
				// frames later, after the post-scroll matches have had time to settle.
				_pendingCheckIfCanSwitch = true;
				_pendingCheckFrameIndex = 0;
				lastMatchTime = DateTime.Now;
			}else{
				if(_gamePanel.transform.localPosition.y < validY){
					// C# % keeps the sign of the dividend, so a negative y gives a remainder in
					// (-tileHeight, 0]. This test catches the step in which the remainder crosses
					// -70. With tileHeight 80, y=-150 gives -70, and a step of 5 gives -145 % 80 =
					// -65, so (int)(-150/80) = -1 is passed on (the cast truncates toward zero).
					if(_gamePanel.transform.localPosition.y % tileHeight <= -70){
						if((_gamePanel.transform.localPosition.y + moveV) % tileHeight > -70){
							CheckPowerFruitFlyAgain((int)(_gamePanel.transform.localPosition.y / tileHeight));
						}
					}
					SetViewWindowByY(_gamePanel.transform.localPosition.y + moveV);
				}else{
					SetViewWindowByY(_gamePanel.transform.localPosition.y - moveV);
				}
			}
		}
		
		if(_pendingCheckFruitsMoveFlag){
			_pendingCheckFruitsFrameIndex ++;
			
			// Phase 15 of every 30-frame cycle removes pigs, if any exist, before the fall check
			// at phase 0.
			if((_pendingCheckFruitsFrameIndex % 30) == 15){
				if(HavePigs()){
					DestoryAllPigs();
				}
			}
			
			if((_pendingCheckFruitsFrameIndex % 30) == 0){
				//also, we should wait for all pending cubes to be destoryed.
				if(!DestroyingCubes && !HaveMovingCubes()){
					CheckFruitsMoving(); //if there are some fruits can move to its bottom, move them.
					
					//become dead
					_pendingCheckFruitsMoveFlag = false;
				}else{
					//reset frameindex, because all cubes are destroying, 
					//we will check this flag again when there will be no destroying cubes left.
					_pendingCheckFruitsFrameIndex = 1;	
				}
			}
		}
		// _splashTimeIndex rises on every frame, but work is only attempted on multiples of 100.
		// If the board is busy on such a frame, the next attempt waits another 100 frames.
		if (_splashTime) {
			//if there is no moving cubes, we will destory all power fruits in 1000 / 60 * 100
			if (_splashTimeIndex % 100 == 0 
			    && !HaveMovingCubes ()
			    && !HavePowerSplashing ()) {
				scoreFactor = 1;
				
				// Remaining power cubes are detonated first; bullets are only fired on a pass that
				// finds none.
				if (!InvokeAllPowerFruits ()) {
					int counter = 0;
					// Moves at or below 0 end the stage once the board is still. From 1 to 4
					// moves, all are spent as bullets. Above 4, Random.Range(2, 5) spends 2, 3 or
					// 4. For example, 7 moves loses 3, leaving 4, which the next pass spends in
					// full before the victory pass.
					if(StageManager.GetInstance().StageMoves <=0){
						if(!HaveMovingCubes()){
							_splashTime = false;
							GameView.GetInstance().StageVictory();
						}
					}else if (StageManager.GetInstance().StageMoves <= 4) {
						ResetBackgroundBlockFlags();
						counter = StageManager.GetInstance().StageMoves;
						// The post-decrement test runs the body exactly counter times; with 3, it
						// runs for the values 3, 2 and 1.
						while (counter -- > 0) {
							int x, y;
							GetARandomFruit (out x, out y);
							
							GameObject newBullet = (GameObject)Instantiate (splashTimeBulletPrefab);
							newBullet.transform.parent = _powerPanel.transform;
							newBullet.transform.localScale = new Vector3 (1, 1, 1);
							// Each bullet starts at the banner's world position, shifted along z
							// by SPEED_FACTOR_ACC, and flies toward a random fruit cell; every
							// bullet adds 2000 to the score.
							newBullet.transform.position = new Vector3 (GameTopBannerView.GetInstance ().transform.position.x,
							                                           GameTopBannerView.GetInstance ().transform.position.y,
							                                           GameTopBannerView.GetInstance ().transform.position.z - SPEED_FACTOR_ACC);
							newBullet.name = "powerTag";
							SplashTimeBulletScript script = newBullet.GetComponent (typeof(SplashTimeBulletScript)) as SplashTimeBulletScript;
							script.SetTarget (x, y);
							MusicManager.GetInstance().PlaySE(8, 100, 3);
							GameView.GetInstance().AddScore(2000);
						}
						// Moves are set to 0 here, so the next pass with no power cubes takes the
						// victory branch.
						StageManager.GetInstance().StageMoves = 0;
						GameTopBannerView.GetInstance().UpdateMoves ();
					} else {
						ResetBackgroundBlockFlags();
						counter = UnityEngine.Random.Range(2, 5);
						StageManager.GetInstance().StageMoves -= counter;
						GameTopBannerView.GetInstance().UpdateMoves();
						while (counter -- > 0) {
							int x, y;
							GetARandomFruit (out x, out y);
							
							GameObject newBullet = (GameObject)Instantiate (splashTimeBulletPrefab);
							newBullet.transform.parent = _powerPanel.transform;
							newBullet.transform.localScale = new Vector3 (1, 1, 1);
							newBullet.transform.position = new Vector3 (GameTopBannerView.GetInstance ().transform.position.x,
							                                           GameTopBannerView.GetInstance ().transform.position.y,
							                                           GameTopBannerView.GetInstance ().transform.position.z - SPEED_FACTOR_ACC);
							SplashTimeBulletScript script = newBullet.GetComponent (typeof(SplashTimeBulletScript)) as SplashTimeBulletScript;
							script.SetTarget (x, y);
							MusicManager.GetInstance().PlaySE(8, 100, 3);
							GameView.GetInstance().AddScore(2000);
						}
					}
				}
			}
			_splashTimeIndex++;
			// The early return keeps the clock, the board fill and the birth queue idle for the
			// whole splash phase.
			return;
			
		} else {
			if (_timeBonus) {
				_timeFrameIndex++;
				// On every _timeBonusFrameGap-th frame the clock is redrawn as if (timeLimit -
				// _timeBonusValue) seconds had elapsed, and the value drops by one. With timeLimit
				// 60 and 20 left, the clock shows 40000 ms used.
				if(_timeFrameIndex%_timeBonusFrameGap==0){
					if(_timeBonusValue > 0){
						GameClock.GetInstance().UpdateTimeEx(timeLimit * 1000 - _timeBonusValue*1000, timeLimit);
						// Every _timeBonusStep-th value awards one corn; the sound plays only when
						// the frame count is also a multiple of INTERSTITIAL_GAP_FRAMES.
						if(_timeBonusValue % _timeBonusStep == 0)
						{
							if(_timeFrameIndex%INTERSTITIAL_GAP_FRAMES==0){
								MusicManager.GetInstance().PlaySE(18, 100, 2);
							}
							//get corns while swiping the clock.
							UserManager.GetInstance().AddCorns(1);
						}
						_timeBonusValue--;
					}else{
						_timeBonus = false;
						GameView.GetInstance().NotifyGameClearFinish();
					}
				}
				return;
			} else if (_gameClear) {
				// One cube drops every 2 frames: cube k in allCubes falls on frame 2k. Indexes
				// past the end of the list are skipped until the frame limit is reached.
				if(_gameClearIndex % 2 == 0){
					//fall every 2 frames!
					if(_gameClearIndex/2 < allCubes.Count){
						GameObject obj = (GameObject)allCubes[_gameClearIndex/2];
						GameCube _cube = obj.GetComponent(typeof(GameCube)) as GameCube;
						_cube.FallClear();
					}
				}
				_gameClearIndex++;
				// Time bonus starts with its frame counter at 0, so its first tick comes after a
				// full _timeBonusFrameGap.
				if(_gameClearIndex > GAME_CLEAR_FRAME_COUNTS){
					_gameClear = false;
					//and start time bonus mode.
					_timeBonus = true;
					_timeFrameIndex = 0;
				}
				return;
			} else if (_pendingGameLose) {
				// In time mode the loss is shown after 13 frames; otherwise the board does a
				// row-by-row jump first.
				if (timeMode) {
					_pendingFrameCount++;
					if (_pendingFrameCount > 12) {
						_pendingGameLose = false;
						GameView.GetInstance().StageLose();
					}
				} else {
					_pendingFrameCount++;
					if (_pendingFrameCount % 12 == 0) {
						// Frame 12 jumps row 0, frame 24 jumps row 1, and so on. Indexes past row
						// - 1 are ignored, which leaves GAME_BACKGROUND_SPLASH_GAP rows' worth of
						// trailing frames before StageLose.
						int rr = _pendingFrameCount / 12 - 1;
						if (rr >= 0 && rr <= row - 1) {
							for (int cc = 0; cc < colum; cc++) {
								if (_cubeData [rr, cc] != null) {
									GameCube cube = _cubeData [rr, cc].GetComponent (typeof(GameCube)) as GameCube;
									cube.SniffStageJump ();
								}
							}
						}
					}
					if (_pendingFrameCount > 12 * (row + GAME_BACKGROUND_SPLASH_GAP)) {
						_pendingGameLose = false;
						GameView.GetInstance().StageLose();
					}
				}
				return;
			} else if (_pendingGameVictory) {
				// The counter grows only on still frames, but the multiple-of-12 test runs on
				// every frame, whether or not cubes are moving.
				if (!HaveMovingCubes ()) {
					_pendingFrameCount++;
				}
				if (_pendingFrameCount % 12 == 0) {
					_pendingGameVictory = false;
					GameView.GetInstance().StageVictory();
				}
				return;
			} else if (_gamePause) {
				//do nothing if in pause status.
				return;
			} else if (_gamePlaying && !_gamePause && !_timeBonus && !_pendingGameVictory && !_gameClear && !_gamePendingV) {
				DateTime checkTime = DateTime.Now;
				// Elapsed wall-clock time since _gameStartTime drives both the clock display and
				// the time-out. Past timeLimit seconds, the game pauses and shows the failed
				// message.
				double msDiff = checkTime.Subtract(_gameStartTime).TotalMilliseconds;
				//update background
				GameClock.GetInstance().UpdateTime(msDiff, timeLimit);
				//do match test.
				if(msDiff > timeLimit * 1000){
					Debug.Log("GameEngine ||||| time out");
					GamePause();
					MessageWindow.GetInstance().StageFailed();
				}
				msDiff = checkTime.Subtract(lastMatchTime).TotalMilliseconds;
				
				// After 4 seconds without a match, and only once the first scroll has finished, a
				// hint is shown. If no hint is available and no swap exists, the board is
				// reshuffled. The timer then restarts, so hints repeat every 4 seconds.
				if(msDiff > 4000 &&
				   gameInitFinished){
					if(!ShowHintEx()){
						if(!CheckIfCanSwitch()){
							GameReinit();
						}
					}
					lastMatchTime = checkTime;
				}
			}
		}

		//after a birth is triggered, generat cubes below.
		if (InState (1)) {
			// The modulo by 1 is always 0, so each frame fills one full row: the inner loop
			// advances (_gameInitIndexX, _gameInitIndexY) in row-major order, colum cells per
			// frame.
			if (_gameInitFrameIndex % 1 == 0) {
				//init cubes.
				for (int j = 0; j < colum; j++) {
					// Walls and the blank or mud no-fruit cells get no cube. The blank variants
					// also zero _data, while walls leave it as it was.
					if(StageManager.GetInstance().BackgroundBlockWall(_gameInitIndexX, _gameInitIndexY) ||
					   StageManager.GetInstance().BackgroundBlockBlankNoFruit(_gameInitIndexX, _gameInitIndexY) ||
					   StageManager.GetInstance().BackgroundBlankNoFruitMud(_gameInitIndexX, _gameInitIndexY) ||
					   StageManager.GetInstance().BackgroundBlankNoFruitMud1(_gameInitIndexX, _gameInitIndexY) ||
					   StageManager.GetInstance().BackgroundBlankNoFruitMud2(_gameInitIndexX, _gameInitIndexY) ||
					   StageManager.GetInstance().BackgroundBlankNoFruitMud3(_gameInitIndexX, _gameInitIndexY))
					{
						//no cube here; blank cells get cleared data.
						if(StageManager.GetInstance().BackgroundBlockBlankNoFruit(_gameInitIndexX, _gameInitIndexY) ||
						   StageManager.GetInstance().BackgroundBlankNoFruitMud(_gameInitIndexX, _gameInitIndexY) ||
						   StageManager.GetInstance().BackgroundBlankNoFruitMud1(_gameInitIndexX, _gameInitIndexY) ||
						   StageManager.GetInstance().BackgroundBlankNoFruitMud2(_gameInitIndexX, _gameInitIndexY) ||
						   StageManager.GetInstance().BackgroundBlankNoFruitMud3(_gameInitIndexX, _gameInitIndexY))
						{
							_data[_gameInitIndexX, _gameInitIndexY] = 0;
						}
					}else{
						// The type is chosen in layers: a random type, then the mode-4 diamond at
						// _nextDiamondPos on the topmost row, then a fixed layout for certain
						// stages, then background markers. A later marker overrides an earlier one
						// (a cell marked as both Enemy3 and Enemy1 ends as 15).
						int thisType = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
						if(StageManager.GetInstance().StageMode == 4
						   && _gameInitIndexX == StageManager.GetInstance().GetToppestRow()
						   && _gameInitIndexY == _nextDiamondPos
						   && thisType != 100){
							Debug.Log("===== Generate a diamond!");
							thisType = 100;
							_currentDiamondNum += 1;
						}
						
						if(UserManager.GetInstance().Stage == 1){
							thisType = stage1[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 11){
							thisType = stage11[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 21){
							thisType = stage21[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 61){
							thisType = stage61[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 71){
							thisType = stage71[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 101){
							thisType = stage101[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 151){
							thisType = stage151[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 201){
							thisType = stage201[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 251){
							thisType = stage251[_gameInitIndexX, _gameInitIndexY];
						}
						
						if(StageManager.GetInstance().BackgroundFlower1(_gameInitIndexX, _gameInitIndexY)){
							thisType = 46;
							// Flower and bug markers are consumed by rewriting the background to
							// blank or mud, so they apply only to this first fill of the cell.
							StageManager.GetInstance().SetBackgroundBlank(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlockEnemy3(_gameInitIndexX, _gameInitIndexY)){
							thisType = 13;
						}
						if(StageManager.GetInstance().BackgroundChainKey(_gameInitIndexX, _gameInitIndexY)){
							thisType = 62;
						}
						if(StageManager.GetInstance().BackgroundBlockEnemy2(_gameInitIndexX, _gameInitIndexY)){
							thisType = 14;
						}
						if(StageManager.GetInstance().BackgroundBlockEnemy1(_gameInitIndexX, _gameInitIndexY)){
							thisType = 15;
						}
						
						if(StageManager.GetInstance().BackgroundBlankFruitBug(_gameInitIndexX, _gameInitIndexY)){
							thisType = 26;
							StageManager.GetInstance().SetBackgroundBlank(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud(_gameInitIndexX, _gameInitIndexY)){
							thisType = 26;
							StageManager.GetInstance().SetBackgroundMud(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud1(_gameInitIndexX, _gameInitIndexY)){
							thisType = 26;
							StageManager.GetInstance().SetBackgroundMud1(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud2(_gameInitIndexX, _gameInitIndexY)){
							thisType = 26;
							StageManager.GetInstance().SetBackgroundMud2(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud3(_gameInitIndexX, _gameInitIndexY)){
							thisType = 26;
							StageManager.GetInstance().SetBackgroundMud3(_gameInitIndexX, _gameInitIndexY);
						}
						// In this stage mode or in egg-gathering stages, type 4 is turned into
						// type 31 at birth.
						if(StageManager.GetInstance().StageMode == GAME_BACKGROUND_SPLASH_GAP ||
						   StageManager.GetInstance().IsGatherEgg()){
							if(thisType == 4){
								thisType = 31;
							}
						}

						GameObject newCube = (GameObject)Instantiate (cubePrefab);
						newCube.transform.parent = _gamePanel.transform;
						newCube.transform.localScale = new Vector3 (1, 1, 1);
						newCube.transform.localPosition = GetCubePosition (_gameInitIndexX, _gameInitIndexY);
						//inital it!
						GameCube script = newCube.GetComponent (typeof(GameCube)) as GameCube;
						// The first trapped cell fills slot 1 with rescue credit target 1; each
						// later one fills slot 2, replacing any earlier slot-2 cube. TrappedType
						// is 1 for plain cells and 2 for mud cells, and collected credit starts at
						// 0.
						if(StageManager.GetInstance().BackgroundBlockBlankTrappedFruit(_gameInitIndexX, _gameInitIndexY)){
							//special root here
							if(_trappedFruit1 == null){
								_trappedFruit1 = newCube;
								_trappedFruit1Type = thisType;
								script.TrappedType = 1;
								script.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(1);
							}else{
								_trappedFruit2 = newCube;
								_trappedFruit2Type = thisType;
								script.TrappedType = 1;
								script.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(2);
							}
							script.TrappedCredit = 0;
							script.Trapped = true;
						}
						else if(StageManager.GetInstance().BackgroundBlockTrappedInMudFruit(_gameInitIndexX, _gameInitIndexY)){
							//special root here
							if(_trappedFruit1 == null){
								_trappedFruit1 = newCube;
								_trappedFruit1Type = thisType;
								script.TrappedType = 2;
								script.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(1);
							}else{
								_trappedFruit2 = newCube;
								_trappedFruit2Type = thisType;
								script.TrappedType = 2;
								script.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(2);
							}
							script.TrappedCredit = 0;
							script.Trapped = true;
						}
						// Coordinates are set before StartMove and SetCubeType, so the cube
						// already knows its cell when it starts moving and gets its type.
						script.SetGameCoordinate(_gameInitIndexX, _gameInitIndexY);
						script.StartMove (1);
						script.SetCubeType(thisType, false);
						//add chains.
						if(StageManager.GetInstance().BackgroundBlockChain(_gameInitIndexX, _gameInitIndexY)){
							script.EnableChain1();
							if(StageManager.GetInstance().IsGatherEgg()
							   && thisType == 31){
								while(thisType == 31){
									thisType = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								script.SetCubeType(thisType, false);
							}
						}
						else if(StageManager.GetInstance().BackgroundBlockDChain(_gameInitIndexX, _gameInitIndexY)){
							script.EnableChain2(false);
							if(StageManager.GetInstance().IsGatherEgg()
							   && thisType == 31){
								while(thisType == 31){
									thisType = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								script.SetCubeType(thisType, false);
							}
						}
						else if(StageManager.GetInstance().BackgroundBlockTChain(_gameInitIndexX, _gameInitIndexY)){
							script.EnableChain3();
							if(StageManager.GetInstance().IsGatherEgg()
							   && thisType == 31){
								while(thisType == 31){
									thisType = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								script.SetCubeType(thisType, false);
							}
						}
						else if(StageManager.GetInstance().BackgroundChainLock(_gameInitIndexX, _gameInitIndexY)){
							script.EnableChainLock();
							if(StageManager.GetInstance().IsGatherEgg()
							   && thisType == 31){
								while(thisType == 31){
									thisType = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								script.SetCubeType(thisType, false);
							}
						}
						else if(StageManager.GetInstance().BackgroundSpreadIce(_gameInitIndexX, _gameInitIndexY)){
							script.EnableSpreadIce(0);
						}
						else if(StageManager.GetInstance().BackgroundCaseJewelRed(_gameInitIndexX, _gameInitIndexY)){
							// Jewel cases wrap the cube with a fixed type code per color (red 55,
							// blue 56, white 57, green 58, purple 59) and the stage's shared case
							// target.
							script.EnableCase(55, StageManager.GetInstance().GetCaseTarget());
						}
						else if(StageManager.GetInstance().BackgroundCaseJewelWhite(_gameInitIndexX, _gameInitIndexY)){
							script.EnableCase(57, StageManager.GetInstance().GetCaseTarget());
						}
						else if(StageManager.GetInstance().BackgroundCaseJewelBlue(_gameInitIndexX, _gameInitIndexY)){
							script.EnableCase(56, StageManager.GetInstance().GetCaseTarget());
						}
						else if(StageManager.GetInstance().BackgroundCaseJewelPurple(_gameInitIndexX, _gameInitIndexY)){
							script.EnableCase(59, StageManager.GetInstance().GetCaseTarget());
						}
						else if(StageManager.GetInstance().BackgroundCaseJewelGreen(_gameInitIndexX, _gameInitIndexY)){
							script.EnableCase(58, StageManager.GetInstance().GetCaseTarget());
						}

						else if(StageManager.GetInstance().BackgroundBlackHole1(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(1);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole2(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(2);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole3(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(3);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole4(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(4);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole5(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(5);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole6(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(6);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole7(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(7);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole8(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(8);
						}
						else if(StageManager.GetInstance().BackgroundBlackHole9(_gameInitIndexX, _gameInitIndexY)){
							script.EnableBlackHole(9);
						}
						else if(StageManager.GetInstance().BackgroundWhiteMine1(_gameInitIndexX, _gameInitIndexY)){
							script.EnableWhiteMine1();
						}
						
						// The cube is registered in allCubes before the birth notice, and the
						// notice carries the final type after every override and reroll.
						allCubes.Add (newCube);
						NotifyCubeBirth (newCube, thisType, _gameInitIndexX, _gameInitIndexY);

					}

					//next, reach new position
					_gameInitIndexY++;
					if (_gameInitIndexY >= colum) {
						_gameInitIndexY = 0;
						_gameInitIndexX++;
					}
					
					//at last, check if we have inited all cubes.
					if (_gameInitIndexX >= row) {

						ToState (2);
						GameTopBannerView.GetInstance ().ShowWindow ();
						GamePostInit();
					}
				}
			}
			_gameInitFrameIndex++;
		}
		
		// At most one queued birth is handled per frame; the modulo by 1 is always 0. This step
		// also runs during state 1, but not on frames that returned early above.
		if (birthQueue != null && birthQueue.Count > 0) {
			Debug.Log ("birthQueueIndex=" + birthQueueIndex);
			birthQueueIndex++;
			if (birthQueueIndex % 1 == 0) {
				birthOneCubeDo ((int)birthQueue.Dequeue ());
			}
		}
	}
	
	/// <summary>
	/// True only during splash time while a power splash is still in progress.
	/// </summary>
	public bool SplashingCubes {
		get {
			if (!_splashTime) {
				return false;
			}else if (HavePowerSplashing()) {
				return true;
			} else {
				return false;
			}
		}
		
	}
	
	public bool TrapBulletFlying {
		get {
			// Only a direct child of _gamePanel with this exact clone name counts as a flying trap
			// bullet.
			if (_gamePanel.transform.FindChild ("cubeTrappedBullet(Clone)") != null) {
				return true;
			} else {
				return false;
			}
		}
	}

	public bool Splashing{
		get{
			return _splashTime;
		}
	}

	public void CheckPowerFruitFlyAgain(int r){
		//by grid coordinate.
		r = 9 - r;
		for(int c = 0; c < colum; c++){
			if(_cubeData[r,c] == null){
				continue;
			}
			GameCube cube = _cubeData[r,c].GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPowerCube()){
				cube.FruitPowerFlyToRandomFruit();
			}
		}
	}

	/// <summary>
	/// The effect covers the full row and the full column through the given cell, forming a cross.
	/// </summary>
	public void NotifySplashAt(int xCo, int yCo){
		MusicManager.GetInstance().PlaySE(11, 100, 2);
		InvokeRowPowerAt(xCo, yCo);
		InvokeColumPowerAt(xCo, yCo);
	}
	
	public GameObject GetARandomFruitForPig(out int xCo, out int yCo){
		bool found = false;
		int safeIndex = 0;
		xCo = yCo = 0;
		// Up to 1000 random picks are tried. Rows come from the visible window [start, start+9),
		// since the int overload of Random.Range excludes its upper bound, and columns from [0,
		// colum).
		while(safeIndex++ < 1000){
			xCo = UnityEngine.Random.Range(_currentWindowStartRow, _currentWindowStartRow + 9);
			yCo = UnityEngine.Random.Range(0, colum);
			if(_cubeData[xCo, yCo] == null){
				continue; 
			}
			GameCube cube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPowerCube()){
				continue;
			}
			if(cube.IsDiamondCube()){
				continue;
			}
			if(cube.IsEnemyCube()){
				continue;
			}
			if(cube.IsBugCube()){
				continue;
			}
			if(cube.IsPigCube()){
				continue;
			}
			if(cube.IsFlowerCube()){
				continue;
			}
			if(cube.IsChained()){
				continue;
			}
			if(cube.IsSpreadIce()){
				continue;
			}
			if(cube.IsEggCube()){
				continue;
			}
			if(cube.IsKey()){
				continue;
			}
			// In stages with mines and fewer than 6 cube types, type 6 cubes are also rejected.
			if(StageData.GetInstance().GetStageMineNum() > 0
			   && StageData.GetInstance().GetCubeTypeCount() < 6
			   && cube.GetCubeType() == 6){
				continue;
			}
			if(cube.Trapped){
				continue;
			}
			found = true;
			break;
		}
		// The fallback scans all of allCubes in order with no window limit and returns the first
		// match. Its filter does not include the egg check or the mine rule used above.
		if(!found){
			foreach(GameObject obj in allCubes){
				GameCube cube = obj.GetComponent(typeof(GameCube)) as GameCube;
				if(cube.IsPowerCube()){
					continue;
				}
				if(cube.IsDiamondCube()){
					continue;
				}
				if(cube.IsEnemyCube()){
					continue;
				}
				if(cube.IsBugCube()){
					continue;
				}
				if(cube.IsPigCube()){
					continue;
				}
				if(cube.IsFlowerCube()){
					continue;
				}
				if(cube.IsKey()){
					continue;
				}
				if(cube.IsChained()){
					continue;
				}
				if(cube.IsSpreadIce()){
					continue;
				}
				if(cube.Trapped){
					continue;
				}
				xCo = cube.GetCOX();
				yCo = cube.GetCOY();
				return obj;
			}			
		}else{
			return _cubeData[xCo,yCo];
		}
		// Null comes back only when the fallback finds nothing, and in that case xCo and yCo still
		// hold the last random pick.
		return null;
	}
}
