using UnityEngine;

/// <summary>
/// The UI root; its test text shows the screen size and density.
/// </summary>
public class MyUIRoot : MonoBehaviour {
	private static MyUIRoot _instance;

	public string testText;

	void Awake(){
		_instance = this;
	}

	public static MyUIRoot GetInstance(){
		return _instance;
	}

	public void DisplayTestText(){
		testText = Screen.width + "x" + Screen.height + " density " + DisplayMetricsAndroid.Density;
		Debug.Log("MyUIRoot " + testText);
	}
}
