using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

/// <summary>
/// Singleton ad driver; CheckOnRelease lets a release check reject builds left with Testing or
/// Confirm on.
/// </summary>
public class Ads : OnReleaseGameCheck, IInterstitialAdListener, IBannerAdListener, ISkippableVideoAdListener, IRewardedVideoAdListener
{

    public bool Logging;
    public bool Testing;
    public bool Confirm;
    public static Ads me;
    string appKey = "YOUR_APPODEAL_APP_KEY";
    bool wasInited;
    float time_start = nTime.Ms;
    float lastShowRewardVideo;

    void Awake()
    {
        me = this;
    }

    void Update()
    {
        // Fires one VideoMoney about 20 s after start for old builds; zeroing time_start keeps it
        // from repeating, and the time_start > 0 guard needs that.
        if (wasInited && BuildVersion.me.isOldVersion() && nTime.Ms - time_start > 20000f && time_start > 0f)
        {
            me.VideoMoney();
            time_start = 0f;
            Debug.Log("video money-----------------------------------");
        }
        // Init stays deferred until the server reply marks this build as old, since isOldVersion
        // is false while the reply is awaited.
        if (!wasInited && BuildVersion.me.isOldVersion())
        {
            Init();
        }
        // Shows a rewarded video every 4 minutes (240000 ms) once inited.
        if (wasInited && nTime.Ms - lastShowRewardVideo > 4 * 60f * 1000f)
        {
            lastShowRewardVideo = nTime.Ms;
            showRewardedVideo();
        }
    }

    public override bool CheckOnRelease()
    {
        if (Testing || Confirm)
        {
            Debug.LogError("AppodealApi Testing || Confirm now true, must be false", this);
            return false;
        }
        return true;
    }

    public void Init()
    {
        if (wasInited)
        {
            return;
        }
        wasInited = true;
        // Backdating by 270000 ms puts the first periodic rewarded video past the 240000 ms gate
        // at once.
        lastShowRewardVideo = nTime.Ms - 270000f;
        Appodeal.setLogging(Logging);
        Appodeal.setTesting(Testing);
        if (Confirm)
        {
            Appodeal.confirm(2);
        }
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setSkippableVideoCallbacks(this);
        Appodeal.setRewardedVideoCallbacks(this);
        // Only interstitial (1) and rewarded video (128) are initialized, though skippable video
        // callbacks are set.
        Appodeal.initialize(appKey, 1 | 128);
    }

    /// <summary>
    /// Shows an interstitial or video only for builds judged old; Init does nothing if already run.
    /// </summary>
    internal void CanShowBanner()
    {
        if (BuildVersion.me.isOldVersion())
        {
            Init();
            showInterstitialOrVideo();
        }
    }

    /// <summary>
    /// Logs the analytics event, then shows a rewarded video and restarts the 4 minute timer.
    /// </summary>
    internal void VideoMoney()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Analytics.CustomEvent("VideoMoney", new Dictionary<string, object> {
                    { "platform", "Android" }
                });
        }
        else
        {
            Analytics.CustomEvent("VideoMoney", new Dictionary<string, object> {
                    { "platform", "iOS" }
                });
        }
        // Init is idempotent, so this may run before or after the Update path inits.
        Init();
        lastShowRewardVideo = nTime.Ms;
        showRewardedVideo();
    }

    void showInterstitial()
    {
        Appodeal.show(1, "on_interstitial_button_press");
    }

    void showSkippableVideo()
    {
        Appodeal.show(2, "custom_placement");
    }

    void showRewardedVideo()
    {
        Appodeal.show(128, "rewarded_video");
    }

    public void showInterstitialOrVideo()
    {
        // 3 combines the interstitial (1) and skippable video (2) flags.
        Appodeal.show(3, "");
    }

    // Called when banner loaded
    public void onBannerLoaded()
    {
        print("Banner loaded");
    }

    // Called when banner failed to load
    public void onBannerFailedToLoad()
    {
        print("Banner failed");
    }

    // Called when banner is shown
    public void onBannerShown()
    {
        print("Banner opened");
    }

    // Called when banner is clicked
    public void onBannerClicked()
    {
        print("banner clicked");
    }

    // Called when interstitial is loaded
    public void onInterstitialLoaded()
    {
        print("Interstitial loaded");
    }

    // Called when interstitial failed to load
    public void onInterstitialFailedToLoad()
    {
        print("Interstitial failed");
    }

    // Called when interstitial is shown
    public void onInterstitialShown()
    {
        print("Interstitial opened");
    }

    // Called when interstitial is clicked
    public void onInterstitialClicked()
    {
        print("Interstitial clicked");
    }

    // Called when interstitial is closed
    public void onInterstitialClosed()
    {
        print("Interstitial closed");
    }

    // Called when skippable video is loaded
    public void onSkippableVideoLoaded()
    {
        print("Skippable Video loaded");
    }

    // Called when skippable video failed to load
    public void onSkippableVideoFailedToLoad()
    {
        print("Skippable Video failed");
    }

    // Called when skippable video is shown
    public void onSkippableVideoShown()
    {
        print("Skippable Video opened");
    }

    // Called when skippable video is closed
    public void onSkippableVideoClosed()
    {
        print("Skippable Video closed");
    }

    // Called when skippable video has finished
    public void onSkippableVideoFinished()
    {
        print("Skippable Video finished");
    }

    // Called when non skippable video is loaded
    public void onNonSkippableVideoLoaded()
    {
        print("NonSkippable Video loaded");
    }

    // Called when non skippable video failed to load
    public void onNonSkippableVideoFailedToLoad()
    {
        print("NonSkippable Video failed");
    }

    // Called when non skippable video is shown
    public void onNonSkippableVideoShown()
    {
        print("NonSkippable Video opened");
    }

    // Called when non skippable video is closed
    public void onNonSkippableVideoClosed()
    {
        print("NonSkippable Video closed");
    }

    // Called when non skippable video has finished
    public void onNonSkippableVideoFinished()
    {
        print("NonSkippable Video finished");
    }

    // Called when rewarded video is loaded
    public void onRewardedVideoLoaded()
    {
        print("Rewarded Video loaded");
    }

    // Called when rewarded video failed to load
    public void onRewardedVideoFailedToLoad()
    {
        // Sets the timer 3 minutes back, so the 4 minute gate lets the next try through after 1
        // minute: now - 240000 + 60000.
        lastShowRewardVideo = nTime.Ms - 4 * 60f * 1000f + 1 * 60f * 1000f;
        print("Rewarded Video failed");
    }

    // Called when rewarded video is shown
    public void onRewardedVideoShown()
    {
        print("Rewarded Video opened");
    }

    // Called when rewarded video has finished
    public void onRewardedVideoFinished(int amount, string name)
    {
        // The grant is a fixed 5000 and ignores the amount passed in.
        Money.Add(5000, "RewardedVideo");
        print("Rewarded Video Reward: " + amount + " " + name);
    }

    // Called when rewarded video is closed
    public void onRewardedVideoClosed()
    {
        print("Rewarded Video closed");
    }
}
