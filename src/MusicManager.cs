using UnityEngine;

/// <summary>
/// Sound effects: clip id on a channel at volume percent.
/// </summary>
public class MusicManager : MonoBehaviour {
	private static MusicManager _instance;

	public AudioSource[] channels;
	public AudioClip[] clips;

	void Awake(){
		_instance = this;
	}

	public static MusicManager GetInstance(){
		return _instance;
	}

	public void PlaySE(int id, int volume, int channel){
		channels[channel].PlayOneShot(clips[id], volume / 100f);
	}
}
