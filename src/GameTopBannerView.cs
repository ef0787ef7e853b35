/*
 * Holds the banner's two strings, built from the running stage: moves left from StageManager and
 * the target score from the shared StageData. Neither refreshes by itself, so call UpdateMoves
 * again after the moves change.
 */
using UnityEngine;

/// <summary>
/// The banner above the board: moves left and the target score.
/// </summary>
public class GameTopBannerView : MonoBehaviour {
	private static GameTopBannerView _instance;

	public string movesText;
	public string targetText;

	void Awake(){
		_instance = this;
	}

	public static GameTopBannerView GetInstance(){
		return _instance;
	}

	public void ShowWindow(){
		UpdateMoves();
		UpdateTargetObj();
	}

	public void UpdateMoves(){
		movesText = "Moves " + StageManager.GetInstance().StageMoves;
		Debug.Log("GameTopBannerView " + movesText);
	}

	public void UpdateTargetObj(){
		targetText = "Target " + StageData.GetInstance().target;
		Debug.Log("GameTopBannerView " + targetText);
	}
}
