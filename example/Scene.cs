using UnityEngine;

/// <summary>
/// Builds the scene the game needs, as the Unity scene would: one object each for the managers
/// and views, prefabs for cubes, bullets and skill effects, and blank placeholder sound clips.
/// </summary>
public static class Scene
{
	public static void Build(int width, int height)
	{
		Engine.Reset();
		Screen.SetResolution(width, height, true);
		GameObject cube = Engine.Prefab("cube");
		cube.AddComponent<GameCube>();
		GameObject bullet = Engine.Prefab("bullet");
		bullet.AddComponent<SplashTimeBulletScript>();
		GameEngine engine = new GameObject("GameEngine").AddComponent<GameEngine>();
		engine.cubePrefab = cube;
		engine.splashTimeBulletPrefab = bullet;
		new GameObject("StageManager").AddComponent<StageManager>();
		new GameObject("UserManager").AddComponent<UserManager>();
		new GameObject("GameView").AddComponent<GameView>();
		new GameObject("GameTopBannerView").AddComponent<GameTopBannerView>();
		new GameObject("GameClock").AddComponent<GameClock>();
		new GameObject("MessageWindow").AddComponent<MessageWindow>();
		MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
		music.channels = new AudioSource[4];
		for (int i = 0; i < music.channels.Length; i++) {
			music.channels[i] = music.gameObject.AddComponent<AudioSource>();
		}
		music.clips = new AudioClip[20];
		for (int i = 0; i < music.clips.Length; i++) {
			music.clips[i] = AudioClip.Create("clip" + i, 1, 1, 44100, false);
		}
		new GameObject("MyUIRoot").AddComponent<MyUIRoot>();
		new GameObject("AdBannerManager").AddComponent<AdBannerManager>();
		new GameObject("GoogleIABInit").AddComponent<GoogleIABInit>();
		new GameObject("MyGoogleIABEventListener").AddComponent<MyGoogleIABEventListener>();
		SkillManager skills = new GameObject("SkillManager").AddComponent<SkillManager>();
		skills.skillEffectFirePrefab = Engine.Prefab("Fire");
		skills.skillEffectWaterPrefab = Engine.Prefab("Water");
		skills.skillEffectWoodPrefab = Engine.Prefab("Wood");
		skills.skillEffectStonePrefab = Engine.Prefab("Stone");
		skills.skillEffectMetalPrefab = Engine.Prefab("Metal");
		skills.skillEffectBlackPrefab = Engine.Prefab("Black");
		skills.skillEffectWhitePrefab = Engine.Prefab("White");
	}

	/// <summary>
	/// Starts the stage and runs frames until its board is built and in place; returns false, with
	/// the stage being played kept, when there is no such stage.
	/// </summary>
	public static bool StartStage(int stage)
	{
		int playing = UserManager.GetInstance().Stage;
		UserManager.GetInstance().Stage = stage;
		if (!GameEngine.GetInstance().GameStart()) {
			UserManager.GetInstance().Stage = playing;
			return false;
		}
		do {
			Engine.Frame();
		} while (!GameEngine.GetInstance().IsBoardSettled());
		return true;
	}
}
