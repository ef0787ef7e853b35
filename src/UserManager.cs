/*
 * Holds the stage number in memory, starting at 1 on each run, and keeps the corn total in
 * PlayerPrefs under one key, reading it afresh at each access. AddCorns adds to the total, saves
 * at once and logs the new value.
 */
using UnityEngine;

/// <summary>
/// The player: the stage being played, and corns kept in PlayerPrefs.
/// </summary>
public class UserManager : MonoBehaviour {
	private const string CORNS_RECORD = "Corns";

	private static UserManager _instance;
	private int _stage = 1;

	void Awake(){
		_instance = this;
	}

	public static UserManager GetInstance(){
		return _instance;
	}

	public int Stage{
		get{
			return _stage;
		}
		set{ _stage = value;}
	}

	public int Corns{
		get{
			return PlayerPrefs.GetInt(CORNS_RECORD, 0);
		}
	}

	public void AddCorns(int corns){
		PlayerPrefs.SetInt(CORNS_RECORD, Corns + corns);
		PlayerPrefs.Save();
		Debug.Log("UserManager corns " + Corns);
	}

	public bool AdDisabled{
		get{
			return AdBannerManager.IsAdDisabled();
		}
	}
}
