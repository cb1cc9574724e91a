// Stand-in for the ad, billing and platform SDK: no ad ever loads or shows, a rewarded ad answers
// at once that it was skipped, a purchase fails (unpaid) and a restore finds nothing, answered on
// the next frame as the store answers later. The handlers are public delegate members, so a test
// can answer as the SDK would.
using System;
using UnityEngine;

public enum AdType { AD_TYPE_DOUBLE_BANNER, BANNER_LEFT_BOTTOM, Full, Rewarded, rewarded = Rewarded }

public enum PlatFormType { Unity_GOOGLEPLAY, Unity_EDITOR, Unity_AMAZON }

public class PluginManager {
	public static PluginManager Instance { get; } = new PluginManager();

	public Action<AdType> OnAdsFailedHandler;
	public Action<AdType> OnAdsRemoveHandler;
	public Action<AdType> OnAdsShowHandler;
	public Action<string, int, bool> OnAdsRewardHandler;
	public Action<string> OnPurchaseSuccessEvent;
	public Action<string> OnPurchaseFailedEvent;
	public Action<string> OnPurchaseCancelledEvent;
	public Action<string[]> OnRestoreQuerySuccessEvent;
	public Action<string> OnRestoreCancelledEvent;
	public Action<string> OnRestoreFailedEvent;
	public Action<string> OnRestoreSuccessEvent;
	public Action OnNoRestoreEvent;

	public AdsPlugin adsPlugin = new AdsPlugin();
	public IapPlugin iapPlugin = new IapPlugin();
	public InternalSDKManagerScript internalSDk = new InternalSDKManagerScript();
	public bool IsAdRemovedByIAP { get; set; }

	/// <summary>No rewarded ad is ready: the answer is a skip with no reward.</summary>
	public void ShowRewardAdOrShowCrossIfRewardNotReady() {
		if (OnAdsRewardHandler != null) {
			OnAdsRewardHandler("", 0, true);
		}
	}

	public class AdsPlugin {
		public void RemoveAd(AdType type) { }
		public void RemoveAd(int type) { }
	}

	public class IapPlugin {
		public void PurchaseById(string id) {
			Host.answerLater(() => {
				if (Instance.OnPurchaseFailedEvent != null) {
					Instance.OnPurchaseFailedEvent(id);
				}
			});
		}
		public void RestoreAllPurchases() {
			Host.answerLater(() => {
				if (Instance.OnNoRestoreEvent != null) {
					Instance.OnNoRestoreEvent();
				}
			});
		}
	}
}

public class InternalSDKManagerScript {
	public void popAlertDialog(string message) { Host.print("Alert " + message); }
	public void rateUs() { Host.print("Rate us"); }
}

public class ModuleManager {
	public static ModuleManager Instance { get; } = new ModuleManager();
	public void EnterModule(string name, bool enter) { Host.print("Module " + name); }
}

public static class AndroidHelper {
	public static AndroidJavaObject getIapManagerAndroidObject() { return new AndroidJavaObject(); }
}

public static class FileUtil {
	public static string streamingAssetPath { get { return Host.streamingAssetsPath; } }
}

public class MoreGameButton : MonoBehaviour { }
