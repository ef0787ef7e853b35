/*
 * Manages banner and interstitial ads across AdMob, Audience Network, Chartboost and Unity Ads,
 * and grants a coin reward when a Chartboost rewarded video completes. Start reads saved settings
 * from PlayerPrefs, pre-loads interstitials, requests one banner if the screen has room, then runs
 * the CheckCountry coroutine. CheckCountry fetches remote settings and saves them: the Audience
 * Network permission takes effect on the next Start, while the interstitial mode is applied at
 * once. ShowInterstitialAD walks the networks in a fixed cycle from interstitialNextType, shows
 * the first one with a ready ad, and then re-requests ads that are no longer cached. Banner and
 * AdMob interstitial load and close callbacks request new ads, so those requests restart
 * themselves.
 */
using UnityEngine;
using System;
using System.Collections;
using GoogleMobileAds.Api;
using AudienceNetwork;
using UnityEngine.UI;
using ChartboostSDK;
using UnityEngine.Advertisements;

public class AdBannerManager : MonoBehaviour
{
    /// <summary>
    /// Prefix on most log lines here, so a log filter on it picks out this class's output.
    /// </summary>
    private const string MY_AD_LOG = "MyAdLog ";

	/// <summary>
	/// Audience Network placement used by RequestFacebookBanner.
	/// </summary>
	private string facebookBannerId = "YOUR_FACEBOOK_BANNER_PLACEMENT_ID";
	/// <summary>
	/// Audience Network placement used by RequestFacebookInterstitial.
	/// </summary>
	private string facebookInterstitialId = "YOUR_FACEBOOK_INTERSTITIAL_PLACEMENT_ID";

    /// <summary>
    /// AdMob unit used by RequestAdmobBanner.
    /// </summary>
    private string admobBannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
    /// <summary>
    /// AdMob unit used by RequestInterstitial.
    /// </summary>
    private string admobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// PlayerPrefs key holding 1 when Audience Network ads are allowed and 0 otherwise;
    /// CheckCountry writes it and Start reads it.
    /// </summary>
    private const string FACEBOOK_ADS_ALLOWED_RECORD = "FacebookAdsAllowedRecord";
    /// <summary>
    /// PlayerPrefs key for the interstitial mode (0 to 3) that CheckCountry saves and Start
    /// restores.
    /// </summary>
    private const string INTERSTITIAL_CONFIG_RECORD = "InterstitialConfigRecordname";

    /// <summary>
    /// Copied from PlayerPrefs only in Start. It decides whether the Audience Network banner is
    /// tried first, and it gates every Audience Network interstitial request and show.
    /// </summary>
    private bool facebookAdsAllowedFlag = false;

    /// <summary>
    /// Interstitial mode: 0 rotates through all networks, while 1, 2 and 3 pin the rotation's
    /// starting point via GetNextInterstitialType. The mode values differ from the
    /// INTERSTITIAL_TYPE_ values: mode 2 maps to type 3, and mode 3 maps to type 4.
    /// </summary>
    private int interstitialConfig = 3;
    private const int INTERSTITIAL_ALL = 0;         // ad all in the list
    private const int INTERSTITIAL_CHARTBOOST = 1;  //   only chartboost
    private const int INTERSTITIAL_ADMOB = 2;
    private const int INTERSTITIAL_UNITYADS = 3;
	
	/// <summary>
	/// Unity Ads game id passed to Advertisement.Initialize.
	/// </summary>
	private const string gameId = "YOUR_UNITY_ADS_GAME_ID";
	private const bool enableTestMode = false;

    /// <summary>
    /// Network that ShowInterstitialAD tries first on its next call. It holds one of the
    /// INTERSTITIAL_TYPE_ values, 1 to 4.
    /// </summary>
    private int interstitialNextType = 1;
    private const int INTERSTITIAL_TYPE_CB = 1;
    private const int INTERSTITIAL_TYPE_FACEBOOK = 2;
    private const int INTERSTITIAL_TYPE_ADMOB = 3;
    private const int INTERSTITIAL_TYPE_UNITYADS = 4;
    /// <summary>
    /// One past the last network type. ShowInterstitialAD tries MAX - 1 = 4 networks, and a
    /// showType of 5 wraps back to 1.
    /// </summary>
    private const int INTERSTITIAL_TYPE_MAX = 5;

    /// <summary>
    /// Current Audience Network banner, or null. It is replaced by RequestFacebookBanner and
    /// disposed by DisableAd.
    /// </summary>
    private AdView adBannerView;
    private AudienceNetwork.InterstitialAd interstitialFacebookAd;
    /// <summary>
    /// Set by the Audience Network load callback and cleared when that ad is shown. It is the only
    /// readiness check used for that network.
    /// </summary>
    private bool isFacebookInterstitialLoaded = false;

    /// <summary>
    /// Current AdMob banner, or null. DisableAd only hides it, so EnableAd can show it again.
    /// </summary>
    private BannerView bannerView;
    private GoogleMobileAds.Api.InterstitialAd interstitial;
    /// <summary>
    /// Set in Start, so GetInstance returns null before this component has started.
    /// </summary>
    private static AdBannerManager _instance;

    /// <summary>
    /// PlayerPrefs key where 1 means ads are disabled. WillDisplayAD, IsAdDisabled, DisableAd and
    /// EnableAd all use it.
    /// </summary>
    private const string RECORD_NAME = "AdDisabled";
    private int adDisabled;

    /// <summary>
    /// Banner height in units of a 640-wide reference screen. WillDisplayAD requires at least this
    /// much margin.
    /// </summary>
    public const int DEFINE_BANNER_HEIGHT = 85;

    private bool requesting = false;

    /// <summary>
    /// Vertical position for the Audience Network banner, nudged 10 at a time by TestBannerUp and
    /// TestBannerDown.
    /// </summary>
    private int testY = 620;
    /// <summary>
    /// Matches AdSize.BANNER_HEIGHT_50. It is subtracted from the screen height so the Audience
    /// Network banner sits at the bottom.
    /// </summary>
    private int _facebookBannerHeight = 50;

    void Start()
    {
        // Set first, so GetInstance already works when the callbacks registered below fire.
        _instance = this;

        Debug.Log(MY_AD_LOG + " AdBannerManager  Start enter *****  add test device " );

		// Defaults to 0, so Audience Network stays off until CheckCountry has stored a "true"
		// response and the app restarts.
		int faceBookAdFlagRecord = PlayerPrefs.GetInt(FACEBOOK_ADS_ALLOWED_RECORD, 0);
		if (faceBookAdFlagRecord == 1) {
			facebookAdsAllowedFlag = true;
		} else {
			facebookAdsAllowedFlag = false;
		}

        // Default 3 pins interstitials to Unity Ads until the server returns another mode.
        interstitialConfig = PlayerPrefs.GetInt(INTERSTITIAL_CONFIG_RECORD, 3);

        adDisabled = PlayerPrefs.GetInt(RECORD_NAME, 0);

        // Runs before any banner request. It sets interstitialNextType, which ShowInterstitialAD
        // depends on.
        InterstitialADInit();

        Debug.Log(MY_AD_LOG + " AdBannerManager  InterstitialADInit  pass  " );

        // A banner is requested only when ads are not disabled and the screen leaves enough
        // margin.
        if (WillDisplayAD())
		{
            // Audience Network goes first when allowed; its error callback falls back to
            // RequestAdmobBanner.
            if (facebookAdsAllowedFlag)
            {
                RequestFacebookBanner();
            }
            else
            {
                RequestAdmobBanner();
            }
        }

        // Started by name, so it can only be stopped with StopCoroutine("CheckCountry").
        StartCoroutine("CheckCountry");
    }

    /// <summary>
    /// Makes three sequential web requests: a country lookup, an Audience Network permission check
    /// for that country, and an interstitial mode query. A failed lookup skips only the permission
    /// check; the mode query still runs.
    /// </summary>
    IEnumerator CheckCountry()
    {
        Debug.Log(MY_AD_LOG + "  !!!!!!!! www CheckCountry  starting");
        WWW wwwData = new WWW("http://api.wipmania.com/");  
        yield return wwwData;  
        if (wwwData.error != null)  
        {
            Debug.Log(MY_AD_LOG + "  !!!!!!!! www get country code error:" + wwwData.error);  
        }  
        else  
        {
            Debug.Log(MY_AD_LOG + "  !!!!!!!! www get country code succeed   text=" + wwwData.text);
			// Keeps the text after the first "<br>" (4 characters) as the country code for the
			// next request.
			string cID= wwwData.text.Substring(wwwData.text.IndexOf("<br>")+4);
            Debug.Log(MY_AD_LOG + "  !!!!!!!! www get country code succeed   cID=" + cID);

			string adsCountryURL = "https://adsconfig.example/AdsConfig/FacebookAdsConfig.php?game=GemQuestHero&country=" + cID;
            WWW wwwData1 = new WWW(adsCountryURL);  
            yield return wwwData1;  
            if (wwwData1.error != null)  
            {  
                Debug.Log(MY_AD_LOG + "  !!!!!!!! www get ads config error:" + wwwData1.error);
            }  
            else  
            {
                string res = wwwData1.text.Trim();  
                Debug.Log(MY_AD_LOG + "  !!!!!!!! www get country code succeed   res=" + res);
                // Only the exact trimmed text "true" allows Audience Network; any other reply
                // stores 0. The in-memory flag stays as it is until the next Start.
                if (res.Equals("true"))
                {
                    // Save forces the write to disk, so the setting survives if the app is killed.
                    PlayerPrefs.SetInt(FACEBOOK_ADS_ALLOWED_RECORD, 1);
                    PlayerPrefs.Save();
                    Debug.Log(MY_AD_LOG + "  !!!!!!!! www get country code succeed   set FACEBOOK ads TRUE");
                }
                else
                {
                    PlayerPrefs.SetInt(FACEBOOK_ADS_ALLOWED_RECORD, 0);
                    PlayerPrefs.Save();
                    Debug.Log(MY_AD_LOG + "  !!!!!!!! www get country code succeed   set FACEBOOK ads FLASE");
                }
            }
        }

        string interstitialConfigURL = "https://adsconfig.example/AdsConfig/InterstitialConfig.php?game=GemQuestHero&platform=Google";
        WWW wwwDataInterstitial = new WWW(interstitialConfigURL);
        yield return wwwDataInterstitial;
        if (wwwDataInterstitial.error != null)
        {
            Debug.Log(MY_AD_LOG + "  !!!!!!!! www get interstitial config error:" + wwwDataInterstitial.error);
        }
        else
        {
            string res = wwwDataInterstitial.text.Trim();  
            Debug.Log(MY_AD_LOG + "  !!!!!!!! www get interstitial config succeed   res=" + res);
            // Only "0" to "3" are accepted. Each is applied immediately and persisted; any other
            // reply leaves both the field and the record unchanged.
            if (res.Equals("1"))
            {
                interstitialConfig = 1;
                PlayerPrefs.SetInt(INTERSTITIAL_CONFIG_RECORD, interstitialConfig);
                PlayerPrefs.Save();
                Debug.Log(MY_AD_LOG + "  !!!!!!!! www get interstitial config  interstitialConfig = 1 ");
            }
            else if (res.Equals("2"))
            {
                interstitialConfig = 2;
                PlayerPrefs.SetInt(INTERSTITIAL_CONFIG_RECORD, interstitialConfig);
                PlayerPrefs.Save();
                Debug.Log(MY_AD_LOG + "  !!!!!!!! www get interstitial config  interstitialConfig = 2 ");
            }
            else if (res.Equals("3"))
            {
                interstitialConfig = 3;
                PlayerPrefs.SetInt(INTERSTITIAL_CONFIG_RECORD, interstitialConfig);
                PlayerPrefs.Save();
                Debug.Log(MY_AD_LOG + "  !!!!!!!! www get interstitial config  interstitialConfig = 3 ");
            }
            else if (res.Equals("0"))
            {
                interstitialConfig = 0;
                PlayerPrefs.SetInt(INTERSTITIAL_CONFIG_RECORD, interstitialConfig);
                PlayerPrefs.Save();
                Debug.Log(MY_AD_LOG + "  !!!!!!!! www get interstitial config  interstitialConfig = 0 ");
            }
        }
    }

    // NOTE !!!!!!!!!!!! for chartbooost

    void OnEnable()
    {
        // Subscribes on every enable; OnDisable removes the same handlers, so they never pile up
        // across enable cycles.
        SetupCBDelegates();
    }

    /// <summary>
    /// Connects every Chartboost event to a handler in this class. Each += here must have a
    /// matching -= in OnDisable.
    /// </summary>
    void SetupCBDelegates()
    {
        Chartboost.didInitialize += didInitialize;
        // Interstitial Ad Delegates
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += didDismissInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        // More Apps Delegates
        Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
        Chartboost.didDismissMoreApps += didDismissMoreApps;
        Chartboost.didCloseMoreApps += didCloseMoreApps;
        Chartboost.didClickMoreApps += didClickMoreApps;
        Chartboost.didCacheMoreApps += didCacheMoreApps;
        Chartboost.didDisplayMoreApps += didDisplayMoreApps;
        // Click Delegates
        Chartboost.didFailToRecordClick += didFailToRecordClick;
        // Rewarded Video Delegates
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;

        Chartboost.didCacheInPlay += didCacheInPlay;
        Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;

        Chartboost.willDisplayVideo += willDisplayVideo;
    }

    /// <summary>
    /// Mirrors SetupCBDelegates exactly. A handler left out here would keep this disabled component
    /// subscribed.
    /// </summary>
    void OnDisable()
    {
        Chartboost.didInitialize -= didInitialize;
        // Interstitial Ad Delegates
        Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial -= didDismissInterstitial;
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
        Chartboost.didClickInterstitial -= didClickInterstitial;
        Chartboost.didCacheInterstitial -= didCacheInterstitial;
        Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        // More Apps Delegates
        Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
        Chartboost.didDismissMoreApps -= didDismissMoreApps;
        Chartboost.didCloseMoreApps -= didCloseMoreApps;
        Chartboost.didClickMoreApps -= didClickMoreApps;
        Chartboost.didCacheMoreApps -= didCacheMoreApps;
        Chartboost.didDisplayMoreApps -= didDisplayMoreApps;
        // Click Delegates
        Chartboost.didFailToRecordClick -= didFailToRecordClick;
        // Rewarded Video Delegates
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;

        Chartboost.didCacheInPlay -= didCacheInPlay;
        Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;

        Chartboost.willDisplayVideo -= willDisplayVideo;
    }


    void didInitialize(bool status) {
        Debug.Log(string.Format("didInitialize: {0}", status));
    }

    // Interstitial Delegate callbacks
    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
        Debug.Log(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
    }

    void didDismissInterstitial(CBLocation location) {
        Debug.Log("didDismissInterstitial: " + location);
    }

    void didCloseInterstitial(CBLocation location) {
        Debug.Log("didCloseInterstitial: " + location);
    }

    void didClickInterstitial(CBLocation location) {
        Debug.Log("didClickInterstitial: " + location);
    }

    void didCacheInterstitial(CBLocation location) {
        Debug.Log("didCacheInterstitial: " + location);
    }

    void didDisplayInterstitial(CBLocation location) {
        Debug.Log("didDisplayInterstitial: " + location);
    }

    // More Apps Delegate callbacks
    void didFailToLoadMoreApps(CBLocation location, CBImpressionError error) {
        Debug.Log(string.Format("didFailToLoadMoreApps: {0} at location: {1}", error, location));
    }

    void didDismissMoreApps(CBLocation location) {
        Debug.Log(string.Format("didDismissMoreApps at location: {0}", location));
    }

    void didCloseMoreApps(CBLocation location) {
        Debug.Log(string.Format("didCloseMoreApps at location: {0}", location));
    }

    void didClickMoreApps(CBLocation location) {
        Debug.Log(string.Format("didClickMoreApps at location: {0}", location));
    }

    void didCacheMoreApps(CBLocation location) {
        Debug.Log(string.Format("didCacheMoreApps at location: {0}", location));
    }

    void didDisplayMoreApps(CBLocation location) {
        Debug.Log("didDisplayMoreApps: " + location);
    }

    // Click Delegate callbacks
    void didFailToRecordClick(CBLocation location, CBClickError error) {
        Debug.Log(string.Format("didFailToRecordClick: {0} at location: {1}", error, location));
    }

    // Rewarded Video Delegate callbacks
    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) {
        Debug.Log(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
    }

    void didDismissRewardedVideo(CBLocation location) {
        Debug.Log("didDismissRewardedVideo: " + location);
    }

    void didCloseRewardedVideo(CBLocation location) {
        Debug.Log("didCloseRewardedVideo: " + location);
    }

    void didClickRewardedVideo(CBLocation location) {
        Debug.Log("didClickRewardedVideo: " + location);
    }

    void didCacheRewardedVideo(CBLocation location) {
        Debug.Log("didCacheRewardedVideo: " + location);
    }

    /// <summary>
    /// Always grants 60 coins through UserManager and shows a notice, whatever the reward argument
    /// holds.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward) {
        Debug.Log(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
        UserManager.GetInstance().AddCorns(60);
        MessageWindow.GetInstance().ShowWarning("60 coins rewarded! Thanks for watching!");
    }

    void didDisplayRewardedVideo(CBLocation location) {
        Debug.Log("didDisplayRewardedVideo: " + location);
    }

    void didCacheInPlay(CBLocation location) {
        Debug.Log("didCacheInPlay called: " + location);
    }

    void didFailToLoadInPlay(CBLocation location, CBImpressionError error) {
        Debug.Log(string.Format("didFailToLoadInPlay: {0} at location: {1}", error, location));
    }

    void didPauseClickForConfirmation() {

    }

    void willDisplayVideo(CBLocation location) {
        Debug.Log("willDisplayVideo: " + location);
    }


    /// <summary>
    /// Static and read straight from PlayerPrefs, so it works before any instance exists. It
    /// rescales the screen to 640 wide and halves the height beyond 960. For example, 1080x1920
    /// gives (1137.8 - 960) / 2 = 88.9, which is at least 85, so true; 1080x1800 gives 53.3, so
    /// false.
    /// </summary>
    public static bool WillDisplayAD()
    {
        int adDisabled = PlayerPrefs.GetInt(RECORD_NAME, 0);
        if (adDisabled == 1)
        {
            return false;
        }

        if (((Screen.height * 640f / Screen.width) - 960f) / 2f >= DEFINE_BANNER_HEIGHT) 
        {
            return true;
        }
        else 
        {
            return false;
        }

    }

    /// <summary>
    /// Returns the instance set in Start, or null before then.
    /// </summary>
    public static AdBannerManager GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Reads the disabled flag from PlayerPrefs rather than the adDisabled field, so it reflects
    /// the last value saved by any caller.
    /// </summary>
    public static bool IsAdDisabled()
    {
        int adDisabled = 0;
        adDisabled = PlayerPrefs.GetInt(RECORD_NAME, 0);
        if (adDisabled == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Persists the disabled state. It hides the AdMob banner but keeps it, while the Audience
    /// Network banner is disposed, so EnableAd can only bring back the AdMob one.
    /// </summary>
    public void DisableAd()
    {
        adDisabled = 1;
        PlayerPrefs.SetInt(RECORD_NAME, adDisabled);
        PlayerPrefs.Save();
        if (bannerView != null)
        {
            bannerView.Hide();
        }
        if (adBannerView != null)
        {
            adBannerView.Dispose();
            adBannerView = null;
        }
    }

    /// <summary>
    /// Clears the disabled record and shows any banner that still exists. The Audience Network
    /// banner is placed at half the screen height minus 50, not at the bottom position used on
    /// load.
    /// </summary>
    public void EnableAd()
    {
        adDisabled = 0;
        PlayerPrefs.SetInt(RECORD_NAME, adDisabled);
        PlayerPrefs.Save();
        if (bannerView != null)
        {
            bannerView.Show();
        }
        if (adBannerView != null)
        {
            adBannerView.Show(Screen.height / 2 - 50);
        }
    }

    /// <summary>
    /// Turns off Chartboost auto-caching, so every Chartboost interstitial is cached by explicit
    /// cacheInterstitial calls here and in ShowInterstitialAD.
    /// </summary>
    void InterstitialADInit()
    {
        Chartboost.setShouldDisplayLoadingViewForMoreApps(true);
        Chartboost.setAutoCacheAds(false);
		
		// Checks UserManager's AdDisabled, not this class's record. When it is set, no
		// interstitial, including the AdMob one, is created here.
		if(!UserManager.GetInstance().AdDisabled){
	        Debug.Log("MyAdLog   @@@@@@@@@@@@@@@@@@@@@@@@@@@@  Start  call CBBinding init");
			Chartboost.cacheInterstitial(CBLocation.Default);
	        Chartboost.cacheMoreApps(CBLocation.Default);
	        RequestInterstitial();
            RequestFacebookInterstitial();
		}

        if (Advertisement.isSupported)
        {
            // Unity Ads is initialized even when ads are disabled; it only depends on platform
            // support.
            Advertisement.Initialize(gameId, enableTestMode);
        }

        // Starts the rotation at Chartboost in mode 0; modes 1 to 3 replace that with their pinned
        // network.
        interstitialNextType = GetNextInterstitialType(INTERSTITIAL_TYPE_CB);
    }

    /// <summary>
    /// Shows at most one interstitial, then refreshes caches according to which network was used.
    /// It reads interstitial.IsLoaded() directly and so relies on InterstitialADInit having created
    /// the AdMob ad under the same UserManager check.
    /// </summary>
    public void ShowInterstitialAD()
    {
        if(!UserManager.GetInstance().AdDisabled) {

            Debug.Log(MY_AD_LOG + "MMMMMMMMMMM  CB cache = " + Chartboost.hasInterstitial(CBLocation.Default));
            Debug.Log(MY_AD_LOG + "  MMMMMMMMMMM  Facebook cache =" + isFacebookInterstitialLoaded);
            Debug.Log(MY_AD_LOG + "MMMMMMMMMMM  Admob cache = " + interstitial.IsLoaded());
            if (Advertisement.isSupported)
            {
                Debug.Log(MY_AD_LOG + "MMMMMMMMMMM  Unity ads cache = " + Advertisement.IsReady());
            }

            // Tries the remembered network first, then the following ones in order, wrapping
            // around.
            int showType = interstitialNextType;
            // Stays 0 when no network had an ad ready, which makes the refresh step below request
            // from all networks.
            int loadedType = 0;

            // Four passes cover types 1 to 4 once. Setting i to 100 ends the loop after a
            // successful show. For example, with next type 2, Audience Network not loaded and
            // AdMob loaded, the second pass shows AdMob and sets the next type from type 4.
            for (int i = 0; i < INTERSTITIAL_TYPE_MAX - 1; i++)
            {
                switch (showType)
                {
                    case INTERSTITIAL_TYPE_CB:
                        //  chartboost ad
                        if (Chartboost.hasInterstitial(CBLocation.Default))
                        {
                            Debug.Log(MY_AD_LOG + "  ShowInterstitialAD  enter  Displayed Chartboost ==== ");
                            i = 100;
                            // In mode 0 the next call starts one step past the network just shown;
                            // pinned modes always return their own network.
                            interstitialNextType = GetNextInterstitialType(INTERSTITIAL_TYPE_FACEBOOK);
                            Chartboost.showInterstitial(CBLocation.Default);
                            loadedType = INTERSTITIAL_TYPE_CB;
                        }
                        break;

                    case INTERSTITIAL_TYPE_FACEBOOK:
                        if (facebookAdsAllowedFlag && isFacebookInterstitialLoaded)
                        {
                            Debug.Log(MY_AD_LOG + "  ShowInterstitialAD  enter  Displayed Facebook Interstitial ==== ");
                            i = 100;
                            interstitialNextType = GetNextInterstitialType(INTERSTITIAL_TYPE_ADMOB);
                            interstitialFacebookAd.Show();
                            // Cleared so the same Audience Network ad is not shown twice; a new
                            // one is requested in the refresh step.
                            isFacebookInterstitialLoaded = false;
                            Debug.Log(MY_AD_LOG + "Has cached facebook ads. Display it");
                            loadedType = INTERSTITIAL_TYPE_FACEBOOK;
                        }
                        break;

                    case INTERSTITIAL_TYPE_ADMOB:
                        // admob
                        if (interstitial.IsLoaded())
                        {
                            Debug.Log(MY_AD_LOG + "  ShowInterstitialAD  enter  Displayed AdMob ==== ");
                            i = 100;
                            interstitialNextType = GetNextInterstitialType(INTERSTITIAL_TYPE_UNITYADS);
                            interstitial.Show();
                            loadedType = INTERSTITIAL_TYPE_ADMOB;
                        }
                        break;

                    case INTERSTITIAL_TYPE_UNITYADS:
                        // unity ads
                        {
                            if (Advertisement.IsReady())
                            {
                                Debug.Log(MY_AD_LOG + "  ShowInterstitialAD  enter  Displayed unity ads ==== ");
                                i = 100;
                                interstitialNextType = GetNextInterstitialType(INTERSTITIAL_TYPE_CB);
                                Advertisement.Show();
                                loadedType = INTERSTITIAL_TYPE_UNITYADS;
                            }
                        }
                        break;
                }

                // Advances even after a show, but that is harmless because the loop exits. From 4
                // it goes to 5 and wraps to 1.
                showType++;
                if (showType >= INTERSTITIAL_TYPE_MAX)
                {
                    showType = INTERSTITIAL_TYPE_CB;
                }
            }

            // 每次显示都更新缓存
            switch (loadedType)
            {
                // Nothing was ready, so it requests fresh AdMob, Audience Network and Chartboost
                // interstitials. RequestInterstitial destroys any AdMob ad already loading.
                case 0:
                    Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache all ADS");
					RequestInterstitial();
                    RequestFacebookInterstitial();
					Chartboost.cacheInterstitial(CBLocation.Default);
                    break;

                // After a Chartboost show, it re-caches Chartboost and AdMob only if they are not
                // ready. Audience Network is always re-requested, which discards any ad it had
                // loaded.
                case INTERSTITIAL_TYPE_CB:
                    Debug.Log(MY_AD_LOG + "  MMMMMMMMMMM  start cache CB and unity and Admob");
					if (!Chartboost.hasInterstitial(CBLocation.Default))
                    {
                        Debug.Log(MY_AD_LOG + "_+_+_+_+_+_+_+_+  start cache CB");
                        Chartboost.cacheInterstitial(CBLocation.Default);
                    }

                    if (!interstitial.IsLoaded())
                    {
                        Debug.Log(MY_AD_LOG + "_+_+_+_+_+_+_+_+  start cache Admob");
                        RequestInterstitial();
                    }

                    RequestFacebookInterstitial();
                    break;

                // The Audience Network ad was just used, but no new one is requested here. Only
                // Chartboost and AdMob are refilled when empty.
                case INTERSTITIAL_TYPE_FACEBOOK:
                    Debug.Log(MY_AD_LOG + "MMMMMMMMMMM  start cache CB and Admob");
                    if (!Chartboost.hasInterstitial(CBLocation.Default))
                    {
                        Debug.Log(MY_AD_LOG + "_+_+_+_+_+_+_+_+  start cache CB");
                        Chartboost.cacheInterstitial(CBLocation.Default);
                    }

                    if (!interstitial.IsLoaded())
                    {
                        Debug.Log(MY_AD_LOG + "_+_+_+_+_+_+_+_+  start cache ADmob");
                        RequestInterstitial();
                    }
                    break;

                // AdMob is not requested here because HandleInterstitialClosed reloads it when the
                // shown ad closes.
                case INTERSTITIAL_TYPE_ADMOB:
                    Debug.Log(MY_AD_LOG + "MMMMMMMMMMM  start cache CB and Upsight");
                    if (!Chartboost.hasInterstitial(CBLocation.Default))
                    {
                        Debug.Log(MY_AD_LOG + "_+_+_+_+_+_+_+_+  start cache CB");
                        Chartboost.cacheInterstitial(CBLocation.Default);
                    }

                    RequestFacebookInterstitial();
                    break;

                // Unity Ads has no cache call in this class; only the other three networks are
                // refilled.
                case INTERSTITIAL_TYPE_UNITYADS:
                    if (!Chartboost.hasInterstitial(CBLocation.Default))
                    {
                        Debug.Log(MY_AD_LOG + "_+_+_+_+_+_+_+_+  start cache CB");
                        Chartboost.cacheInterstitial(CBLocation.Default);
                    }

                    if (!interstitial.IsLoaded())
                    {
                        Debug.Log(MY_AD_LOG + "_+_+_+_+_+_+_+_+  start cache Admob");
                        RequestInterstitial();
                    }

                    RequestFacebookInterstitial();
                    break;
            }
        }
    }

    /// <summary>
    /// Maps the interstitial mode to the network to try next. Modes 1, 2 and 3 return types 1, 3
    /// and 4. Mode 0, or any unknown mode, returns ccType unchanged, which keeps the round robin
    /// going.
    /// </summary>
    private int GetNextInterstitialType(int ccType)
    {
        if (interstitialConfig == INTERSTITIAL_CHARTBOOST)
        {
            return INTERSTITIAL_TYPE_CB;
        }
        else if (interstitialConfig == INTERSTITIAL_ADMOB)
        {
            return INTERSTITIAL_TYPE_ADMOB;
        }
        else if (interstitialConfig == INTERSTITIAL_UNITYADS)
        {
            return INTERSTITIAL_TYPE_UNITYADS;
        }
        else
        {
            return ccType;
        }
    }

    /// <summary>
    /// Moves the Audience Network banner up by 10 and logs the new position; it only applies when
    /// that banner exists.
    /// </summary>
    public void TestBannerUp()
    {
        if (adBannerView != null)
        {
            testY -= 10;
            adBannerView.Show(testY);
        }
        Debug.Log("testY=" + testY);
        MyUIRoot.GetInstance().DisplayTestText();
    }

    /// <summary>
    /// Moves the Audience Network banner down by 10, the counterpart of TestBannerUp.
    /// </summary>
    public void TestBannerDown()
    {
        if (adBannerView != null)
        {
            testY += 10;
            adBannerView.Show(testY);
        }
        Debug.Log("testY=" + testY);
        MyUIRoot.GetInstance().DisplayTestText();
    }

    /// <summary>
    /// Disposes any previous Audience Network banner, then creates, registers and loads a 50-high
    /// one. The local named bannerView shadows the AdMob field of the same name, so the delegates
    /// below refer to the Audience Network view.
    /// </summary>
    private void RequestFacebookBanner()
    {
        Debug.Log("MyAdLog   RequestFacebookBanner enter---");
        if (adBannerView != null)
        {
            adBannerView.Dispose();
            adBannerView = null;
        }

        AdView bannerView = new AdView(facebookBannerId, AudienceNetwork.AdSize.BANNER_HEIGHT_50);
        adBannerView = bannerView;
        adBannerView.Register(this.gameObject);

        bannerView.AdViewDidLoad = (delegate()
        {
            Debug.Log("MyAdLog Ad view loaded. Show y pos=" + (Screen.height / 2 - 50 ));
            Debug.Log("MyAdLog Ad view loaded. Show Density=" + DisplayMetricsAndroid.Density);
            Debug.Log("MyAdLog Ad view loaded. Show DensityDPI=" + DisplayMetricsAndroid.DensityDPI);
            Debug.Log("MyAdLog Ad view loaded. Show WidthPixels=" + DisplayMetricsAndroid.WidthPixels);
            Debug.Log("MyAdLog Ad view loaded. Show HeightPixels=" + DisplayMetricsAndroid.HeightPixels);
            Debug.Log("MyAdLog Ad view loaded. Show ScaledDensity=" + DisplayMetricsAndroid.ScaledDensity);
            Debug.Log("MyAdLog Ad view loaded. Show XDPI=" + DisplayMetricsAndroid.XDPI);
            Debug.Log("MyAdLog Ad view loaded. Show YDPI=" + DisplayMetricsAndroid.YDPI);

            // Positions the banner at the bottom, in density-scaled units. For example, a height
            // of 1920 with a scaled density of 3 gives 640 - 50 = 590.
            adBannerView.Show(Screen.height / DisplayMetricsAndroid.ScaledDensity - _facebookBannerHeight);
        });
        bannerView.AdViewDidFailWithError = delegate(string error)
        {
            Debug.Log("MyAdLog Ad view failed to load with error: " + error);
            // On failure it falls back to an AdMob banner instead of retrying Audience Network.
            RequestAdmobBanner();
        };
        bannerView.AdViewWillLogImpression = (delegate()
        {
            Debug.Log("MyAdLog Ad view logged impression.");
        });
        bannerView.AdViewDidClick = (delegate()
        {
            Debug.Log("MyAdLog Ad view clicked.");
        });

        // Initiate a request to load an ad.
        bannerView.LoadAd();
    }
		
    /// <summary>
    /// Destroys any existing AdMob banner before making a new one, so only one is live. Its failure
    /// handler calls back into this method.
    /// </summary>
    private void RequestAdmobBanner()
    {

		Debug.Log("MyAdLog   RequestAdmobBanner enter---");
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }

        // Create a smart banner at the bottom of the screen.
        bannerView = new BannerView(admobBannerId, GoogleMobileAds.Api.AdSize.SmartBanner, AdPosition.Bottom);
        // Register for ad events.
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdOpening += HandleAdOpened;
        bannerView.OnAdClosed += HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;

        // Load a banner ad.
        bannerView.LoadAd(createAdRequest());
	}

    /// <summary>
    /// Returns immediately unless Audience Network is allowed. Otherwise it replaces any earlier
    /// interstitial with a new registered one; the load callback sets isFacebookInterstitialLoaded.
    /// The local named interstitial shadows the AdMob field of the same name.
    /// </summary>
    private void RequestFacebookInterstitial()
    {
        if (!facebookAdsAllowedFlag) return;

        Debug.Log("MyAdLog   RequestFacebookInterstitial  enter  facebookAdsAllowedFlag=" + facebookAdsAllowedFlag);

        if (interstitialFacebookAd != null)
        {
            interstitialFacebookAd.Dispose();
            interstitialFacebookAd = null;
        }

        AudienceNetwork.InterstitialAd interstitial = new AudienceNetwork.InterstitialAd(facebookInterstitialId);
        interstitialFacebookAd = interstitial;
        interstitialFacebookAd.Register(this.gameObject);

        interstitial.InterstitialAdDidLoad = (delegate()
        {
            Debug.Log("MyAdLog Facebook Interstitial ad loaded.");
            isFacebookInterstitialLoaded = true;
        });
        interstitial.InterstitialAdDidFailWithError = delegate(string error)
        {
            Debug.Log("MyAdLog Facebook Interstitial ad failed to load with error: " + error);
        };
        interstitial.InterstitialAdWillLogImpression = (delegate()
        {
            Debug.Log("MyAdLog Facebook Interstitial ad logged impression.");
        });
        interstitial.InterstitialAdDidClick = (delegate()
        {
            Debug.Log("MyAdLog Facebook Interstitial ad clicked.");
        });

        interstitialFacebookAd.LoadAd();

    }

    /// <summary>
    /// Replaces the AdMob interstitial with a fresh one and starts loading it. It is called at
    /// init, from the refresh step in ShowInterstitialAD, and after each close.
    /// </summary>
    private void RequestInterstitial()
    {
        Debug.Log("MyAdLog   RequestInterstitial  enter");
        // Clean up interstitial ad before creating a new one.
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }

        // Create an interstitial.
        interstitial = new GoogleMobileAds.Api.InterstitialAd(admobInterstitialId);
        // Register for ad events.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        // Load an interstitial ad.
        interstitial.LoadAd(createAdRequest());
    }

    // Returns an ad request with custom ad targeting.
    private AdRequest createAdRequest()
    {
        // Every AdMob banner and interstitial request uses this same fixed set of targeting
        // values.
        return new AdRequest.Builder()
        .AddKeyword("game")
          .SetGender(Gender.Male)
          .SetBirthday(new DateTime(1985, 1, 1))
          .TagForChildDirectedTreatment(false)
          .AddExtra("color_bg", "9B30FF")
          .Build();
    }

    /// <summary>
    /// Shows only an AdMob interstitial that has finished loading, and otherwise just logs.
    /// </summary>
    private void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            MonoBehaviour.print("Interstitial is not ready yet.");
        }

    }


    #region banner callback handlers

    /// <summary>
    /// Shows the banner once it has loaded, unless ads were disabled in the meantime. This keeps a
    /// reloaded banner hidden after DisableAd.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("MyAdLog Admob banner HandleAdLoaded event received.");
        if (!IsAdDisabled())
        {
            bannerView.Show();
        }
    }

    /// <summary>
    /// Requests a new banner right away, so failures keep causing new requests with no delay.
    /// </summary>
    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("MyAdLog Admob banner HandleFailedToReceiveAd event received with message: "
            + args.Message);

        RequestAdmobBanner();
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("MyAdLog Admob banner HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("MyAdLog Admob banner HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("MyAdLog Admob banner HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("MyAdLog Admob banner HandleAdLeftApplication event received");
    }

    #endregion


    #region Interstitial callback handlers

    /// <summary>
    /// Logs the load only; ShowInterstitialAD checks readiness itself with IsLoaded.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        Debug.Log("MyAdLog   HandleInterstitialLoaded event received.");
        MonoBehaviour.print("HandleInterstitialLoaded event received.");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("MyAdLog   HandleInterstitialFailedToLoad event received with message: "
            + args.Message);
        MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: "
            + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosing event received");
    }

    /// <summary>
    /// Loads the next AdMob interstitial as soon as the shown one closes. This is why the refresh
    /// step after an AdMob show does not request one.
    /// </summary>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosed event received");
        RequestInterstitial();
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received");
    }

    #endregion
}
