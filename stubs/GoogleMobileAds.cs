// Stand-in for the AdMob SDK (GoogleMobileAds.Api): a load succeeds at once and raises
// OnAdLoaded; showing an interstitial uses it up and raises opening and closed. AdRequest.FailLoads,
// set only by tests, makes loads fail.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}

	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class AdRequest
	{
		public static bool FailLoads;

		public class Builder
		{
			public Builder AddKeyword(string keyword)
			{
				return this;
			}

			public Builder SetGender(Gender gender)
			{
				return this;
			}

			public Builder SetBirthday(DateTime birthday)
			{
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool tag)
			{
				return this;
			}

			public Builder AddExtra(string key, string value)
			{
				return this;
			}

			/// <summary>
			/// Build ignores every setting given to the builder. The real request carries keywords,
			/// gender, birthday, the child-directed tag and extras.
			/// </summary>
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}

		// Answers whether the load worked, raising the matching event.
		internal bool Load(object ad, EventHandler<EventArgs> loaded, EventHandler<AdFailedToLoadEventArgs> failed)
		{
			if (FailLoads) {
				AdFailedToLoadEventArgs args = new AdFailedToLoadEventArgs();
				args.Message = "No fill";
				failed?.Invoke(ad, args);
				return false;
			}
			loaded?.Invoke(ad, EventArgs.Empty);
			return true;
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
			request.Load(this, OnAdLoaded, OnAdFailedToLoad);
		}

		public void Show()
		{
			Debug.Log("AdMob banner shown");
		}

		public void Hide()
		{
			Debug.Log("AdMob banner hidden");
		}

		public void Destroy()
		{
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;
		private bool _loaded;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			_loaded = request.Load(this, OnAdLoaded, OnAdFailedToLoad);
		}

		public bool IsLoaded()
		{
			return _loaded;
		}

		public void Show()
		{
			if (!_loaded) {
				return;
			}
			_loaded = false;
			Debug.Log("AdMob interstitial shown");
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			// Opening and closed fire together here; the real SDK raises OnAdClosed only when the
			// player dismisses the ad.
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			_loaded = false;
		}
	}
}
