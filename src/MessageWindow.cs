/*
 * Shows one message string at a time, each replacing the last. A time-out shows its notice and
 * then calls GameEngine's GameLose, and on stage 1 each call hands out the next tip.
 */
using UnityEngine;

/// <summary>
/// Warnings, the time-out notice and the stage-1 tips.
/// </summary>
public class MessageWindow : MonoBehaviour {
	private static readonly string[] TRAINING_TIPS = {
		"Swap two fruits side by side to line up three of a kind.",
		"Line up four to make a power fruit that clears its row or column.",
		"Line up five to make a super bomb, then swap it with a fruit."
	};

	private static MessageWindow _instance;
	private int _trainingStep;

	public string messageText;

	void Awake(){
		_instance = this;
	}

	public static MessageWindow GetInstance(){
		return _instance;
	}

	public void ShowWarning(string text){
		messageText = text;
		Debug.Log("MessageWindow " + messageText);
	}

	public void StageFailed(){
		ShowWarning("Time is up!");
		GameEngine.GetInstance().GameLose();
	}

	public void CheckNextTrainingStep(){
		// Nothing here resets _trainingStep, so once the third tip is shown, later calls leave the
		// message unchanged.
		if(UserManager.GetInstance().Stage == 1 && _trainingStep < TRAINING_TIPS.Length){
			ShowWarning(TRAINING_TIPS[_trainingStep++]);
		}
	}
}
