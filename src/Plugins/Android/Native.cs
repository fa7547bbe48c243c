/*
 * Bridges Unity to Android helper classes. Each call builds an AndroidJavaClass from the bundle
 * identifier plus a class name and invokes one of its static Java methods. Most calls return early
 * or give fixed values in non-release builds, so editor runs never reach Java.
 * GetApplicationBootTime sets the shared isNativeTimeReceived flag that IsNativeTimeReceived
 * reports.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public static class Native {

	/// <summary>
	/// True only after GetApplicationBootTime parsed a time, or ran in a non-release build.
	/// </summary>
	private static bool isNativeTimeReceived = false;

	public static void ShowIndicator()
	{
		if (!Property.release) {
			return;
		}
		return;
	}

	public static void HideIndicator()
	{
		if(!Property.release) {
			return;
		}
		return;
	}

	public static void RequestPurchase(int index) {
		// The index is passed unchanged to requestMarket.
		AndroidJavaClass inAppBillingHelper = new AndroidJavaClass(Property.BundleIdentifier + ".InAppBillingHelper");
		inAppBillingHelper.CallStatic("requestMarket", index);
	}

	public static void TrackPageView(string page) {
		// Page views are sent only in release builds with analytics enabled.
		if(!Property.release) {
			return;
		}
		if(!Property.analytics) {
			return;
		}
		AndroidJavaClass analyticsHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AnalyticsHelper");
		analyticsHelper.CallStatic("trackPageView", page);
	}

	public static void goReview() {
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			appHelper.CallStatic("goReview");
		}
	}

	public static void goDeveloperSite() {
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			appHelper.CallStatic("goDeveloperSite");
		}
	}

	public static bool getScreenLockMode() {
		// Non-release builds report screen lock as on.
		if(!Property.release) {
			return true;
		}
		bool res = true;
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			String tmp = appHelper.CallStatic<String>("getScreenLockMode");
			// Java returns text; only exactly "true" counts as on.
			res = tmp.Equals("true");
		}
		return res;
	}

	public static void setScreenLockMode(bool flag) {
		if(!Property.release) {
			return;
		}
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			// Sent as the strings "true"/"false", matching what getScreenLockMode parses.
			appHelper.CallStatic("setScreenLockMode", flag?"true":"false");
		}
	}

	public static int getSoundResume() {
		if(!Property.release) {
			return 0;
		}
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			return appHelper.CallStatic<int>("getSoundResume");
		}

		return 0;
	}



	public static bool IsAdsRemoved() {
		// Non-release builds treat ads as removed; in release, Java returns 1 for removed.
		if(!Property.release) {
			return true;
		}
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			int res = appHelper.CallStatic<int>("isAdsRemoved");
			return res == 1;
		}

		return false;
	}

    public static void SetShopMenuButton(bool flag) {
		if(!Property.release) {
			return ;
		}

		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		appHelper.CallStatic("setShopMode", flag);
	}

	public static bool IsDailyPresentEnable()
	{
		// Non-release builds always allow the daily present.
		if(!Property.release) {
			return true;
		}

		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		int res = appHelper.CallStatic<int>("isDailyPresentEnable");
		return res == 1;
	}

	public static bool IsNativeTimeReceived()
	{
		return isNativeTimeReceived;
	}

	public static DateTime GetApplicationBootTime()
	{
		if(!Property.release) {
			// Non-release builds report success with DateTime.MinValue as the time.
			isNativeTimeReceived = true;
			return DateTime.MinValue;
		}

		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		String value = appHelper.CallStatic<String>("getApplicationBootTime");
		// Reset first so the flag turns true only if parsing below succeeds.
		isNativeTimeReceived = false;
		
		if( value != null && !value.Equals(string.Empty) ){
			try {
				// DateTime.Parse uses the current culture and throws on unparsable text, which
				// returns MinValue here. Callers tell success from failure through
				// IsNativeTimeReceived, not the value.
				DateTime time = DateTime.Parse(value);
				isNativeTimeReceived = true;
				return time;
			}
			catch(Exception e) {
				if(!Property.release) {
					UnityEngine.Debug.Log(e.Message);
				}
				return DateTime.MinValue;
			}
		}else{
			return DateTime.MinValue;
		}
	}

	public static void applicationQuit() {
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			appHelper.CallStatic("quit");
		}
	}

	public static void agecheck() {
		if(!Property.release) {
			return;
		}

		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			appHelper.CallStatic("agecheck");
		}
	}

	public static bool GetApplicationBootFlag()
	{
		return true;
	}
    
    public static String RequestInviteCreate() {
		// The using block disposes the Java class handle after the call.
		using (AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper")) {
			return kumaApiHelper.CallStatic<String>("RequestInviteCreate");
		}
    }

    public static void ShowInviteInput() {
        AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("StartInviteInput");
    }

    public static void RequestInviteCheck() {
        AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("CheckInviteOwnerStatus");
    }

    public static void ShowRankingInputDialog() {
		AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("ShowRankingInputDialog");
    }

    public static void ShowRankingDialog() {
    	AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("ShowRankingDialog");
    }

    public static void ShowMessage(string title, string message, string positiveButtonCaption) {
    	AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("ShowMessage", title, message, positiveButtonCaption);
    }

    public static void getUserKey() {
    	AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("getUniqueIdOnUnity");
    }

    public static void loadingStart() {
    	AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("LoadingStart");
    }

    public static void loadingStop() {
    	AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
		kumaApiHelper.CallStatic("LoadingStop");
    }

	public static bool IsIPhone4or4s()
	{
		return false;
	}

	public static bool GetInterstitialRewardEnable()
	{
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			// Java reports 1 for enabled.
			int res = appHelper.CallStatic<int>("getInterstitialRewardEnable");
			return res == 1;
		}
		return false;
	}

	public static void SetInterstitialRewardEnable(bool flag) {
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			// The flag is sent as 1 or 0, the same encoding getInterstitialRewardEnable returns.
			appHelper.CallStatic("setInterstitialRewardEnable", flag?1:0);
		}
	}

    public static void ShowSerialNumberInput() {
        AndroidJavaClass kumaApiHelper = new AndroidJavaClass(Property.BundleIdentifier + ".KumaApiHelper");
        kumaApiHelper.CallStatic("ShowSerialNumberInputDialog");
    }

	public static bool IsAdsRemoveEnable()
	{
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			int res = appHelper.CallStatic<int>("getAdsRemoveEnable");
			return res == 1;
		}
		return false;
	}
	public static bool ProcessKillCommit()
	{
		AndroidJavaClass appHelper = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		if(appHelper != null){
			appHelper.CallStatic("ProcessKillCommit");
		}
		// Returns true whether or not the native call did anything.
		return true;
	}
}
