/*
 * Drives the in-app purchase board: two purchase buttons and a restore button send requests to
 * PluginManager's iapPlugin, and the plugin's purchase and restore events come back to handlers
 * here, which write unlock flags to PlayerPrefs and show alerts. The static _goumai1Enable and
 * _goumai2Enable flags block a second request for an item while one is in flight. A click clears
 * the flag, and the success, failure or cancel handler for that item's ids sets it again. The
 * restore button is likewise disabled on click and re-enabled by the restore result handlers.
 * initOnCreate must run before any button is used, since it wires every callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MStoreBoard : MBoard {
		
	public MAction _restoreClickAction;
	
	public Transform _menghei;

    /// <summary>
    /// Static, so the plugin events are subscribed once per run. The handlers stay bound to the
    /// instance whose initOnCreate ran first, and later instances only wire their own buttons.
    /// </summary>
    private static bool flag = false;
	
    public AudioClip _clickSound;

    /// <summary>
    /// Shared across instances; true means no request for that item is pending.
    /// </summary>
    public static bool _goumai1Enable = true;
    public static bool _goumai2Enable = true;

    public MTouchPurchse _goumai1;
    public MTouchPurchse _goumai2;
    public override void initOnCreate()
    {
        _boardCallfunc = null;

        if (flag == false)
        {
            flag = true;
            //恢复购买
            PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccessEvent;
            PluginManager.Instance.OnRestoreCancelledEvent += OnRestoreCancelledEvent;
            PluginManager.Instance.OnRestoreFailedEvent += OnRestoreFailedEvent;
            PluginManager.Instance.OnNoRestoreEvent += OnNoRestoreEvent;
            PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccessEvent;

            //购买回调
            PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
            PluginManager.Instance.OnPurchaseFailedEvent += OnPurchaseFailed;
            PluginManager.Instance.OnPurchaseCancelledEvent += OnPurchaseCancelled;
        }

        _goumai1._touchCallfunc = () =>
        {
            int t = UnityEngine.PlayerPrefs.GetInt("allUnLocked", 0);
            int p = UnityEngine.PlayerPrefs.GetInt("allUnLocked_1", 0);
            // Either PlayerPrefs flag counts as owning this item, so having bought the unlock-all
            // item also blocks this one.
            if (t == 1 || p ==1)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            }
            else if (!_goumai1Enable)
            {
                // A request is already pending; returning here also skips the click sound at the
                // end.
                return;
            }
            else
            {
                // In the editor getPlatformCode reports Unity_GOOGLEPLAY, so editor clicks take
                // the first branch.
                int platName = (int)getPlatformCode();
                if (platName == (int)PlatFormType.Unity_GOOGLEPLAY || platName == (int)PlatFormType.Unity_EDITOR)
                {
                    PluginManager.Instance.iapPlugin.PurchaseById("net.velriren.vampirefirstdate.content");
                }
                else if (platName == (int)PlatFormType.Unity_AMAZON)
                {
                    PluginManager.Instance.iapPlugin.PurchaseById("net.velriren.amazon_vampirelovestory.content");
                }
                // Stays false until OnPurchaseSuccess, OnPurchaseFailed or OnPurchaseCancelled
                // receives one of this item's two ids.
                _goumai1Enable = false;

            }

            Camera.main.GetComponent<MSenceManager>()._audioUIPLayer.PlayOneShot(_clickSound);
        };

        _goumai2._touchCallfunc = () =>
        {
            // Only the unlock-all flag is checked, so owning the first item alone does not block
            // this purchase.
            int p = UnityEngine.PlayerPrefs.GetInt("allUnLocked_1", 0);
            if (p ==1)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            }
            else if (!_goumai2Enable)
            {
                return;
            }
            else
            {
                int platName = (int)getPlatformCode();
                if (platName == (int)PlatFormType.Unity_GOOGLEPLAY || platName == (int)PlatFormType.Unity_EDITOR)
                {
                    PluginManager.Instance.iapPlugin.PurchaseById("net.velriren.vampirefirstdate.unlockall");
                }
                else if (platName == (int)PlatFormType.Unity_AMAZON)
                {
                    PluginManager.Instance.iapPlugin.PurchaseById("net.velriren.amazon_vampirelovestory.unlockall");
                }

                _goumai2Enable = false;
            }

            Camera.main.GetComponent<MSenceManager>()._audioUIPLayer.PlayOneShot(_clickSound);
        };

        // Button 0 is the restore button; it stays disabled until one of the restore handlers
        // below sets enabled again.
        this._btns[0].onClick.AddListener(() =>
        {
            _restoreClickAction.runAction();
            PluginManager.Instance.iapPlugin.RestoreAllPurchases();
            this._btns[0].enabled = false;
        });
    }
	
	/// <summary>
	/// Maps the Android side's static platformCode: 32 gives Unity_GOOGLEPLAY, 33 gives
	/// Unity_AMAZON, and any other value falls back to Unity_GOOGLEPLAY. The Windows and macOS
	/// editors also get Unity_GOOGLEPLAY, without touching the Android object.
	/// </summary>
	public static PlatFormType getPlatformCode()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            return PlatFormType.Unity_GOOGLEPLAY;
        }
        AndroidJavaObject jo = AndroidHelper.getIapManagerAndroidObject();

        int platformCode = jo.GetStatic<int>("platformCode");

        Debug.Log("platformCode---------->" + platformCode);

        PlatFormType platform = PlatFormType.Unity_GOOGLEPLAY;
        switch (platformCode)
        {
            case 32:
                platform = PlatFormType.Unity_GOOGLEPLAY;
                break;
            case 33:
                platform = PlatFormType.Unity_AMAZON;
                break;
            default:
                break;
        }
        return platform;

    }

    private void OnPurchaseSuccess(string iapId)
    {
        Debug.Log("store---------------");
        // These two writes happen for any purchased id, before the id is matched.
        Info._isUpdateMap = true;

        PlayerPrefs.SetInt("successedLevel", 6);


        // Each item has one id per store, and either one sets that item's PlayerPrefs flag and
        // releases its button. An unmatched id still gets the thank-you alert.
        if (iapId == "net.velriren.vampirefirstdate.content" || iapId == "net.velriren.amazon_vampirelovestory.content")
        {
            PlayerPrefs.SetInt("allUnLocked", 1);
            _goumai1Enable = true;
        }
        else if (iapId == "net.velriren.vampirefirstdate.unlockall" || iapId == "net.velriren.amazon_vampirelovestory.unlockall")
        {
            PlayerPrefs.SetInt("allUnLocked_1", 1);
            PluginManager.Instance.IsAdRemovedByIAP = true;
            _goumai2Enable = true;
        }

        PluginManager.Instance.internalSDk.popAlertDialog("Thank you for your purchase.");
    }

    private void OnPurchaseFailed(string iapId)
    {
        Debug.Log(iapId);
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase failed.");
        // Re-enables only the button whose ids match; the alert is shown for any id.
        if (iapId == "net.velriren.vampirefirstdate.content" || iapId == "net.velriren.amazon_vampirelovestory.content")
        {
            _goumai1Enable = true;
        }
        if (iapId == "net.velriren.vampirefirstdate.unlockall" || iapId == "net.velriren.amazon_vampirelovestory.unlockall")
        {
            _goumai2Enable = true;
        }
    }

    private void OnPurchaseCancelled(string iapId)
    {
        Debug.Log(iapId);
        PluginManager.Instance.internalSDk.popAlertDialog("Your purchase was canceled. No purchase was made and your account was not charged.");
        if (iapId == "net.velriren.vampirefirstdate.content" || iapId == "net.velriren.amazon_vampirelovestory.content")
        {
            _goumai1Enable = true;
        }
        if (iapId == "net.velriren.vampirefirstdate.unlockall" || iapId == "net.velriren.amazon_vampirelovestory.unlockall")
        {
            _goumai2Enable = true;
        }
    }

    private void OnRestoreQuerySuccessEvent(string[] paras)
    {
        Debug.Log("store---------------");
        Info._isUpdateMap = true;

        PlayerPrefs.SetInt("successedLevel", 6);
        // Each restored id sets the same PlayerPrefs flags a fresh purchase would, but the
        // purchase enable flags are left as they are. An empty array still sets the map and level
        // values above.
        for (int i = 0; i < paras.Length; i++)
        {
            if (paras[i] == "net.velriren.vampirefirstdate.content" || paras[i] == "net.velriren.amazon_vampirelovestory.content")
            {
                PlayerPrefs.SetInt("allUnLocked", 1);
            }
            else if (paras[i] == "net.velriren.vampirefirstdate.unlockall" || paras[i] == "net.velriren.amazon_vampirelovestory.unlockall")
            {
                PlayerPrefs.SetInt("allUnLocked_1", 1);
                PluginManager.Instance.IsAdRemovedByIAP = true;
            }
        }
        this._btns[0].enabled = true;
    }

    private void OnRestoreCancelledEvent(string str)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry, restore transaction failed !");
        this._btns[0].enabled = true;
    }

    private void OnRestoreFailedEvent(string str)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("We have detected a problem restoring your purchases. No purchases were restored. Please check your device settings and storage and try again later..");
        this._btns[0].enabled = true;
    }

    private void OnNoRestoreEvent()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry! It looks like you haven't purchased anything yet.");
        this._btns[0].enabled = true;
    }

    private void OnRestoreSuccessEvent(string str)
    {

    }
}
