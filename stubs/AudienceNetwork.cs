// Stand-in for the Audience Network (Facebook) ad SDK: a load succeeds at once and raises the
// did-load delegate; showing an interstitial uses it up. AdView.FailLoads, set only by tests,
// makes every load of this network fail.
using System;
using UnityEngine;

namespace AudienceNetwork
{
	public enum AdSize
	{
		BANNER_HEIGHT_50
	}

	public class AdView
	{
		public static bool FailLoads;
		public Action AdViewDidLoad;
		public Action<string> AdViewDidFailWithError;
		public Action AdViewWillLogImpression;
		public Action AdViewDidClick;

		public AdView(string placementId, AdSize size)
		{
		}

		public void Register(GameObject gameObject)
		{
		}

		public void LoadAd()
		{
			if (FailLoads) {
				AdViewDidFailWithError?.Invoke("No fill");
			} else {
				AdViewDidLoad?.Invoke();
			}
		}

		public void Show(double y)
		{
			Debug.Log("Facebook banner shown at y=" + y);
			AdViewWillLogImpression?.Invoke();
		}

		public void Dispose()
		{
			Debug.Log("Facebook banner disposed");
		}
	}

	public class InterstitialAd
	{
		public Action InterstitialAdDidLoad;
		public Action<string> InterstitialAdDidFailWithError;
		public Action InterstitialAdWillLogImpression;
		public Action InterstitialAdDidClick;
		private bool _loaded;

		public InterstitialAd(string placementId)
		{
		}

		public void Register(GameObject gameObject)
		{
		}

		public void LoadAd()
		{
			_loaded = !AdView.FailLoads;
			if (_loaded) {
				InterstitialAdDidLoad?.Invoke();
			} else {
				InterstitialAdDidFailWithError?.Invoke("No fill");
			}
		}

		public void Show()
		{
			if (!_loaded) {
				return;
			}
			_loaded = false;
			Debug.Log("Facebook interstitial shown");
			InterstitialAdWillLogImpression?.Invoke();
		}

		public void Dispose()
		{
			_loaded = false;
		}
	}
}
