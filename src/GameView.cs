/*
 * Keeps a running score and a result string. A win or loss builds the result from UserManager's
 * stage number and this score, logs it, then asks AdBannerManager for an interstitial.
 */
using UnityEngine;

/// <summary>
/// The score and the stage result; a result is followed by an interstitial.
/// </summary>
public class GameView : MonoBehaviour {
	private static GameView _instance;

	public int score;
	public string scoreText;
	public string resultText;

	void Awake(){
		_instance = this;
	}

	public static GameView GetInstance(){
		return _instance;
	}

	public void AddScore(int value){
		score += value;
		scoreText = "Score " + score;
		Debug.Log("GameView " + scoreText);
	}

	public void StageVictory(){
		ShowResult("Stage " + UserManager.GetInstance().Stage + " clear!");
	}

	public void StageLose(){
		ShowResult("Stage " + UserManager.GetInstance().Stage + " failed.");
	}

	private void ShowResult(string text){
		// Example: winning stage 3 with a score of 120 gives "Stage 3 clear! Score 120".
		resultText = text + " Score " + score;
		Debug.Log("GameView " + resultText);
		AdBannerManager.GetInstance().ShowInterstitialAD();
	}

	public void NotifyGameClearFinish(){
		StageVictory();
	}
}
