/*
 * A Button that hides itself by scaling to zero once PlayerPrefs marks it unlocked, under its
 * object name or either all-unlocked key, and otherwise shows at full scale. Clicking runs a delay
 * action that records this button and asks PluginManager to show a reward ad; the same click
 * disables the scene and mutes all camera audio. The static OnAdsRewardHandler unlocks the
 * recorded button unless the ad was skipped, then restores the scene and the audio.
 */
using UnityEngine;
using UnityEngine.UI;

public class MTouchUnLock : Button {

    public ParticleSystem _particle;
    public static MTouchUnLock _touchUnlock;

    public MAction _action;

    /// <summary>
    /// Because this flag is static, only the first MTouchUnLock to run init subscribes the handler,
    /// and every other button relies on that one subscription.
    /// </summary>
    private static bool _isFirst = true;

    new void Start () {
        base.Start();
        init();
        onClick.AddListener(() => {
            _action.runAction();
            Camera.main.GetComponent<MSenceManager>().setSceneDisable();
            AudioSource[] audioSource = Camera.main.GetComponentsInChildren<AudioSource>();
            for (int i = 0; i < audioSource.Length; i++) {
                audioSource[i].volume = 0;
            }
        });
    }

    /// <summary>
    /// 初始化
    /// 已解锁了的，不显示该button
    /// </summary>
    protected void init() {
        if (_isFirst) {
            PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
            _isFirst = false;
        }
        
        if(PlayerPrefs.GetInt(name, 0) == 1 || PlayerPrefs.GetInt("allUnLocked", 0) == 1 || PlayerPrefs.GetInt("allUnLocked_1", 0) == 1) {
            transform.localScale = Vector3.zero;
        }
        else {
            transform.localScale = Vector3.one;
        }        
        // A zero-length delay fires on the first Update after the click, so the ad request comes
        // one frame later. It is not auto-destroyed and is reused on each click.
        MDelayAction delayAction = gameObject.AddComponent<MDelayAction>();
        delayAction._duringTime = 0;
        delayAction._overCallFunc = () => {
            // Recording this button tells the static handler which button the reward unlocks.
            _touchUnlock = this;
            PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady();
        };
        _action = delayAction;
    }

    /// <summary>
    /// Polls PlayerPrefs every frame, so an unlock written elsewhere, such as to the all-unlocked
    /// keys, hides the button without a reload.
    /// </summary>
    void Update() {
        if (PlayerPrefs.GetInt(name, 0) == 1 || PlayerPrefs.GetInt("allUnLocked", 0) == 1 || PlayerPrefs.GetInt("allUnLocked_1", 0) == 1) {
            if (transform.localScale != Vector3.zero) {
                transform.localScale = Vector3.zero;
            }
        }
        else {
            if (transform.localScale != Vector3.one) {
                transform.localScale = Vector3.one;
            }
        }
    }


    protected static void OnAdsRewardHandler(string str, int i, bool isSkip) {
        if (_touchUnlock != null) {
            if (!isSkip) {
                // The unlock writes 1 under the object name, the same key init and Update read.
                // Clearing _touchUnlock means later rewards unlock nothing until another click
                // records a button.
                _touchUnlock._particle.transform.position = _touchUnlock.transform.position;
                _touchUnlock._particle.Play();
                _touchUnlock.transform.localScale = Vector3.zero;
                PlayerPrefs.SetInt(_touchUnlock.name, 1);
                _touchUnlock = null;
            }
        }
        // The scene is always given back; the audio only when sound is enabled. The volumes are
        // fixed at 0.5 for play-on-awake sources and 1 for all others.
        Camera.main.GetComponent<MSenceManager>().setSceneEnable();
        if (MSenceManager._isPlaySound) {
            AudioSource[] audioSource = Camera.main.GetComponentsInChildren<AudioSource>();
            for (int j = 0; j < audioSource.Length; j++) {
                if (audioSource[j].playOnAwake) {
                    audioSource[j].volume = 0.5f;
                }
                else {
                    audioSource[j].volume = 1;
                }
            }
        }
    }
}
