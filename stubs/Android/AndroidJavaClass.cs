// Stand-in for Unity's Java bridge (AndroidJavaClass) and for the game's Java helpers on the device
// (<bundle>.AppHelper, KumaApiHelper, InAppBillingHelper, AnalyticsHelper): each call is logged and answered
// as the device would; what the Java side sends back goes by UnitySendMessage. Billing answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		private string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			AndroidDevice.Call(className, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			object res = AndroidDevice.Call(className, methodName, args);
			if (res == null)
			{
				return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
			}
			return (T)Convert.ChangeType(res, typeof(T), CultureInfo.InvariantCulture);
		}

		public void Dispose()
		{
		}
	}

	// The device: what a person does there and what the Java side answers.
	public static class AndroidDevice
	{
		// What a person types into the next native dialog (ranking name, a friend's invite ID); none: cancelled.
		public static Queue<string> DialogAnswers = new Queue<string>();
		// Friends who accepted this player's invite (an outside event).
		public static int InvitesAccepted;
		// Purchases succeed only when a test sets this.
		public static bool BillingPays;
		// Every Java call but the per-frame getSoundResume poll, as "Helper.method(args)".
		public static List<string> Calls = new List<string>();

		private static string userKey;
		private static string screenLock = "true";
		private static bool adsRemoved;
		private static int interstitialReward;
		private static readonly int[] drinks = { 1, 3, 9 };

		public static void Reset()
		{
			DialogAnswers.Clear();
			InvitesAccepted = 0;
			BillingPays = false;
			Calls.Clear();
			screenLock = "true";
			adsRemoved = false;
			interstitialReward = 0;
		}

		// UnityPlayer.UnitySendMessage: the Java side's message to a scene object.
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
			{
				Debug.LogWarning("[Android] UnitySendMessage: object " + objectName + " not found");
				return;
			}
			go.SendMessage(methodName, message);
		}

		// The device's user key for the ranking server: made once per process.
		static string UserKey
		{
			get
			{
				if (userKey == null)
				{
					userKey = Guid.NewGuid().ToString("N");
				}
				return userKey;
			}
		}

		internal static object Call(string className, string method, object[] args)
		{
			if (method == "getSoundResume")
			{
				// polled every frame by SoundManager: not logged, 0 = sound plays
				return 0;
			}
			int dot = className.LastIndexOf('.');
			string bundle = dot >= 0 ? className.Substring(0, dot) : string.Empty;
			string call = className.Substring(dot + 1) + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")";
			Calls.Add(call);
			Debug.Log("[Android] " + call);

			switch (method)
			{
			// AppHelper
			case "getAdsRemoveEnable":		return adsRemoved ? 0 : 1;
			case "isAdsRemoved":			return adsRemoved ? 1 : 0;
			case "isDailyPresentEnable":	return 1;
			case "getScreenLockMode":		return screenLock;
			case "setScreenLockMode":		screenLock = (string)args[0]; return null;
			case "getApplicationBootTime":	return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			case "getInterstitialRewardEnable": return interstitialReward;
			case "setInterstitialRewardEnable": interstitialReward = (int)args[0]; return null;
			case "quit":					Application.Quit(); return null;
			case "goReview":
				// the store page was opened: the app rewards it with a drink
				UnitySendMessage("GameManager", "ApplyReviewDrink", string.Empty);
				return null;

			// InAppBillingHelper: 0 = ads remover, 1..3 = 1, 3, 9 drinks
			case "requestMarket":
				int index = (int)args[0];
				if (!BillingPays)
				{
					return null;
				}
				if (index == 0)
				{
					adsRemoved = true;
				}
				else if (index >= 1 && index <= drinks.Length)
				{
					UnitySendMessage("ItemShop", "buyItem", bundle + ".drink" + drinks[index - 1]);
				}
				return null;

			// KumaApiHelper
			case "getUniqueIdOnUnity":
				UnitySendMessage("RankingController", "getUniqueId", UserKey);
				return null;
			case "ShowRankingInputDialog":
				if (DialogAnswers.Count > 0)
				{
					UnitySendMessage("RankingController", "sendDataAndUserCreate", DialogAnswers.Dequeue());
				}
				return null;
			case "ShowRankingDialog":
				UnitySendMessage("RankingController", "sendData", string.Empty);
				return null;
			case "RequestInviteCreate":
				return UserKey.Substring(0, 8).ToUpperInvariant();
			case "StartInviteInput":
				if (DialogAnswers.Count > 0)
				{
					string id = DialogAnswers.Dequeue();
					if (id != string.Empty)
					{
						UnitySendMessage("GameManager", "InvitationSucceed", id);
					}
				}
				return null;
			case "CheckInviteOwnerStatus":
				if (InvitesAccepted > 0)
				{
					UnitySendMessage("GameManager", "InvitationOwnerSucceed", Math.Min(InvitesAccepted, 5).ToString());
				}
				return null;
			}
			// the rest (ShowMessage, LoadingStart/Stop, trackPageView, setShopMode, goDeveloperSite,
			// ProcessKillCommit, agecheck, ShowSerialNumberInputDialog) only show something on the device
			return null;
		}
	}
}
