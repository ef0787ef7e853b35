// Stand-in for the Chartboost ad SDK: a cache request succeeds at once and raises its cached
// callback; showing an interstitial uses it up. FailLoads, set only by tests, makes loads fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		private readonly string _name;

		private CBLocation(string name)
		{
			_name = name;
		}

		public override string ToString()
		{
			return _name;
		}
	}

	public enum CBImpressionError
	{
		NoAdFound
	}

	public enum CBClickError
	{
		Internal
	}

	public static class Chartboost
	{
		public static bool FailLoads;
		private static HashSet<CBLocation> _interstitials = new HashSet<CBLocation>();

		public static event Action<bool> didInitialize;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didDismissMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;
		public static event Action<CBLocation> didClickMoreApps;
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Action<CBLocation> didDisplayMoreApps;
		public static event Action<CBLocation, CBClickError> didFailToRecordClick;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didCacheInPlay;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
		public static event Action<CBLocation> willDisplayVideo;

		public static void setShouldDisplayLoadingViewForMoreApps(bool value)
		{
		}

		/// <summary>
		/// Empty in this stub. In the real SDK this turns automatic caching on or off, and with it
		/// on the SDK caches the next ad after each show; this stub never caches again by itself.
		/// </summary>
		public static void setAutoCacheAds(bool value)
		{
		}

		public static void cacheInterstitial(CBLocation location)
		{
			if (FailLoads) {
				didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
				return;
			}
			_interstitials.Add(location);
			didCacheInterstitial?.Invoke(location);
		}

		public static void cacheMoreApps(CBLocation location)
		{
			if (FailLoads) {
				didFailToLoadMoreApps?.Invoke(location, CBImpressionError.NoAdFound);
				return;
			}
			didCacheMoreApps?.Invoke(location);
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return _interstitials.Contains(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			if (!_interstitials.Remove(location)) {
				didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
				return;
			}
			Debug.Log("Chartboost interstitial shown");
			didDisplayInterstitial?.Invoke(location);
			// Here display and close fire at once and didDismissInterstitial is never raised. The
			// real SDK closes only when the player closes the ad, and raises dismiss as well.
			didCloseInterstitial?.Invoke(location);
		}

		// The reward a video grants is set on the network's dashboard; none is set here.
		public static void showRewardedVideo(CBLocation location)
		{
			Debug.Log("Chartboost rewarded video shown");
			didDisplayRewardedVideo?.Invoke(location);
			didCompleteRewardedVideo?.Invoke(location, 0);
			didCloseRewardedVideo?.Invoke(location);
		}
	}
}
