// Stand-in for the Appodeal ad network SDK (AppodealAds.Unity.Api/Common): records every call and, on show, calls the set listener back at once as the network would.
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener
	{
		void onInterstitialLoaded();
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClicked();
		void onInterstitialClosed();
	}

	public interface IBannerAdListener
	{
		void onBannerLoaded();
		void onBannerFailedToLoad();
		void onBannerShown();
		void onBannerClicked();
	}

	public interface ISkippableVideoAdListener
	{
		void onSkippableVideoLoaded();
		void onSkippableVideoFailedToLoad();
		void onSkippableVideoShown();
		void onSkippableVideoFinished();
		void onSkippableVideoClosed();
	}

	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoLoaded();
		void onRewardedVideoFailedToLoad();
		void onRewardedVideoShown();
		void onRewardedVideoFinished(int amount, string name);
		void onRewardedVideoClosed();
	}
}

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		const int INTERSTITIAL = 1, SKIPPABLE_VIDEO = 2, REWARDED_VIDEO = 128;
		/// <summary>
		/// Every rewarded video here pays this fixed amount and name, where the SDK reports the
		/// reward configured for the app.
		/// </summary>
		const int rewardAmount = 1;
		const string rewardName = "reward";

		// stand-in only: every call, in order, e.g. "initialize 129", "show 128 rewarded_video"
		public static readonly List<string> calls = new List<string>();
		static int initialized;
		static IInterstitialAdListener interstitial;
		static ISkippableVideoAdListener skippable;
		static IRewardedVideoAdListener rewarded;

		internal static void Reset() { calls.Clear(); initialized = 0; interstitial = null; skippable = null; rewarded = null; }

		public static void setLogging(bool logging) { calls.Add("setLogging " + logging); }
		public static void setTesting(bool testing) { calls.Add("setTesting " + testing); }
		public static void confirm(int adTypes) { calls.Add("confirm " + adTypes); }
		public static void setInterstitialCallbacks(IInterstitialAdListener listener) { calls.Add("setInterstitialCallbacks"); interstitial = listener; }
		public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) { calls.Add("setSkippableVideoCallbacks"); skippable = listener; }
		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { calls.Add("setRewardedVideoCallbacks"); rewarded = listener; }
		/// <summary>
		/// The app key is ignored and nothing is fetched, unlike the SDK.
		/// </summary>
		public static void initialize(string appKey, int adTypes) { calls.Add("initialize " + adTypes); initialized |= adTypes; }

		// shows the first initialized type asked for (rewarded video, interstitial, skippable video);
		// false when none of them was initialized
		public static bool show(int adTypes, string placement)
		{
			calls.Add("show " + adTypes + " " + placement);
			// No ad has to load first here: a type counts as ready once it is initialized, so show
			// can succeed where the SDK would return false.
			int can = adTypes & initialized;
			if ((can & REWARDED_VIDEO) != 0)
			{
				if (rewarded != null) { rewarded.onRewardedVideoLoaded(); rewarded.onRewardedVideoShown(); rewarded.onRewardedVideoFinished(rewardAmount, rewardName); rewarded.onRewardedVideoClosed(); }
			}
			else if ((can & INTERSTITIAL) != 0)
			{
				if (interstitial != null) { interstitial.onInterstitialLoaded(); interstitial.onInterstitialShown(); interstitial.onInterstitialClosed(); }
			}
			else if ((can & SKIPPABLE_VIDEO) != 0)
			{
				if (skippable != null) { skippable.onSkippableVideoLoaded(); skippable.onSkippableVideoShown(); skippable.onSkippableVideoFinished(); skippable.onSkippableVideoClosed(); }
			}
			else return false;
			return true;
		}
	}
}
