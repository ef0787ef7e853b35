using UnityEngine;

/// <summary>
/// A bonus-clear bullet: flies a few frames to its cell, blasts it and destroys itself.
/// </summary>
public class SplashTimeBulletScript : MonoBehaviour {
	private const int FLY_FRAMES = 10;

	private int _targetX;
	private int _targetY;
	private int _flyFrame;
	private bool _flying;

	public void SetTarget(int x, int y){
		_targetX = x;
		_targetY = y;
		_flyFrame = 0;
		_flying = true;
	}

	void Update () {
		if(!_flying){
			return;
		}
		_flyFrame++;
		Vector3 pos = transform.localPosition;
		Vector3 target = GameEngine.GetInstance().GetCubePosition(_targetX, _targetY);
		float left = FLY_FRAMES - _flyFrame + 1;
		transform.localPosition = new Vector3(pos.x + (target.x - pos.x) / left, pos.y + (target.y - pos.y) / left, pos.z);
		if(_flyFrame >= FLY_FRAMES){
			_flying = false;
			GameEngine.GetInstance().NotifySplashAt(_targetX, _targetY);
			Destroy(gameObject);
		}
	}
}
