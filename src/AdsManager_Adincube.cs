/*
 * Shows AdinCube interstitial, banner and rewarded video ads, and records rewarded completions in
 * the player profile. Init must run first: it sets the app key, starts interstitial and rewarded
 * loading, and subscribes to the SDK events that set isVedioFetch and OnBannerLoaded and finish
 * rewarded videos. Interstitials are limited by the no-ads purchase and a minimum gap read from
 * the data table. The flag isShowingVedioAds is raised when a rewarded video starts and lowered
 * when it completes, so ShowAppBackPic does not stack an interstitial on a playing video.
 */
using UnityEngine;
using wuxingogo.Runtime;

/// <summary>
/// AdsManager Adincube
/// </summary>
public class AdsManager_Adincube : AdsManager {

    /// <summary>
    /// Set by the rewarded fetch event and cleared each time a rewarded video is shown.
    /// </summary>
    public bool isVedioFetch;

    const string Prefix = "AdinCube : ";

    private bool isShowingVedioAds = false;

    public System.Action OnRewardVedioFinish;

    /// <summary>
    /// Raised by the banner loaded event; ShowBanner does nothing until it is true.
    /// </summary>
    public bool OnBannerLoaded;


    public override void Init() {
        AdinCube.SetAndroidAppKey("YOUR_ADINCUBE_APP_KEY");

        AdinCube.Interstitial.Init();
        AdinCube.Rewarded.Fetch();

        AdinCubeRewardedEventManager.OnAdCompleted += OnPlayVedioAdsFinish;
        AdinCubeRewardedEventManager.OnAdFetched += OnVedioFetch;

        AdinCubeBannerEventManager.OnAdLoaded += () =>
        {
            OnBannerLoaded = true;
        };
    }

    [XAttribute]
    public override void ShowPic(string addString = "") {
        if (OverallScript.self.profile.has_noAds) {
            return;
        }

        var lastShowPicTime = OverallScript.self.profile.last_AdsTime;
        OverallScript.self.profile.SaveGame();
        var now = System.DateTime.Now;

        var deltaTime = now - lastShowPicTime;
        Debug.Log("delta.TotalSeconds : " + deltaTime.TotalSeconds);

        if (AdinCube.Interstitial.IsReady()) {
            // With a gap of 60 seconds, 30 seconds since the last ad skips it and 90 shows it; a
            // zero or negative gap, as after the clock is set back, also shows it.
            if (deltaTime.TotalSeconds > Data.DataTable.Inst.InterstitialAds_DeltaTime || deltaTime.TotalSeconds <= 0) {
                OverallScript.self.profile.last_AdsTime = System.DateTime.Now;
                Debug.Log(Prefix + "Interstitial Vedio");
                AdinCube.Interstitial.Show();
            }
        }
    }

    public override void ShowBanner() {
        if (!OverallScript.self.profile.has_noAds && OnBannerLoaded)
            AdinCube.Banner.Show(AdinCube.Banner.Size.BANNER, AdinCube.Banner.Position.BOTTOM);
    }

    public override void HideBanner() {
        AdinCube.Banner.Hide();
    }

    void OnVedioFetch() {
        isVedioFetch = true;
    }

    /// <summary>
    /// A set OnRewardVedioFinish replaces the default handling: the counters and the popup are
    /// skipped. Either way the video is no longer playing.
    /// </summary>
    void OnPlayVedioAdsFinish() {
        isShowingVedioAds = false;
        if (OnRewardVedioFinish == null) {
            Debug.Log(Prefix + "OnPlayVedioAdsFinish");
            OverallScript.self.profile.watchAd_count += 1;
            OverallScript.self.profile.PlayAdsTimes += 1;
            OverallScript.self.uis.ShowPopup(UIPopup.RewardAdDone);
        } else {
            OnRewardVedioFinish.Invoke();
        }
    }

    /// <summary>
    /// Returns true whether or not a video was ready and shown.
    /// </summary>
    public override bool ShowReward() {
        if (AdinCube.Rewarded.IsReady()) {
            isShowingVedioAds = true;
            AdinCube.Rewarded.Show();
            // Fetches the next video right after showing, so one may be ready for the following
            // call.
            AdinCube.Rewarded.Fetch();
            Debug.Log(Prefix + "Rewarded Vedio");
            isVedioFetch = false;
        }
        return true;
    }

    public override void ShowAppBackPic() {
        Debug.Log(Prefix + "ShowAppBackPic call");
        if (!isShowingVedioAds)
            this.ShowPic();
    }
}
