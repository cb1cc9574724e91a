/*
 * Runs the level-4 scene. It waits up to two seconds for a rewarded ad to show or fail before it
 * opens the first board, then chains the board, character and book actions, and reacts to six
 * draggable tools through the base class's drag-start, drop and destroy callbacks. Most drops play
 * one particle burst that spins for a second and then unwinds, and used-up tools feed reward slots
 * through updateReward. Tools 4 and 5 share progress: using up tool 4 sets _isToo2Success and
 * reveals tool 5. After that, picking up any of tools 0 to 3 makes resetTool4 close out tool 5
 * instead of rewinding tool 4.
 */
using UnityEngine;

public class MSceneLevel4: MSenceManager {
    /// <summary>
    /// Set by desToryCallfunc case 4 once tool 4 is used up; resetTool4 reads it to choose between
    /// rewinding tool 4 and closing out tool 5.
    /// </summary>
    public bool _isToo2Success;

    void OnAdsFailedHandler(AdType type)
    {
        if (type == AdType.Rewarded)
        {
            // All three subscriptions are dropped so that a later ad event cannot open board 0 a
            // second time.
            PluginManager.Instance.OnAdsFailedHandler -= OnAdsFailedHandler;
            PluginManager.Instance.OnAdsRemoveHandler -= OnAdsFailedHandler;
            PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
           
            // A zero-length, self-destroying MDelayAction runs board 0's open action instead of
            // this handler calling it directly.
            MDelayAction delay = this.gameObject.AddComponent<MDelayAction>();
            delay._duringTime = 0;
            delay.setAutoDestory(true);
            delay._overCallFunc = delegate() {
                _boards[0]._openAction.runAction();
            };
            delay.runAction();
            // The timeout is cleared and stopped so it cannot call this handler again after board
            // 0 has been opened.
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
    /// <summary>
    /// Two-second timeout created in init; both ad handlers clear its callback and stop it.
    /// </summary>
    MDelayAction _delay;
    protected override void init()
    {
        ModuleManager.Instance.EnterModule("comb1.0_core_clean_up", true);
        // Board 0's opening and closing, and board 2's closing, run the overlay enter and out
        // actions alongside them.
        _boards[0]._openAction._sameTimeAction = _mengheiEnter;
        _boards[0]._closeAction._sameTimeAction = _mengheiOut;
        _boards[2]._closeAction._sameTimeAction = _mengheiOut;
       
        // The remove event is routed to the failure handler, so a removed ad is treated the same
        // as a failed one.
        PluginManager.Instance.OnAdsFailedHandler += OnAdsFailedHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsFailedHandler;
        PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;

        // If neither a show nor a failure arrives within 2 seconds, the rewarded ad is removed and
        // the failure path opens board 0 anyway.
        _delay = this.gameObject.AddComponent<MDelayAction>();
        _delay._duringTime = 2;
        _delay._overCallFunc = delegate()
        {
            PluginManager.Instance.adsPlugin.RemoveAd(AdType.Rewarded);
            OnAdsFailedHandler(AdType.Rewarded);
        };
        _delay.runAction();

        // Closing board 0 starts a chain: character action 0, then board 1's first open, then the
        // UI buttons entering, then the book entering.
        _boards[0]._closeAction._nextAction = _personActions[0];
        _personActions[0]._nextAction = _boards[1]._firstOpenAction;
        _boards[1]._firstOpenAction._nextAction = _UIBtnEnter;
        _UIBtnEnter._nextAction = _bookEnterAction;
        // The cast requires _drags[2] to be an MDragForPossObj. Each of its targets disables
        // dragging when it starts; when it ends, it plays the burst at the tool and sends the tool
        // back re-enabled.
        MDragForPossObj dragObj = (MDragForPossObj)_drags[2];
        for (int i = 0; i < dragObj._targetActions.Length; i++)
        {

            dragObj._targetActions[i]._startCallFunc = new MAction.ActionOverCallfunc(dragObj.setDragDisable);
            dragObj._targetActions[i]._overCallFunc = delegate ()
            {
                // The burst turns the particle object toward 50 over one second. When that
                // finishes, it rotates back by its current local z angle, which brings z back to 0
                // if nothing else rotated it, so each burst starts from the same angle.
                MRotateSimpleAction action  = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action._duringTime = 1;
                action._transform = _particles[0].transform;
                action._targetRotate = 50;
                action._overCallFunc = delegate()
                {
					_particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action.setAutoDestory(true);
                action.runAction();
                _particles[0].transform.position = _drags[2].transform.position;
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[0]);

                // goBackAndEnable runs after each target finishes and undoes the setDragDisable
                // from the start callback.
                dragObj.goBackAndEnable();
            };
        }

        // Each of tool 4's targets must be an MScaleSpringAction. Its target scale is 1.2 times a
        // random factor between 0.9 and 1.1; for example, Random.value 0.75 gives 1.2 × 1.05 =
        // 1.26. Spring sizes therefore range from 1.08 to 1.32.
        MDragForPossObj dragObj2 = (MDragForPossObj)_drags[4];
        for (int i = 0; i < dragObj2._targetActions.Length; i++)
        {
            MScaleSpringAction action = (MScaleSpringAction)dragObj2._targetActions[i];
            action._targetScale = Vector2.one * 1.2f * (1 + (Random.value - 0.5f) * 0.2f);
        }
        // After UI action 0 finishes once, its music sound is cleared, so later runs have none
        // set.
        _UIActions[0]._overCallFunc = delegate ()
        {
            _UIActions[0]._musicSound = null;
        };
    }
    /// <summary>
    /// Picking up any of tools 0 to 3 settles tools 4 and 5 through resetTool4; picking up tool 4
    /// or 5 does nothing here.
    /// </summary>
    protected override void dragStartCallfunc(int index)
    {
        switch (index)
        {
            case 0:
                resetTool4();
                break;
            case 1:
                resetTool4();
                break;
            case 2:
                resetTool4();
                break;
            case 3:
                resetTool4();
                break;
        }
    }
    /// <summary>
    /// Called when a tool is dropped on a target. Each case sets the tool to fade on release, and
    /// every case except tool 2 plays the one-second spinning burst; tool 2's burst comes from the
    /// target actions set up in init.
    /// </summary>
    protected override void dragCallfunc(int index)
    {
        switch (index)
        {
            case 0:
                _drags[0].setFadeOnRelease();
                MRotateSimpleAction action = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action._duringTime = 1;
                action._transform = _particles[0].transform;
                action._targetRotate = 50;
                action._overCallFunc = delegate ()
                {
					_particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action.setAutoDestory(true);
                action.runAction();
                _particles[0].transform.position = _drags[0].transform.position;
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[0]);
                break;
            case 1:
                _drags[1].setFadeOnRelease();
                MRotateSimpleAction action2 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action2._duringTime = 1;
                action2._transform = _particles[0].transform;
                action2._targetRotate = 50;
                action2._overCallFunc = delegate ()
                {
					_particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action2.setAutoDestory(true);
                action2.runAction();
                _particles[0].transform.position = _drags[1].transform.position;
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[0]);
                break;
            case 2:
                _drags[2].setFadeOnRelease();
                break;
            case 3:
                _drags[3].setFadeOnRelease();
                MRotateSimpleAction action3 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action3._duringTime = 1;
                action3._transform = _particles[0].transform;
                action3._targetRotate = 50;
                action3._overCallFunc = delegate ()
                {
					_particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action3.setAutoDestory(true);
                action3.runAction();
                // Tool 3's burst is placed at a fixed world point rather than at the tool's
                // position.
                _particles[0].transform.position = new Vector3(0.7f, 1, 0);
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[0]);
                break;
            case 4:
                _drags[4].setFadeOnRelease();
                // Dropping tool 4 hides _objs[0] by scaling it to zero.
                _objs[0].localScale = Vector3.zero;
                MRotateSimpleAction action4 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action4._duringTime = 1;
                action4._transform = _particles[0].transform;
                action4._targetRotate = 50;
                action4._overCallFunc = delegate ()
                {
					_particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action4.setAutoDestory(true);
                action4.runAction();
                _particles[0].transform.position = _drags[4].transform.position;
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[0]);
                break;
            case 5:
                // Tool 5 plays the burst without the sound that the other cases play.
                _drags[5].setFadeOnRelease();

                MRotateSimpleAction action5 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action5._duringTime = 1;
                action5._transform = _particles[0].transform;
                action5._targetRotate = 50;
                action5._overCallFunc = delegate ()
                {
					_particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action5.setAutoDestory(true);
                action5.runAction();
                _particles[0].transform.position = _drags[5].transform.position;
                _particles[0].Play();

                break;
        }
    }
    /// <summary>
    /// Runs when a tool is used up. Tools 0, 1, 2, 3 and 5 update reward slots 0, 1, 3, 4 and 2
    /// respectively and become draggable again; tool 4 instead hands over to tool 5.
    /// </summary>
    protected override void desToryCallfunc(int index)
    {
        switch (index)
        {
            case 0:
                updateReward(0);
                _drags[0].setDragEnable();
                break;
            case 1:
                updateReward(1);
                _drags[1].setDragEnable();
                break;
            case 2:
                updateReward(3);
                _drags[2].setDragEnable();
                break;
            case 3:
                updateReward(4);
                _drags[3].setDragEnable();
                break;
            case 4:
                // Tool 4 is shown with zero arguments and no completion callback. Tool 5 is shown
                // with 0.75 and 0.2, and once shown it is reset, enabled and set shaking.
                showObj(_drags[4], 0f, 0f)._overCallFunc = null;
                showObj(_drags[5], 0.75f, 0.2f)._overCallFunc = delegate ()
                {
                    _drags[5].reset();
                    _drags[5].enabled = true;
                    _drags[5].startShake();
                };
                // From here on, resetTool4 takes its second branch.
                _isToo2Success = true;
                break;
            case 5:
                updateReward(2);
                _drags[5].setDragEnable();
                break;
        }
    }
    protected override void boardCallfunc(int index)
    {

    }

    protected override void boardcloseCallfunc(int index)
    {

    }

    /// <summary>
    /// Settles the shared progress of tools 4 and 5 whenever one of tools 0 to 3 is picked up.
    /// flags4 is read with tool 5's target indices, so tool 4 must have at least as many fixed
    /// flags as tool 5 has targets.
    /// </summary>
    void resetTool4()
    {
        MDragForPossObj obj4 = _drags[4].GetComponent<MDragForPossObj>();
        MDragForPossObj obj5 = _drags[5].GetComponent<MDragForPossObj>();

        bool[] flags4 =obj4.getIsFixeds();
        bool[] flags5 = obj5.getIsFixeds();

        // Before tool 4 is used up, tool 5's targets are replayed at each position tool 4 has
        // already fixed, and then tool 4's progress is reset with false.
        if (!_isToo2Success)
        {
            for (int i = 0; i < obj5._targetActions.Length; i++)
            {
                if (flags4[i])
                {
                    obj5._targetActions[i].runAction();
                }
            }
            obj4.resetProgress(false);
        }
        else
        {
            // After tool 4 is used up, tool 5's remaining unfixed targets run, its progress is
            // reset with true, reward slot 2 updates and its shake stops.
            for (int i = 0; i < obj5._targetActions.Length; i++)
            {
                if (!flags5[i])
                {
                    obj5._targetActions[i].runAction();
                }
            }
            obj5.resetProgress(true);

            updateReward(2);
            _drags[5].stopShake();
            // Each MGroupAction on tool 5 has its next link cleared before it is stopped, so none
            // stays chained to a follow-up action.
            MGroupAction[] actions = _drags[5].GetComponents<MGroupAction>();
            for (int i = 0; i < actions.Length; i++)
            {
                actions[i]._nextAction = null;
                actions[i].stopAction();
            }
        }
    }

}
