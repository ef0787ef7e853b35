/*
 * Checks in-app purchases, the banner and interstitial ads, the rewarded video and the ads config
 * fetched over HTTP, mostly by reading the log lines the game and its networks write. TakeLog
 * returns the log so far and empties it, so each check sees only what was written since the last
 * take. GoogleIAB.Paid, AdView.FailLoads and the WWW_HOST setting outlive a test, so the tests
 * that set them reset them in finally blocks.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AudienceNetwork;
using ChartboostSDK;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	private string TakeLog()
	{
		string text = log.ToString();
		// Clearing the builder empties the shared log that the console writes into, which is why
		// the next take starts fresh.
		log.GetStringBuilder().Clear();
		return text;
	}

	[Fact]
	public void BillingStartsAtLaunchAndAnUnpaidPurchaseCreditsNothing()
	{
		// The first frame starts billing, which logs no purchases and the 11 product codes in this
		// order.
		Frames(1);
		string text = TakeLog();
		Assert.Contains("billingSupportedEvent", text);
		Assert.Contains("total purchases: 0, total skus: 11", text);
		Assert.Contains("[eq4_2000coins, eq4_5000coins, eq4_12000coins, eq4_21000coins, eq4_32000coins, eq4_45000coins, eq4_99999coins, eq4_removead, eq4_2min, eq4_5min, eq4_full]", text);
		// While Paid is unset the purchase fails: a message shows and no corns are added.
		IAPConnection.GetInstance().Buy2000Corns();
		Assert.Contains("purchaseFailedEvent", TakeLog());
		Assert.Equal("The purchase did not go through.", MessageWindow.GetInstance().messageText);
		Assert.Equal(0, UserManager.GetInstance().Corns);
	}

	[Fact]
	public void PaidPurchasesCreditEachProductCode()
	{
		Scene.StartStage(1);
		IAPConnection shop = IAPConnection.GetInstance();
		GoogleIAB.Paid = true;
		try {
			// Set by hand before buying. The assertion after the buys shows that it has been
			// cleared again.
			shop.Purchasing = true;
			shop.Buy2000Corns();
			shop.Buy5000Corns();
			shop.Buy12000Corns();
			shop.Buy21000Corns();
			shop.Buy32000Corns();
			shop.Buy45000Corns();
			shop.Buy99999Corns();
			// Each coin pack adds its own amount, 217999 in all.
			Assert.Equal(2000 + 5000 + 12000 + 21000 + 32000 + 45000 + 99999, UserManager.GetInstance().Corns);
			Assert.False(shop.Purchasing);
			Assert.Contains("consumePurchaseSucceededEvent", TakeLog());
			shop.BuyFullPack();
			Assert.True(AdBannerManager.IsAdDisabled());
			AdBannerManager.GetInstance().EnableAd();
			shop.BuyiADRemove();
			Assert.True(AdBannerManager.IsAdDisabled());

			// While the game is paused, the clock text stays the same over 61 frames.
			Game.GamePause();
			Frames(2);
			string clock = GameClock.GetInstance().timeText;
			Frames(61);
			Assert.Equal(clock, GameClock.GetInstance().timeText);
			// Each time pack adds to timeLimit: 2 min gives 3600 + 120, and 5 min then adds 300 to
			// make 3600 + 420.
			shop.Buy2Min();
			Assert.Equal(3600 + 120, Game.timeLimit);
			Frames(1);
			Assert.StartsWith("37", GameClock.GetInstance().timeText);
			shop.Buy5Min();
			Assert.Equal(3600 + 420, Game.timeLimit);
		} finally {
			GoogleIAB.Paid = false;
		}
	}

	[Fact]
	public void TallScreenShowsTheAdMobBannerAndAShortOneRequestsNone()
	{
		Frames(1);
		Assert.Contains("AdMob banner shown", TakeLog());
		// Rebuilding the scene 1800 high makes a screen on which no banner is requested at all.
		Scene.Build(1080, 1800);
		Frames(1);
		string text = TakeLog();
		Assert.DoesNotContain("Banner enter", text);
		Assert.DoesNotContain("banner shown", text);
	}

	[Fact]
	public void StoredFacebookFlagUsesTheFacebookBannerWhichFallsBackToAdMob()
	{
		PlayerPrefs.SetInt("FacebookAdsAllowedRecord", 1);
		Frames(1);
		string text = TakeLog();
		// TestBannerUp moves the Facebook banner from y = 590 to 610, and TestBannerDown then
		// moves it to 620.
		Assert.Contains("Facebook banner shown at y=590", text);
		Assert.DoesNotContain("AdMob banner", text);
		AdBannerManager.GetInstance().TestBannerUp();
		Assert.Contains("Facebook banner shown at y=610", TakeLog());
		AdBannerManager.GetInstance().TestBannerDown();
		Assert.Contains("Facebook banner shown at y=620", TakeLog());
		Assert.Equal("1080x1920 density 3", MyUIRoot.GetInstance().testText);

		// With FailLoads set, the Facebook view fails to load and the AdMob banner shows in its
		// place.
		AdView.FailLoads = true;
		try {
			Scene.Build(1080, 1920);
			Frames(1);
			text = TakeLog();
			Assert.Contains("Ad view failed to load", text);
			Assert.Contains("AdMob banner shown", text);
		} finally {
			AdView.FailLoads = false;
		}
	}

	[Fact]
	public void AdsConfigFromTheServerSetsTheFacebookFlagAndInterstitialConfig()
	{
		// Asking for port 0 makes the system pick a free port. It is read and released here so
		// that the HttpListener can use it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		string asked = "";
		// Answers three requests. The root gets an address with the country XX, any path with
		// "Facebook" gets "true", and every other path gets "1".
		Task.Run(() => {
			for (int i = 0; i < 3; i++) {
				HttpListenerContext context = server.GetContext();
				string path = context.Request.Url.PathAndQuery;
				asked += path + " ";
				byte[] answer = Encoding.UTF8.GetBytes(path == "/" ? "127.0.0.1<br>XX" : path.Contains("Facebook") ? "true\n" : "1");
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		});
		// WWW_HOST sends every WWW request the game makes to this local server.
		Environment.SetEnvironmentVariable("WWW_HOST", "http://127.0.0.1:" + port);
		try {
			// Runs up to 1000 frames, 10 ms apart, until the interstitial config record reads 1.
			// The 3 is only the default returned while the record is unset.
			for (int i = 0; i < 1000 && PlayerPrefs.GetInt("InterstitialConfigRecordname", 3) != 1; i++) {
				Engine.Frame();
				Thread.Sleep(10);
			}
		} finally {
			Environment.SetEnvironmentVariable("WWW_HOST", null);
			server.Stop();
		}
		// The country from the root answer is passed on in a later request as country=XX.
		Assert.Contains("country=XX ", asked);
		Assert.Equal(1, PlayerPrefs.GetInt("FacebookAdsAllowedRecord", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("InterstitialConfigRecordname", 3));
	}

	private string[] ShowInterstitials(int count)
	{
		TakeLog();
		for (int i = 0; i < count; i++) {
			AdBannerManager.GetInstance().ShowInterstitialAD();
		}
		// Keeps the lines that end in " shown" and returns the first word of each, the network's
		// name.
		return TakeLog().Split('\n').Where(line => line.EndsWith(" shown")).Select(line => line.Split(' ')[0]).ToArray();
	}

	[Fact]
	public void InterstitialsRotateThroughTheNetworksOrKeepToTheConfiguredOne()
	{
		PlayerPrefs.SetInt("FacebookAdsAllowedRecord", 1);
		PlayerPrefs.SetInt("InterstitialConfigRecordname", 0);
		Frames(1);
		// With config 0 the interstitials rotate through the four networks and start over. With
		// config 2, after a rebuild, every interstitial comes from AdMob.
		Assert.Equal(new[] { "Chartboost", "Facebook", "AdMob", "Unity", "Chartboost" }, ShowInterstitials(5));
		PlayerPrefs.SetInt("InterstitialConfigRecordname", 2);
		Scene.Build(1080, 1920);
		Frames(1);
		Assert.Equal(new[] { "AdMob", "AdMob" }, ShowInterstitials(2));
	}

	[Fact]
	public void RewardedVideoPaysSixtyCornsAndAdsTurnOffAndOn()
	{
		Frames(1);
		// The rewarded video pays 60 corns at once and shows the thank-you message.
		Chartboost.showRewardedVideo(CBLocation.Default);
		Assert.Equal(60, UserManager.GetInstance().Corns);
		Assert.Equal("60 coins rewarded! Thanks for watching!", MessageWindow.GetInstance().messageText);
		AdBannerManager.GetInstance().DisableAd();
		Assert.Contains("AdMob banner hidden", TakeLog());
		// While ads are disabled no interstitial shows.
		Assert.Empty(ShowInterstitials(1));
		AdBannerManager.GetInstance().EnableAd();
		Assert.Contains("AdMob banner shown", TakeLog());
		// Once ads are enabled again, the next interstitial comes from Unity.
		Assert.Equal(new[] { "Unity" }, ShowInterstitials(1));
	}
}
