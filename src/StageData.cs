using UnityEngine;
using System;

/// <summary>
/// One stage read from Resources/Stages.txt: a header line
/// "stage N mode moves time types mines target rescue1 rescue2 case" and, optionally, one line of
/// background codes for each board row.
/// </summary>
public class StageData {
	public const int BOARD_SIZE = 9;

	public int stage;
	public int mode;
	public int moves;
	public int time;
	public int types;
	public int mines;
	public int target;
	public int rescue1;
	public int rescue2;
	public int caseTarget;
	public int[,] background = new int[BOARD_SIZE, BOARD_SIZE];

	private static StageData _instance;

	public static StageData GetInstance(){
		if(_instance == null){
			_instance = new StageData();
		}
		return _instance;
	}

	/// <summary>
	/// Reads the stage's block; returns false when the file has no such stage.
	/// </summary>
	public bool Load(int stageNumber){
		string[] lines = Resources.Load<TextAsset>("Stages").text.Split('\n');
		for(int i = 0; i < lines.Length; i++){
			string[] header = lines[i].Trim().Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			if(header.Length != 11 || header[0] != "stage" || int.Parse(header[1]) != stageNumber){
				continue;
			}
			stage = stageNumber;
			mode = int.Parse(header[2]);
			moves = int.Parse(header[3]);
			time = int.Parse(header[4]);
			types = int.Parse(header[5]);
			mines = int.Parse(header[6]);
			target = int.Parse(header[7]);
			rescue1 = int.Parse(header[8]);
			rescue2 = int.Parse(header[9]);
			caseTarget = int.Parse(header[10]);
			background = new int[BOARD_SIZE, BOARD_SIZE];
			bool hasBackground = i + BOARD_SIZE < lines.Length && lines[i + 1].Trim().Length > 0 && char.IsDigit(lines[i + 1].Trim()[0]);
			for(int x = 0; hasBackground && x < BOARD_SIZE; x++){
				string[] codes = lines[i + 1 + x].Trim().Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
				for(int y = 0; y < BOARD_SIZE; y++){
					background[x, y] = int.Parse(codes[y]);
				}
			}
			return true;
		}
		return false;
	}

	public int GetCubeTypeCount(){
		return types;
	}

	public int GetStageMineNum(){
		return mines;
	}
}
