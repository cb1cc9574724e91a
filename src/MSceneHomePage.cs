/*
 * Runs the home screen: init wires the start button, boards and UI actions, and it arms a 2-second
 * fallback that treats a full-screen ad as failed if none has shown. A failed or removed ad
 * replays the spine intro with sound, and 1.5 s later it runs UI action 1, which re-enables the
 * start button. Pressing start runs UI action 0, and half a second later it begins loading
 * "storyPage". Update enters the "comb1.0_home" module once after 1.2 s and quits on Escape
 * outside the editor.
 */
using UnityEngine;

public class MSceneHomePage : MSenceManager
{
    /// <summary>
    /// Seconds counted down in Update before the home module is entered. At 60 fps that is about 72
    /// frames.
    /// </summary>
    float _delayAds = 1.2f;
    bool _prepered=false;
    public AudioSource _bjAudio;
    GameObject _audioDontMove;
    MDelayAction _delay;
    bool _isAdsPlayed = false;
    bool _isBannerAdsShow = false;
    
    /// <summary>
    /// Static, so it keeps its value across scene reloads. It is false only on the first init, so
    /// only later inits ask the persistent audio to fade back in.
    /// </summary>
    static bool flag = false;
    /// <summary>
    /// Subscribed to both the failed and the removed events, so either one ends here. All three
    /// handlers are unsubscribed first, so the intro runs at most once for each subscription made
    /// in init.
    /// </summary>
    void OnAdsFailedHandler(AdType type)
    {
        if(type == AdType.Full)
        {
            PluginManager.Instance.OnAdsFailedHandler -= OnAdsFailedHandler;
            PluginManager.Instance.OnAdsRemoveHandler -= OnAdsFailedHandler;
            PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
            
            


            // After 1.5 s this runs UI action 1, whose callback re-enables the start button and
            // runs action 2.
            MDelayAction ssd = _btns[0].gameObject.AddComponent<MDelayAction>();
            ssd._duringTime = 1.5f;
            ssd.setAutoDestory(true);
            ssd._nextAction = _UIActions[1];
    
            // Zero-length delay whose callback plays the intro sound, the spine "animation" track
            // at normal speed and scale, and the player's looping audio.
            MDelayAction ss = _btns[0].gameObject.AddComponent<MDelayAction>();
            ss._duringTime = 0.0f;
            ss.setAutoDestory(true);
            ss._overCallFunc = () =>
            {
                _audioPlayer.PlayOneShot(_sounds[0]);
                _spineAnims[0].state.SetAnimation(0, "animation", false);
                _spineAnims[0].timeScale = 1;
                _spineAnims[0].transform.localScale = Vector3.one;
                _audioPlayer.Play();
                ;
            };
            ss.runAction();
           


            ssd.runAction();


            // With the callback cleared, the 2-second fallback cannot call this handler a second
            // time.
            _delay._overCallFunc = null;
            _delay.stopAction();
        }
    }
    /// <summary>
    /// When an ad actually shows, the fallback timer is cancelled. The intro then waits for the
    /// remove event, which is routed to OnAdsFailedHandler.
    /// </summary>
    void OnAdsShowHandler(AdType type)
    {
        if (type == AdType.Full)
        {
            _delay._overCallFunc = null;
            _delay.stopAction();
            PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
        }
    }
    /// <summary>
    /// The SDK outlives the scene, so its handlers are let go when the scene goes.
    /// </summary>
    void OnDestroy()
    {
        PluginManager.Instance.OnAdsFailedHandler -= OnAdsFailedHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsFailedHandler;
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
    }
    protected override void init()
    {

        // When the persistent audio object exists, this scene's own background music is stopped
        // and music is left to that object.
        _audioDontMove = GameObject.Find("AudioDontMove");
        if (_audioDontMove != null)
        {
            _bjAudio.Stop();
        }
        if (!flag)
        {
            flag = true;
        }
        else
        {
           AudioController ass =  _audioDontMove.GetComponent<AudioController>();
           if (ass != null)
           {
               ass.graduallyPlay();
           }
        }

        PluginManager.Instance.OnAdsFailedHandler += OnAdsFailedHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsFailedHandler;
        PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
        // If no full-screen ad shows within 2 s, the ad is removed and the intro runs as though
        // the ad had failed.
        _delay = gameObject.AddComponent<MDelayAction>();
        _delay._duringTime = 2f;
        _delay._overCallFunc = () => {
            PluginManager.Instance.adsPlugin.RemoveAd(AdType.Full);
            OnAdsFailedHandler(AdType.Full);
        };
        _delay.runAction();
        if (!_prepered)
        {
            _prepered = true;
        } 
        
        
        // Both boards run _mengheiEnter alongside opening and _mengheiOut alongside closing.
        _boards[0]._openAction._sameTimeAction = _mengheiEnter;
        _boards[0]._closeAction._sameTimeAction = _mengheiOut;

        _boards[1]._openAction._sameTimeAction = _mengheiEnter;
        _boards[1]._closeAction._sameTimeAction = _mengheiOut;

        _UIActions[1]._overCallFunc = ()=> {
            _btns[0].enabled = true;
            _UIActions[2].runAction();
        };
        
            
        // Disabling the button blocks repeated presses while the transition to the next scene
        // runs.
        _btns[0].onClick.AddListener(() =>{

            _btns[0].enabled = false;
            _UIActions[0].runAction();

            _particles[0].Play();
        });


        // After action 0 ends, it waits 0.5 s and runs the loading action if one is set. A
        // zero-length delay then fades the persistent audio and loads "storyPage".
        _UIActions[0]._overCallFunc = () => {
            MDelayAction ssd = _btns[0].gameObject.AddComponent<MDelayAction>();
            ssd._duringTime = 0.5f;
            ssd.setAutoDestory(true);
            ssd._overCallFunc = () =>{
                if (_loadingAction)
                {
                    _loadingAction.runAction();
                }

                MDelayAction sss = gameObject.AddComponent<MDelayAction>();
                sss._duringTime = 0.0f;
                sss.setAutoDestory(true);
                sss._overCallFunc = () =>
                {

                    if (_audioDontMove != null)
                    {
                        _audioDontMove.GetComponent<AudioController>().graduallyStop();
                    }
                    _finishNode.playLoadding("storyPage");
                };
                sss.runAction();
            };
            ssd.runAction();
            
        };

        _UIActions[3]._overCallFunc = ()=>{
            Application.OpenURL("http://www.studio.example/privacy-policy/");
        };

        // Resets saved progress by setting "successedLevel" and "curLevel" to 0, then closes board
        // 0.
        _UIActions[4]._startCallFunc =() =>{

            PlayerPrefs.SetInt("successedLevel", 0);
            PlayerPrefs.SetInt("curLevel", 0);
            _boards[0].closeBoard();
        };
        _UIActions[5]._overCallFunc = () =>{
            InternalSDKManagerScript ss = new InternalSDKManagerScript();
            ss.rateUs();
        };
        // Board 1 is disabled when action 6 starts and closed when it finishes.
        _UIActions[6]._overCallFunc = () =>{
            _boards[1].closeBoard();
        };
        _UIActions[6]._startCallFunc  = () =>{
            _boards[1].setBoraderDisable();
        };
    }
    void Update()
    {
        // Runs once: when the 1.2 s countdown reaches zero, the module is entered and both ad
        // flags are set, which stops further countdown.
        if (!_isAdsPlayed)
        {
            _delayAds -= Time.deltaTime;
            if (_delayAds <= 0)
            {
                ModuleManager.Instance.EnterModule("comb1.0_home", true);
                _isAdsPlayed = true;
                _isBannerAdsShow = true;
            }
        }
        // Returns early in the editor, so Escape quits only in device builds.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {

            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
	/// <summary>
	/// The drag, destroy and board callbacks that the base class requires do nothing on this page.
	/// </summary>
	protected override void dragStartCallfunc(int index)
	{
		
	}
	protected override void dragCallfunc(int index)
	{
		
	}
	
	protected override void desToryCallfunc(int index)
	{
		
	}
	protected override void boardCallfunc(int index)
	{
		
	}


    protected override void boardcloseCallfunc(int index)
    {
       
    }
}
