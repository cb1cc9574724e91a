/*
 * Runs the level-5 scene, which has no tools. After a two-second rewarded-ad wait it opens board
 * 0, and closing that board runs UI action 0. That action reveals three objects in turn, and the
 * map scene loads ten seconds after it ends. The drag and board callbacks from the base class are
 * empty.
 */
using UnityEngine;

public class MSceneLevel5 : MSenceManager {

    void OnAdsFailedHandler(AdType type)
    {
        if (type == AdType.Rewarded)
        {
            PluginManager.Instance.OnAdsFailedHandler -= OnAdsFailedHandler;
            PluginManager.Instance.OnAdsRemoveHandler -= OnAdsFailedHandler;
            PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
           
            MDelayAction delay = this.gameObject.AddComponent<MDelayAction>();
            delay._duringTime = 0;
            delay.setAutoDestory(true);
            delay._overCallFunc = delegate () {
                _boards[0]._openAction.runAction();
            };
            delay.runAction();
            _delay._overCallFunc = null;
            _delay.stopAction();
        }
    }

    void OnAdsShowHandler(AdType type)
    {
        if (type == AdType.Rewarded)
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
    MDelayAction _delay;
    protected override void init()
    {

        ModuleManager.Instance.EnterModule("comb1.0_noncore_next_app", true);
        _boards[0]._openAction._sameTimeAction = _mengheiEnter;
        _boards[0]._closeAction._sameTimeAction = _mengheiOut;

        
        PluginManager.Instance.OnAdsFailedHandler += OnAdsFailedHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsFailedHandler;
        PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;

        // If no ad event arrives within 2 seconds, the rewarded ad is removed and the failure path
        // runs.
        _delay = this.gameObject.AddComponent<MDelayAction>();
        _delay._duringTime = 2;
        _delay._overCallFunc = delegate ()
        {
            PluginManager.Instance.adsPlugin.RemoveAd(AdType.Rewarded);
            OnAdsFailedHandler(AdType.Rewarded);
        };
        _delay.runAction();

        _boards[0]._closeAction._nextAction = _UIActions[0];
        // _objs[0] appears as UI action 0 starts. When the action ends, _objs[1] appears with a
        // sound, and three seconds later it is swapped for _objs[2].
        _UIActions[0]._startCallFunc = new MAction.ActionOverCallfunc(delegate ()
        {
            _objs[0].localScale = Vector3.one;
        });
        _UIActions[0]._overCallFunc = delegate ()
        {
            _audioPlayer.PlayOneShot(_sounds[0]);
            _objs[1].localScale = Vector3.one;
            // Each timer destroys itself after firing and lives on the GameObject of _objs[2] or
            // board 0.
            MDelayAction delay3 = _objs[2].gameObject.AddComponent<MDelayAction>();
            delay3.setAutoDestory(true);
            delay3._duringTime = 3;
            delay3._overCallFunc = delegate ()
            {
                _objs[1].localScale = Vector3.zero;
                _objs[2].localScale = Vector3.one;
            };
            delay3.runAction();

            // Ten seconds after UI action 0 ends, the map scene is loaded by name.
            MDelayAction delay2 = _boards[0].gameObject.AddComponent<MDelayAction>();
            delay2.setAutoDestory(true);
            delay2._duringTime = 10;
            delay2._overCallFunc = delegate ()
            {
                
                Application.LoadLevel("map");
            };
            delay2.runAction();
        };
    }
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
