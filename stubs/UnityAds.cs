// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): Initialize loads an ad at once;
// a shown ad is used up and, as the SDK caches by itself, the next one loads at once.
// FailLoads, set only by tests, makes loads fail.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool FailLoads;
		private static bool _ready;

		public static bool isSupported {
			get { return true; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
			_ready = !FailLoads;
		}

		public static bool IsReady()
		{
			return _ready;
		}

		public static void Show()
		{
			if (!_ready) {
				return;
			}
			Debug.Log("Unity Ads video shown");
			_ready = !FailLoads;
		}
	}
}
