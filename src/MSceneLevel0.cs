/*
 * Runs one level scene as a chain of staged actions: init links boards, UI actions, background
 * actions, conversations and drag tools so that each finished action starts the next, and the base
 * class's drag, destroy and board callbacks dispatch on an index to play particles, sounds and
 * rewards. Before the first board opens, a two-second timer races the ad SDK's callbacks for a
 * double banner. Failure, removal or the timer running out opens board 0, while a show event
 * cancels the timer and waits for removal. curIndex is shared state that UI actions write and the
 * board 5 and drag 5 callbacks read to pick a slot. _isToo2Success picks which branch resetTool2
 * takes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MSceneLevel0 : MSenceManager {

    /// <summary>
    /// Only entries 0, 1 and 2 are used, and init chains them so they play in the order 0, then 2,
    /// then 1.
    /// </summary>
    public MSimpleConversation[] conversations;
    /// <summary>
    /// Slot index 0–2 chosen by UI actions 8–10 and 18–20. Board 5 reads it to choose UI action 11
    /// + curIndex and the slot to mark fixed, and drag5ReleaseCallFunc reads it to unfix a slot on
    /// drag 4.
    /// </summary>
    int curIndex;
    /// <summary>
    /// Set to true when drag 0 is destroyed (desToryCallfunc case 0) and never cleared in this
    /// class, so resetTool2 uses its second branch from then on.
    /// </summary>
    bool _isToo2Success = false;

    /// <summary>
    /// Two-second fallback timer started in init; both ad handlers clear its callback and stop it.
    /// </summary>
    MDelayAction _delay;

	#region MSenceManager 实现
	
    /// <summary>
    /// Reached from the SDK's failed and removed events, and also called directly by the fallback
    /// timer. Only the double banner is handled: it drops all three subscriptions, opens board 0
    /// through a zero-duration delay action, and disarms the timer.
    /// </summary>
    void OnAdsOverHandler(AdType type) {
        if (type == AdType.AD_TYPE_DOUBLE_BANNER) {
            PluginManager.Instance.OnAdsFailedHandler -= OnAdsOverHandler;
            PluginManager.Instance.OnAdsRemoveHandler -= OnAdsOverHandler;
            PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;

            MDelayAction delay = gameObject.AddComponent<MDelayAction>();
            delay._duringTime = 0;
            delay.setAutoDestory(true);
            delay._overCallFunc = () => {
                _boards[0].openBoard();
            };
            delay.runAction();

            // Clearing the callback before stopping keeps the timer from calling RemoveAd and this
            // handler a second time; when the timer itself is the caller, this only stops a timer
            // that has already finished.
            _delay._overCallFunc = null;
            _delay.stopAction();
        }
    }
	
	/// <summary>
	/// A shown banner cancels the fallback timer, but the failed and removed subscriptions stay, so
	/// board 0 still opens once the banner is removed or fails.
	/// </summary>
	void OnAdsShowHandler(AdType type)
	{
		if(type == AdType.AD_TYPE_DOUBLE_BANNER)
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
		PluginManager.Instance.OnAdsFailedHandler -= OnAdsOverHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= OnAdsOverHandler;
		PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
	}

    protected override void init()
    {
        // Registers the scene under this module name; the second argument is passed as true.
        ModuleManager.Instance.EnterModule("comb1.0_core_facial", true);

        for (int i = 0; i < conversations.Length; i++)
        {
            for (int j = 0; j < conversations[i]._roleEnterAction.Length; j++)
            {
            }
        }

        // Each pairing makes a background action play alongside a board opening or closing. Boards
        // 1 and 5 share _mengheiEnter/_mengheiOut, and board 6 only gets the exit on close.
        _boards[0]._openAction._sameTimeAction = _bjActions[3];
        _boards[0]._closeAction._sameTimeAction = _bjActions[4];

        _boards[1]._openAction._sameTimeAction = _mengheiEnter;
        _boards[1]._closeAction._sameTimeAction = _mengheiOut;

        _boards[5]._openAction._sameTimeAction = _mengheiEnter;
        _boards[5]._closeAction._sameTimeAction = _mengheiOut;
        _boards[6]._closeAction._sameTimeAction = _mengheiOut;
		
        // Subscriptions are made before the timer starts, so an ad event arriving at any point can
        // disarm it.
        PluginManager.Instance.OnAdsFailedHandler += OnAdsOverHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsOverHandler;
		PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
		
		// If no show event arrives within 2 seconds, the timer removes the banner itself and runs
		// the over handler, which opens board 0 and unsubscribes.
		_delay = gameObject.AddComponent<MDelayAction>();
		_delay._duringTime = 2;
		_delay._overCallFunc = () => {
			PluginManager.Instance.adsPlugin.RemoveAd(AdType.AD_TYPE_DOUBLE_BANNER);
			OnAdsOverHandler(AdType.AD_TYPE_DOUBLE_BANNER);
		};
		_delay.runAction();
		
		
        // Closing board 0 runs UI action 0, whose completion enables button 3.
        _boards[0]._closeAction._nextAction = _UIActions[0];

        // Story chain: background action 0 ends → conversation 0 → spine 4 is shown and spine 1
        // hidden by scale → conversation 2 → background action 1 → background action 2.
        _bjActions[0]._overCallFunc = conversations[0].playTalk;
        conversations[0]._overAction._overCallFunc = () => {
            _spineAnims[4].transform.localScale = Vector3.one;
            _spineAnims[1].transform.localScale = Vector3.zero;
            conversations[2].playTalk();
        };
        conversations[2]._overAction._nextAction = _bjActions[1];
        _bjActions[1]._nextAction = _bjActions[2];

        // At the start of background action 1, spine 0 plays its "animation" clip once (loop
        // false) and sound 0 plays.
        _bjActions[1]._startCallFunc = () => {
            _spineAnims[0].state.SetAnimation(0, "animation", false);
            _spineAnims[0].timeScale = 1;

            _audioPlayer.PlayOneShot(_sounds[0]);
        };

        // When background action 1 ends, conversation 1 starts and sounds 1 and 2 follow 2 s and 6
        // s later, each on its own delay component on the audio player's object.
        _bjActions[1]._overCallFunc = () => {
            conversations[1].playTalk();

            MDelayAction delay = _audioPlayer.gameObject.AddComponent<MDelayAction>();
            delay._duringTime = 2;
            delay.setAutoDestory(true);
            delay._overCallFunc = () => {
                _audioPlayer.PlayOneShot(_sounds[1]);
            };
            delay.runAction();

            MDelayAction delay2 = _audioPlayer.gameObject.AddComponent<MDelayAction>();
            delay2._duringTime = 6;
            delay2.setAutoDestory(true);
            delay2._overCallFunc = () => {
                _audioPlayer.PlayOneShot(_sounds[2]);
            };
            delay2.runAction();

        };
        // Conversation 1 ending opens board 1, and board 1 closing runs UI action 1, which shows
        // and enables conversation 1's next-step button.
        conversations[1]._overAction._overCallFunc = _boards[1].openBoard;
        _boards[1]._closeAction._nextAction = _UIActions[1];

        _UIActions[0]._overCallFunc = () =>
        {
            _btns[3].enabled = true;
        };
        _UIActions[1]._overCallFunc = () =>
        {
            conversations[1]._nextStepBtn.enabled = true;
            conversations[1]._nextStepBtn.transform.localScale = Vector3.one;
        };
        // UI action 2 leads to board 3 and UI action 3 to board 2.
        _UIActions[2]._overCallFunc = _boards[3].openBoard;
        _UIActions[3]._overCallFunc = _boards[2].openBoard;

        // These three UI actions start at once when init runs, rather than being chained.
        _UIActions[5].runAction();
        _UIActions[6].runAction();
        _UIActions[7].runAction();

        // UI actions 8, 9 and 10 are the same except for the slot (0, 1, 2). Each opens board 5,
        // sends tool 2 back disabled, stores the slot in curIndex and marks it unfixed;
        // boardCallfunc case 5 later marks it fixed.
        _UIActions[8]._overCallFunc = () =>
        {
            _boards[5].openBoard();
            _drags[2].setDragDisable();
            _drags[2].goBackAndDisable();
            curIndex = 0;
            ((MDragForPossObj)_drags[2]).setIsFixed(0, false);
        };

        _UIActions[9]._overCallFunc = () =>
        {
            _boards[5].openBoard();
            _drags[2].setDragDisable();
            _drags[2].goBackAndDisable();
            curIndex = 1;
            ((MDragForPossObj)_drags[2]).setIsFixed(1, false);
        };

        _UIActions[10]._overCallFunc = () =>
        {
            _boards[5].openBoard();
            _drags[2].setDragDisable();
            _drags[2].goBackAndDisable();
            curIndex = 2;
            ((MDragForPossObj)_drags[2]).setIsFixed(2, false);
        };


        // These only record the slot; drag5ReleaseCallFunc later uses it to unfix that slot on
        // drag 4.
        _UIActions[18]._overCallFunc = () =>
        {
            curIndex = 0;
        };

        _UIActions[19]._overCallFunc = () =>
        {
            curIndex = 1;
        };

        _UIActions[20]._overCallFunc = () =>
        {
            curIndex = 2;
        };

        // Drags 2–6 firing their drag callback, and board 6 opening, all route to resetTool2,
        // which reconciles the fixed state of tools 0 and 1.
        _drags[6]._dragCallfunc = index => {
            resetTool2();
        };


        //开启看书时候播放的音效
        MDelayAction delayAction = _boards[2].gameObject.AddComponent<MDelayAction>();
        // A zero-length delay chained after board 2's open action, so sound 3 plays once the board
        // has finished opening.
        delayAction._duringTime = 0;
        delayAction._overCallFunc = () =>
        {
            _audioPlayer.PlayOneShot(_sounds[3]);
        };
        _boards[2]._openAction._nextAction = delayAction;

        _drags[2]._dragCallfunc = index =>
        {
            resetTool2();
        };

        _drags[3]._dragCallfunc = index =>
        {
            resetTool2();
        };

        _drags[4]._dragCallfunc = index =>
        {
            resetTool2();
        };

        _drags[5]._dragCallfunc = index =>
        {
            resetTool2();
        };

        _boards[6]._onOpenCallfunc = index => {
            resetTool2();
        };

        // Releasing drag 5 hands the tool back to drag 4 (see drag5ReleaseCallFunc).
        _drags[5]._pointerUpCallFunc = drag5ReleaseCallFunc;
        // Wires drag 4's three target actions; it needs _drags[4] to be an MDragForPossObj.
        initBrowTool();

        // UI actions 21–23 move objs 8, 9 and 10 under objs 5 as each action starts.
        _UIActions[21]._startCallFunc = () =>
        {
            _objs[8].SetParent(_objs[5]);
        };
        _UIActions[22]._startCallFunc = () =>
        {
            _objs[9].SetParent(_objs[5]);
        };
        _UIActions[23]._startCallFunc = () =>
        {
            _objs[10].SetParent(_objs[5]);
        };

        // After UI action 24 ends, spine 3 is reset to its looping idle clip, board 4 opens, and
        // the enter button is chained to the book-enter action.
        _UIActions[24]._overCallFunc = () =>
        {
            //完成鸡了个毛任务 开启自己吃的界面
            _spineAnims[3].skeleton.SetToSetupPose();
            _spineAnims[3].state.ClearTracks();
            _spineAnims[3].state.SetAnimation(0, "lv1standbymode", true);
            _spineAnims[3].timeScale = 1;
            _boards[4].openBoard();
            _UIBtnEnter._nextAction = _bookEnterAction;
        };
    }

    protected override void dragStartCallfunc(int index)
    {
    }

    /// <summary>
    /// Dispatches on the drag index. Cases 0, 1 and 3 share one effect: the drag fades on release,
    /// particle 0 turns by 50 over 1 s, then it is moved to world point (0.54, 0.93) and played
    /// with sound 7.
    /// </summary>
    protected override void dragCallfunc(int index)
    {
        switch (index)
        {
            case 0:
                // Case 0 also hides objs 3 and 4 by scaling them to zero.
                _objs[3].transform.localScale = Vector2.zero;
                _objs[4].transform.localScale = Vector2.zero;
                _drags[0].setFadeOnRelease();

                MRotateSimpleAction action = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action._duringTime = 1;
                action._transform = _particles[0].transform;
                action._targetRotate = 50;
                action._overCallFunc = () => {
                    // Undoes the turn by rotating by the negative of the current local z angle.
                    // For example, at z = 50 the call rotates by −50 and returns the particle to
                    // 0.
                    _particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action.setAutoDestory(true);
                action.runAction();

                _particles[0].transform.position = new Vector3(0.54f, 0.93f, 0);
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[7]);

                break;
            case 1:
                _drags[1].setFadeOnRelease();

                MRotateSimpleAction action1 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action1._duringTime = 1;
                action1._transform = _particles[0].transform;
                action1._targetRotate = 50;
                action1._overCallFunc = () =>
                {
                    _particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action1.setAutoDestory(true);
                action1.runAction();

                _particles[0].transform.position = new Vector3(0.54f, 0.93f, 0);
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[7]);
                break;
            case 3:
                _drags[3].setFadeOnRelease();
                MRotateSimpleAction action2 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                action2._duringTime = 1;
                action2._transform = _particles[0].transform;
                action2._targetRotate = 50;
                action2._overCallFunc = () =>
                {
                    _particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                };
                action2.setAutoDestory(true);
                action2.runAction();

                _particles[0].transform.position = new Vector3(0.54f, 0.93f, 0);
                _particles[0].Play();
                _audioPlayer.PlayOneShot(_sounds[7]);
                break;
            // Case 4 uses particle 1, turned by 30, placed at drag 5's target position with sound
            // 8, and grants reward 3.
            case 4:
                //添加一个旋转
                MRotateSimpleAction action3 = _particles[1].gameObject.AddComponent<MRotateSimpleAction>();
                action3._duringTime = 1;
                action3._transform = _particles[1].transform;
                action3._targetRotate = 30;
                action3._overCallFunc = () =>
                {
                    _particles[1].transform.Rotate(new Vector3(0, 0, -_particles[1].transform.localRotation.eulerAngles.z));
                };
                action3.setAutoDestory(true);
                action3.runAction();

                // Requires _drags[5] to be an MDragForPosObj with a _target.
                _particles[1].transform.position = ((MDragForPosObj)_drags[5])._target.position;
                _particles[1].Play();
                _audioPlayer.PlayOneShot(_sounds[8]);

                //加分
                updateReward(3);
                break;
            case 6:

                // Case 6 disables drag 6 and builds a four-step group action. The kind, transform,
                // delay and Vector2 arrays are parallel by step index 0–3, while _ak_fPara holds
                // three values.
                _drags[6].setDragDisable();
                MGroupAction gpAction = _drags[6].gameObject.AddComponent<MGroupAction>();
                gpAction.setAutoDestory(true);
                gpAction._ak_kind = new MGroupAction.ActionKind[4];
                gpAction._ak_kind[0] = MGroupAction.ActionKind.AK_posToSimple;
                gpAction._ak_kind[1] = MGroupAction.ActionKind.AK_posBySimple;
                gpAction._ak_kind[2] = MGroupAction.ActionKind.AK_posBySimple;
                gpAction._ak_kind[3] = MGroupAction.ActionKind.AK_posByInstant;
                gpAction._ak_transform = new Transform[4];
                gpAction._ak_transform[0] = _drags[6].transform;
                gpAction._ak_transform[1] = _objs[7];
                gpAction._ak_transform[2] = _particles[3].transform;
                gpAction._ak_transform[3] = _particles[3].transform;
                gpAction._ak_runTimeDelay = new float[4];
                gpAction._ak_runTimeDelay[0] = 0;
                gpAction._ak_runTimeDelay[1] = 0.6f;
                gpAction._ak_runTimeDelay[2] = 0;
                gpAction._ak_runTimeDelay[3] = 1.7f;
                gpAction._ak_fPara = new float[3];
                gpAction._ak_fPara[0] = 0.5f;
                gpAction._ak_fPara[1] = 1.5f;
                gpAction._ak_fPara[2] = 1;
                gpAction._ak_vec2Para = new Vector2[4];
                gpAction._ak_vec2Para[0] = new Vector2(0.5f, -1.5f);
                gpAction._ak_vec2Para[1] = new Vector2(0f, -0.8f);
                gpAction._ak_vec2Para[2] = new Vector2(0, 1);
                gpAction._ak_vec2Para[3] = new Vector2(0, -1f);
                // When the group finishes, particle 0 bursts at drag 6, tool 6 goes back disabled,
                // spine 3 returns to its looping idle clip, particle 3 stops and background action
                // 5 runs.
                gpAction._overCallFunc = () =>
                {
                    MRotateSimpleAction action4 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    action4._duringTime = 1;
                    action4._transform = _particles[0].transform;
                    action4._targetRotate = 50;
                    action4._overCallFunc = () =>
                    {
                        _particles[0].transform.Rotate(new Vector3(0, 0, -_particles[0].transform.localRotation.eulerAngles.z));
                    };
                    action4.setAutoDestory(true);
                    action4.runAction();

                    _audioPlayer.PlayOneShot(_sounds[7]);


                    _particles[0].transform.position = _drags[6].transform.position;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[7]);
                    _drags[6].goBackAndDisable();

                    _spineAnims[3].skeleton.SetToSetupPose();
                    _spineAnims[3].state.ClearTracks();
                    _spineAnims[3].state.SetAnimation(0, "lv1standbymode", true);
                    _spineAnims[3].timeScale = 1;

                    _particles[3].Stop();

                    _bjActions[5].runAction();

                };


                //延时0.7s 播放吞咽动画
                MDelayAction delayAction = _drags[6].gameObject.AddComponent<MDelayAction>();
                delayAction.setAutoDestory(true);
                delayAction._duringTime = 0.7f;
                delayAction._overCallFunc = () =>
                {
                    _particles[3].Play();
                    _audioPlayer.PlayOneShot(_sounds[9]);
                };
                delayAction.runAction();

                MDelayAction delayAction2 = _drags[6].gameObject.AddComponent<MDelayAction>();
                delayAction2.setAutoDestory(true);
                delayAction2._duringTime = 0.7f + 0.6f;
                delayAction2._overCallFunc = () =>
                {
                    _particles[3].Stop();
                };
                delayAction2.runAction();


                gpAction.runAction();


                MDelayAction delayAction3 = _drags[6].gameObject.AddComponent<MDelayAction>();
                delayAction3._duringTime = 0.5f;
                delayAction3.setAutoDestory(true);
                delayAction3.runAction();
                delayAction3._overCallFunc = () =>
                {
                    _spineAnims[3].skeleton.SetToSetupPose();
                    _spineAnims[3].state.ClearTracks();
                    _spineAnims[3].state.SetAnimation(0, "drink", true);
                    _spineAnims[3].timeScale = 1;
                };
                delayAction3.runAction();

                _drags[6].setFadeOnRelease();




                break;
        }

    }

    /// <summary>
    /// Dispatches on the destroyed drag index. Cases 1, 3, 4 and 6 grant reward 1, 4, 3 and 0, and
    /// cases 1 and 3 also re-enable their own drag.
    /// </summary>
    protected override void desToryCallfunc(int index)
    {
        switch (index)
        {
            case 0:
                //p拖完两个插头的第一步后，把第二个出现
                showObj(_drags[0], 0, 0);
                // Tool 1 appears 0.7 s later; only then is it reset, enabled and set shaking.
                showObj(_drags[1], 0.7f, 0)._overCallFunc = () =>
                {
                    _drags[1].reset();
                    _drags[1].enabled = true;
                    _drags[1].startShake();
                };



                // From here on resetTool2 works on tool 1's unfixed slots instead of replaying
                // tool 0's fixed ones.
                _isToo2Success = true;
                break;
            case 1:
                updateReward(1);
                _drags[1].setDragEnable();
                break;

            case 3:
                updateReward(4);
                _drags[3].setDragEnable();
                break;
            case 4:
                updateReward(3);
                break;
            case 6:
                _drags[6].setDragDisable();
                // Shrinks x and y to zero and keeps z at 1. Touch object 0 then scales to 0.4 and
                // becomes the way forward.
                _drags[6].transform.localScale = new Vector3(0, 0, 1);
                scaleButton(_touchObjs[0], 0.4f, 0, true);
                updateReward(0);
                break;
        }

    }

    protected override void boardCallfunc(int index)
    {
        switch (index)
        {
            case 3:
                //看书造型结束
                //无法点击
                _boards[3]._closeAction._sameTimeAction = _mengheiOut;
                // Board 3 becomes unclickable while its ending plays.
                _boards[3].setBoraderDisable();

                //延时2秒后 播放泡泡特效
                MDelayAction delayAction = _boards[3].gameObject.AddComponent<MDelayAction>();
                delayAction._duringTime = 2;
                delayAction.setAutoDestory(true);
                // Two seconds after board 3's callback, particle 2 bursts at the origin with sound
                // 5, objs 2 moves under _topNode, UI action 4 runs and board 1 is hidden by scale.
                delayAction._overCallFunc = () =>
                {
                    _particles[2].transform.position = Vector3.zero;
                    _particles[2].Play();
                    _audioPlayer.PlayOneShot(_sounds[5]);


                    _objs[2].SetParent(_topNode);
                    _UIActions[4].runAction();
                    _boards[1].transform.localScale = Vector3.zero;


                    MDelayAction delayActionA = _boards[3].gameObject.AddComponent<MDelayAction>();
                    delayActionA._duringTime = 2;
                    delayActionA.setAutoDestory(true);
                    // A further 2 s later (4 s in all), spine 2 is swapped for spine 3 in its idle
                    // loop, and board 3 is marked successful and closed. That close reaches
                    // boardcloseCallfunc case 3, which opens board 4.
                    delayActionA._overCallFunc = () =>
                    {
                        _spineAnims[2].transform.localScale = Vector3.zero;
                        _spineAnims[3].transform.localScale = Vector3.one;
                        _spineAnims[3].state.SetAnimation(0, "lv1standbymode", true);
                        _spineAnims[3].timeScale = 1;

                        _boards[3].setSuccessed();
                        _boards[3].closeBoard();

                        _audioPlayer.PlayOneShot(_sounds[6]);
                    };
                    delayActionA.runAction();



                };
                delayAction.runAction();


                break;
            case 5:

                //设置自己的背景看不到 让boarder不可以点击
                _boards[5].setBoraderDisable();
                // Picks the UI action for the current slot; for example, curIndex 2 runs UI action
                // 13. Its completion is reassigned here on every pass so that it closes board 5.
                _UIActions[11 + curIndex]._overCallFunc = _boards[5].closeBoard;


                _UIActions[11 + curIndex].runAction();


                //添加一个旋转
                MRotateSimpleAction action3 = _particles[1].gameObject.AddComponent<MRotateSimpleAction>();
                action3._duringTime = 1;
                action3._transform = _particles[1].transform;
                action3._targetRotate = 30;
                action3._overCallFunc = () =>
                {
                    _particles[1].transform.Rotate(new Vector3(0, 0, -_particles[1].transform.localRotation.eulerAngles.z));
                };
                action3.setAutoDestory(true);
                action3.runAction();

                _particles[1].transform.position = _boards[5].transform.position;
                _particles[1].Play();
                _audioPlayer.PlayOneShot(_sounds[8]);






                ((MDragForPossObj)_drags[2]).setIsFixed(curIndex, true);

                // Board 5 only succeeds once every slot of tool 2 is fixed. If
                // _bookBoard.getAllExcept(2) also returns true, the scene is disabled and
                // _isPingbi is set.
                if (((MDragForPossObj)_drags[2]).isAllFixed())
                {
                    _boards[5].setSuccessed();
                    if (_bookBoard.getAllExcept(2))
                    {
                        setSceneDisable();
                        _isPingbi = true;
                    }
                }

                break;
            case 6:
                // Turns off both the component and its touch flag on touch object 0.
                _touchObjs[0].enabled = false;
                _touchObjs[0]._touchEnabled = false;
                break;
        }
    }

    protected override void boardcloseCallfunc(int index)
    {
        switch (index)
        {
            case 3:
                // After board 3 closes, board 4 opens and is chained to the enter button, which is
                // chained to the book-enter action.
                _boards[4]._openAction._nextAction = _UIBtnEnter;
                _UIBtnEnter._nextAction = _bookEnterAction;
                _boards[4].openBoard();
                break;
            case 5:
                // Board 5 closing grants reward 2 and lets tool 2 be dragged again;
                // onBoardCloseFinished re-enables the same drag when the close finishes.
                updateReward(2);
                _drags[2].setDragEnable();
                break;
            case 6:
                // Tool 6 reappears after 0.5 s, then starts shaking and is reset and enabled.
                // Touch object 0 shrinks to zero but keeps touch enabled.
                showObj(_drags[6], 0.5f, 0)._overCallFunc = () =>
                {
                    _drags[6].startShake();
                    _drags[6].reset();
                    _drags[6].enabled = true;
                };

                scaleButton(_touchObjs[0], 0, 0, false);
                _touchObjs[0]._touchEnabled = true;


                break;
        }
    }

    protected override void onBoardCloseFinished(int index)
    {
        switch (index)
        {
            case 5:
                _drags[2].setDragEnable();
                break;
        }
    }


    #endregion

    /// <summary>
    /// Each of drag 4's three target actions hands the tool from drag 4 to drag 5. Drag 4 is hidden
    /// and disabled, drag 5 is reset and enabled, and objs 6 is scaled to 0.6 and turned to a z
    /// angle of 32. Drag 5's release then returns the tool and queues UI action 14, 15 or 16 for
    /// slot 0, 1 or 2.
    /// </summary>
    void initBrowTool()
    {
        MDragForPossObj drag1 = (MDragForPossObj)_drags[4];
        drag1._targetActions[0]._startCallFunc = () =>
        {
            drag1.setDragDisable();
            drag1.transform.localScale = Vector3.zero;

            _drags[5].reset();
            _drags[5].setDragEnable();
            _objs[6].transform.localScale = Vector3.one * 0.6f;
            // Rotating by 32 minus the current world z angle lands on 32; for example, from z = 10
            // it rotates by 22.
            _objs[6].transform.Rotate(new Vector3(0, 0, 32 - _objs[6].transform.eulerAngles.z));

            _drags[5]._releaseAction._overCallFunc = () =>
            {
                // On release, drag 4 reappears where drag 5 was, returns and re-enables, drag 5 is
                // hidden, and slot 0 of drag 4 is unfixed.
                drag1.transform.position = _drags[5].transform.position;
                drag1.goBackAndEnable();
                _drags[5].transform.localScale = Vector3.zero;
                drag1.setIsFixed(0, false);
            };
            _drags[5]._releaseAction._nextAction = _UIActions[14];

            // Builds a pointer event at drag 4's screen position and sends it to drag 5 as a
            // press, so drag 5 is under the pointer without a new touch.
            UnityEngine.EventSystems.EventSystem eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
            UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(eventSystem);
            pointer.position = Camera.main.WorldToScreenPoint(_drags[4].transform.position);

            _drags[5].OnPointerDown(pointer);
        };


        drag1._targetActions[1]._startCallFunc = () =>
                {
                    drag1.setDragDisable();
                    drag1.transform.localScale = Vector3.zero;
                    _drags[5].transform.position = _drags[4].transform.position;
                    _drags[5].setDragEnable();
                    _drags[5].setIsWraped(true);
                    _drags[5].reset();
                    _objs[6].transform.localScale = Vector3.one * 0.6f;
                    _objs[6].transform.Rotate(new Vector3(0, 0, 32 - _objs[6].transform.eulerAngles.z));

                    _drags[5]._releaseAction._overCallFunc = () =>
                    {
                        drag1.transform.position = _drags[5].transform.position;
                        drag1.goBackAndEnable();
                        _drags[5].transform.localScale = Vector3.zero;
                        drag1.setIsFixed(1, false);
                    };
                    _drags[5]._releaseAction._nextAction = _UIActions[15];
                };

        drag1._targetActions[2]._startCallFunc = () =>
        {
            drag1.setDragDisable();
            drag1.transform.localScale = Vector3.zero;
            _drags[5].transform.position = _drags[4].transform.position;
            _drags[5].setDragEnable();
            _drags[5].setIsWraped(true);
            _drags[5].reset();
            _objs[6].transform.localScale = Vector3.one * 0.6f;
            _objs[6].transform.Rotate(new Vector3(0, 0, 32 - _objs[6].transform.eulerAngles.z));

            _drags[5]._releaseAction._overCallFunc = () =>
            {
                drag1.transform.position = _drags[5].transform.position;
                drag1.goBackAndEnable();
                _drags[5].transform.localScale = Vector3.zero;
                drag1.setIsFixed(2, false);
            };
            _drags[5]._releaseAction._nextAction = _UIActions[16];
        };
    }



    /// <summary>
    /// The local drag1 here is _drags[1], not the drag 4 used in initBrowTool. The loops run over
    /// tool 1's target actions and index both flag arrays, so each array must be at least that
    /// long.
    /// </summary>
    void resetTool2()
    {
        MDragForPossObj drag0 = _drags[0].GetComponent<MDragForPossObj>();
        MDragForPossObj drag1 = _drags[1].GetComponent<MDragForPossObj>();


        bool[] isFixeds1 = drag0.getIsFixeds();
        bool[] isFixeds2 = drag1.getIsFixeds();

        // Before tool 0 is destroyed, each slot fixed on tool 0 replays tool 1's matching target
        // action, and tool 0's progress is reset.
        if (!_isToo2Success)
        {
            for (int i = 0; i < drag1._targetActions.Length; i++)
            {
                if (isFixeds1[i])
                {
                    drag1._targetActions[i].runAction();
                }
            }
            drag0.resetProgress(false);
        }
        else
        {
            // After tool 0 is destroyed, tool 1's actions run for its unfixed slots. Tool 1's
            // progress is reset, reward 1 is granted and its shaking stops.
            for (int i = 0; i < drag1._targetActions.Length; i++)
            {
                if (!isFixeds2[i])
                {
                    drag1._targetActions[i].runAction();
                }
            }
            drag1.resetProgress(true);
            updateReward(1);
            _drags[1].stopShake();
        }
    }

    void drag5ReleaseCallFunc(int index)
    {
        // Puts drag 4 back where drag 5 was released and makes it visible. Both drags are then
        // left disabled and unwrapped.
        _drags[4].transform.position = _drags[5].transform.position;
        _drags[4].goBackAndEnable();
        _drags[4].transform.localScale = Vector3.one;
        _drags[5].transform.localScale = Vector3.zero;
        _drags[5].setIsWraped(false);


        _drags[5].setDragDisable();
        _drags[4].setDragDisable();
        _drags[4].setIsWraped(false);

        // objs 6 gets a scale of one while parented under objs 5, then returns under drag 5 at
        // local position (-1, 1).
        _objs[6].SetParent(_objs[5]);
        _objs[6].transform.localScale = Vector3.one;
        _objs[6].SetParent(_drags[5].transform);
        _objs[6].localPosition = new Vector3(-1, 1, 0);

        ((MDragForPossObj)_drags[4]).setIsFixed(curIndex, false);
    }
}
