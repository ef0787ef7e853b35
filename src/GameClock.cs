using UnityEngine;
using System;

/// <summary>
/// The seconds left of the stage time.
/// </summary>
public class GameClock : MonoBehaviour {
	private static GameClock _instance;

	public string timeText;

	void Awake(){
		_instance = this;
	}

	public static GameClock GetInstance(){
		return _instance;
	}

	public void UpdateTime(double msDiff, int timeLimit){
		UpdateTimeEx(msDiff, timeLimit);
	}

	/// <summary>
	/// Shows the seconds left after msDiff of timeLimit seconds; logs only a change.
	/// </summary>
	public void UpdateTimeEx(double msDiff, int timeLimit){
		string text = Math.Max(0, (int)Math.Ceiling(timeLimit - msDiff / 1000)).ToString();
		if(text != timeText){
			timeText = text;
			Debug.Log("GameClock " + timeText);
		}
	}
}
