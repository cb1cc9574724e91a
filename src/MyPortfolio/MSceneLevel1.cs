/*
 * Scripts the first level's flow: init chains the actions of boards, layers, UI actions and person
 * actions so that each finished step starts the next. Board 0 opens only once a rewarded ad has
 * shown and gone, has failed, or has not shown within two seconds; the shared _delay timer and the
 * PluginManager handlers decide which. Drag, destroy and board callbacks from the base class grant
 * rewards, play a rotating particle burst with a sound, and move between boards. Calling
 * setSceneDisable and then setting _isPingbi locks input, because setSceneEnable does nothing
 * while the flag is set; in this class only delay7 clears it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;


namespace MyPortfolio
{
    public class MSceneLevel1 : MSenceManager
    {
        /// <summary>
        /// Layer drag, turned back on after the reward steps and by boardCallfunc(3), and reset
        /// together with _dragForaMLayer whenever board 2 closes.
        /// </summary>
        public MDragForALayer _dragForaLayer;

        /// <summary>
        /// Second layer drag. It is enabled when layer 1 starts leaving and is reset alongside
        /// _dragForaLayer.
        /// </summary>
        public MDragForALayer _dragForaMLayer;

        /// <summary>
        /// Indices 0 and 1 are wired in init. Both run the menghei actions two levels deep inside
        /// their enter and out actions, and both play prompt 1 once entered.
        /// </summary>
        public MLayer[] _layers;

        /// <summary>
        /// When every item is fixed, its _allFixedAction (delay2) closes the layer after one second
        /// and then grants reward 4.
        /// </summary>
        public MCollectLayer collectLayer;

        /// <summary>
        /// Put onto _objs[0]'s SpriteRenderer when _UIActions[2] starts.
        /// </summary>
        public Sprite saiHongSprite;

        /// <summary>
        /// Switched on and off with the scene by the overrides at the bottom; setDragsDisEnable
        /// also clears its _enabled field.
        /// </summary>
        public MTouchForLayer _touchForLayer;
        /// <summary>
        /// Two-second timeout started in init. If no rewarded ad shows before it runs out, it
        /// removes the ad and treats it as failed, so board 0 still opens. Both handlers clear its
        /// callback before stopping it.
        /// </summary>
        MDelayAction _delay;
        /// <summary>
        /// Handles both failure and removal of a rewarded ad; other ad types are ignored. It
        /// unsubscribes all three handlers so repeated events cannot reach it again. It then opens
        /// board 0 through a zero-length, self-destroying delay and cancels the timeout.
        /// </summary>
        void OnAdsFailedHandler(AdType type)
        {
            if(type == AdType.rewarded)
            {
                PluginManager.Instance.OnAdsFailedHandler -= OnAdsFailedHandler;
                PluginManager.Instance.OnAdsRemoveHandler -= OnAdsFailedHandler;
                PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;

                var delay = gameObject.AddComponent<MDelayAction>();
                delay._duringTime = 0f;
                delay.setAutoDestory(true);
                delay._overCallFunc = delegate
                {
                    _boards[0]._openAction.runAction();
                };
                
                delay.runAction();
                _delay._overCallFunc = null;
                _delay.stopAction();
            }
            
        }
        /// <summary>
        /// Once a rewarded ad is showing, the timeout is cancelled. Only the show handler is
        /// removed, so the failed/removed handler still opens board 0 when the ad goes away.
        /// </summary>
        void OnAdsShowHandler(AdType type)
        {
            if (type == AdType.rewarded)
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
        /// Wires the whole level in one pass. It sets up the ad gate and its timeout, links each
        /// action's _nextAction, _sameTimeAction and callbacks, and creates the delay actions that
        /// grant rewards.
        /// </summary>
        protected override void init()
        {
            ModuleManager.Instance.EnterModule("comb1.0_core_makeup", true);

            // The menghei enter and out actions run alongside board 0 opening and closing.
            _boards[0]._openAction._sameTimeAction = _mengheiEnter;
            _boards[0]._closeAction._sameTimeAction = _mengheiOut;

            // Runs right after _UIActions[0]. It is not auto-destroyed because delay2 links it in
            // again after the collect layer closes. When updateReward(3) reports true it plays a
            // burst at (0.64, 1.31); in every case it re-enables the layer drag.
            var delayAction1 = gameObject.AddComponent<MDelayAction>();
            _UIActions[0]._nextAction = delayAction1;
            delayAction1._duringTime = 0f;
            
            delayAction1._overCallFunc = delegate
            {
                if (updateReward(3))
                {
                    // Burst pattern used throughout: a one-second rotation to 50 that, when
                    // finished, turns the particle back by its current local z angle. The particle
                    // is then moved and played, and sound 0 plays once. The rotation component
                    // destroys itself when done.
                    var rotateAction = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction._duringTime = 1f;
                    rotateAction._transform = _particles[0].transform;
                    rotateAction._targetRotate = 50f;
                    rotateAction._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction.setAutoDestory(true);
                    rotateAction.runAction();
                    _particles[0].transform.position = new Vector3(0.64f, 1.31f, 0f);
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                }
                _dragForaLayer.setEnable();
            };

            // Nested: the layer's enter action has its own same-time action, and that inner action
            // carries _mengheiEnter. Prompt 1 starts when the inner action ends.
            _layers[0]._enterAction._sameTimeAction._sameTimeAction = _mengheiEnter;
            _layers[0]._enterAction._sameTimeAction._overCallFunc = _prompts[1].playPrompt;

            _layers[0]._outAction._sameTimeAction._sameTimeAction = _mengheiOut;

            _layers[1]._enterAction._sameTimeAction._sameTimeAction = _mengheiEnter;
            _layers[1]._outAction._sameTimeAction._sameTimeAction = _mengheiOut;
            _layers[1]._enterAction._sameTimeAction._overCallFunc = _prompts[1].playPrompt;

            collectLayer._enterAction._sameTimeAction = _mengheiEnter;
            collectLayer._outAction._sameTimeAction = _mengheiOut;

            // Subscribed before _delay starts, so an ad event that arrives during the two seconds
            // cancels or ends the wait.
            PluginManager.Instance.OnAdsFailedHandler += OnAdsFailedHandler;
            PluginManager.Instance.OnAdsRemoveHandler += OnAdsFailedHandler;
            PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
            _delay = gameObject.AddComponent<MDelayAction>();
            _delay._duringTime = 2f;
            _delay._overCallFunc = delegate
            {
                // Timeout path: no rewarded ad has shown, so it is removed and handled as a
                // failure, which opens board 0.
                PluginManager.Instance.adsPlugin.RemoveAd((int)AdType.rewarded);
                OnAdsFailedHandler(AdType.rewarded);
            };
            _delay.runAction();

            // Main chain: board 0 closes, person action 0 plays, board 1 opens for the first time,
            // then the UI button enters and callfunc1 starts prompt 0.
            _boards[0]._closeAction._nextAction = _personActions[0];

            _personActions[0]._nextAction = _boards[1]._firstOpenAction;

            _boards[1]._firstOpenAction._nextAction = _UIBtnEnter;

            _UIBtnEnter._overCallFunc = callfunc1;

            // Board 2's first opening brings in the book, and closing board 3 reopens board 2.
            _boards[2]._firstOpenAction._nextAction = _bookEnterAction;

            _boards[3]._closeAction._nextAction = _boards[2]._openAction;

            _boards[3]._firstOpenAction.setAutoDestory(true);

            // Given to collectLayer as _allFixedAction. After one second it closes the layer and
            // points _UIActions[0] back at delayAction1. Half a second later it grants reward 4
            // with a burst at the origin.
            var delay2 = collectLayer.gameObject.AddComponent<MDelayAction>();
            delay2._duringTime = 1f;
            delay2._overCallFunc = delegate
            {
                collectLayer.closeLayer();
                var delay3 = collectLayer.gameObject.AddComponent<MDelayAction>();
                _UIActions[0]._nextAction = delayAction1;
                delay3._duringTime = .5f;
                delay3.setAutoDestory(true);
                delay3._overCallFunc = delegate
                {
                    if (updateReward(4))
                    {
                        var rotateAction = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                        rotateAction._duringTime = 1f;
                        rotateAction._transform = _particles[0].transform;
                        rotateAction._targetRotate = 50f;
                        rotateAction._overCallFunc = delegate
                        {
                            _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                        };
                        rotateAction.setAutoDestory(true);
                        rotateAction.runAction();
                        _particles[0].transform.position = Vector3.zero;
                        _particles[0].Play();
                        _audioPlayer.PlayOneShot(_sounds[0]);
                    }
                    _dragForaLayer.setEnable();
                    // If getAllExcept(4) is true, the scene is disabled and then _isPingbi is set,
                    // so later setSceneEnable calls are ignored until delay7 clears the flag.
                    if (_bookBoard.getAllExcept(4))
                    {
                        setSceneDisable();
                        _isPingbi = true;
                    }
                };
                delay3.runAction();
            };
            collectLayer._allFixedAction = delay2;

            // _UIActions[2] closes board 2 at once and opens board 4 half a second later.
            _UIActions[2]._overCallFunc = delegate
            {
                var delay3 = _boards[2].gameObject.AddComponent<MDelayAction>();
                delay3._duringTime = .5f;
                delay3.setAutoDestory(true);
                delay3._startCallFunc = delegate
                {
                    _boards[2].closeBoard();
                };
                delay3._overCallFunc = delegate
                {
                    _boards[4].openBoard();
                };
                delay3.runAction();
            };
            _UIActions[3]._overCallFunc = _layers[1].openLayer;

            // Runs after every close of board 4, so it is not auto-destroyed. It reopens board 2
            // and, half a second on, grants reward 2 with a burst at the origin.
            var delay4 = _boards[2].gameObject.AddComponent<MDelayAction>();
            delay4._duringTime = .5f;
            
            delay4._startCallFunc = delegate
            {
                _boards[2].openBoard();
            };
            delay4._overCallFunc = delegate
            {
                if (updateReward(2))
                {
                    var rotateAction = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction._duringTime = 1f;
                    rotateAction._transform = _particles[0].transform;
                    rotateAction._targetRotate = 50f;
                    rotateAction._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction.setAutoDestory(true);
                    rotateAction.runAction();
                    _particles[0].transform.position = Vector3.zero;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                }
            };


            _boards[4]._closeAction._nextAction = delay4;

            // Before board 4's close button acts, a true getAllExcept(2) sets _mengheiEnter's
            // scale to one and locks the scene.
            _boards[4]._closeBtnClickAction._startCallFunc = delegate
            {
                if (_bookBoard.getAllExcept(2))
                {
                    _mengheiEnter._transform.localScale = Vector3.one;
                    setSceneDisable();
                    _isPingbi = true;
                }
            };

            // Follows layer 1's out action: after half a second it grants reward 1 with a burst at
            // (0.71, 0.48), then destroys itself.
            var delay5 = _layers[1].gameObject.AddComponent<MDelayAction>();
            delay5.setAutoDestory(true);
            delay5._duringTime = .5f;
            delay5._overCallFunc = delegate
            {
                if (updateReward(1))
                {

                    var rotateAction = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction._duringTime = 1f;
                    rotateAction._transform = _particles[0].transform;
                    rotateAction._targetRotate = 50f;
                    rotateAction._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction.setAutoDestory(true);
                    rotateAction.runAction();
                    _particles[0].transform.position = new Vector3(0.71f, 0.48f, 0f);
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                }
            };
            // Prompt 1, started when a layer enters, is stopped as either layer starts leaving.
            // Layer 1 also hands drag control to _dragForaMLayer.
            _layers[0]._outAction._startCallFunc = _prompts[1].stopPrompt;
            _layers[1]._outAction._nextAction = delay5;
            _layers[1]._outAction._startCallFunc = delegate
            {
                _dragForaMLayer.setEnable();

                _prompts[1].stopPrompt();
            };

            _UIActions[2]._startCallFunc = delegate
            {
                _objs[0].GetComponent<SpriteRenderer>().sprite = saiHongSprite;
            };

            // Board 3's close button grants reward 0 and re-enables drags and buttons through
            // boardCallfunc(3).
            _boards[3]._closeBtnClickAction._startCallFunc = delegate
            {
                boardCallfunc(3);
            };

            // Zero-length and shared by board 2's close and final close, so both layer drags are
            // reset at the same moment either closing runs.
            var delay6 = _boards[2].gameObject.AddComponent<MDelayAction>();
            delay6._duringTime = 0f;
            delay6._overCallFunc = delegate
            {
                _dragForaLayer.resetDrag();
                _dragForaMLayer.resetDrag();
            };

            _boards[2]._closeAction._sameTimeAction = delay6;
            _boards[2]._finalCloseAction._sameTimeAction = delay6;

            // Touching object 0 locks the scene and clears what follows board 2's close, so
            // nothing chains after that close.
            _touchObjs[0]._action._startCallFunc = delegate
            {
                setSceneDisable();
                _isPingbi = true;
                _boards[2]._closeAction._nextAction = null;
            };

            // Unlocks the scene. _isPingbi is cleared first because setSceneEnable returns early
            // while it is set. This one action is shared by every opening of boards 3 and 4.
            var delay7 = _boards[3].gameObject.AddComponent<MDelayAction>();
            delay7._duringTime = 0f;
            delay7._overCallFunc = delegate
            {
                _isPingbi = false;
                setSceneEnable();
            };
            _boards[3]._firstOpenAction._nextAction = delay7;
            _boards[3]._openAction._nextAction = delay7;
            _boards[4]._firstOpenAction._nextAction = delay7;
            _boards[4]._openAction._nextAction = delay7;

            // Layer 1's close button locks the scene when getAllExcept(1) is true.
            _layers[1]._closeBtnClickAction._startCallFunc = delegate {
                if (_bookBoard.getAllExcept(1))
                {
                    setSceneDisable();
                    _isPingbi = true;
                }
            };
        }

        /// <summary>
        /// Index 0 stops prompt 0 and drops _UIBtnEnter's callback, so callfunc1 cannot start the
        /// prompt once dragging has begun. Index 2 fades on release only when the canvas already
        /// shows its source, which dragCallfunc(2) switches on after the first success.
        /// </summary>
        protected override void dragStartCallfunc(int index)
        {
            switch (index)
            {
                case 0:
                    _prompts[0].stopPrompt();
                    _UIBtnEnter._overCallFunc = null;
                    break;
                case 2:
                    var drag = (MDragForBrushObj)_drags[2];
                    if(drag._painterCanvas.isShowSource)
                    {
                        _drags[2].setFadeOnRelease();
                    }
                    break;
            }
        }

        /// <summary>
        /// Called on a successful drop of the drag at index. Index 0 sets board 1's final close to
        /// lead into person action 1, with background action 0 running alongside, and then into
        /// board 2. These links are set before runAction so this run uses them. It then destroys
        /// drag 0, loops the spine "animation", bursts at (0.86, 1.42) and re-enables the scene.
        /// </summary>
        protected override void dragCallfunc(int index)
        {
            switch (index)
            {
                case 0:
                    _boards[1]._finalCloseAction._nextAction = _personActions[1];
                    _personActions[1]._nextAction = _boards[2]._firstOpenAction;
                    _personActions[1]._sameTimeAction = _bjActions[0];
                    _boards[1]._finalCloseAction.runAction();
                    _prompts[0].stopPrompt();
                    _personActions[2].runAction();
                    GameObject.Destroy(_drags[0].gameObject);


                    _spineAnims[0].state.SetAnimation(0, "animation", true);
                    _spineAnims[0].timeScale = 1f;

                    var rotateAction = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction._duringTime = 1f;
                    rotateAction._transform = _particles[0].transform;
                    rotateAction._targetRotate = 50f;
                    rotateAction._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction.setAutoDestory(true);
                    rotateAction.runAction();
                    _particles[0].transform.position = new Vector3(0.86f, 1.42f, 0f);
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    setSceneEnable();
                    break;
                case 1:
                    _drags[1].setFadeOnRelease();
                    var rotateAction1 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction1._duringTime = 1f;
                    rotateAction1._transform = _particles[0].transform;
                    rotateAction1._targetRotate = 50f;
                    rotateAction1._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction1.setAutoDestory(true);
                    rotateAction1.runAction();
                    _particles[0].transform.position = Vector3.zero;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    break;
                // Drag 2 marks board 3 as successful and re-inits the painter canvas with
                // isShowSource on. Its burst sits at the drag's first prompt position.
                case 2:
                    _drags[2].setFadeOnRelease();
                    _boards[3].setSuccessed();
                    var drag = (MDragForBrushObj)_drags[2];
                    drag._painterCanvas.isShowSource = true;
                    drag._painterCanvas.Init();

                    
                    var rotateAction2 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction2._duringTime = 1f;
                    rotateAction2._transform = _particles[0].transform;
                    rotateAction2._targetRotate = 50f;
                    rotateAction2._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction2.setAutoDestory(true);
                    rotateAction2.runAction();
                    _particles[0].transform.position = (Vector3)_drags[2]._promptPoss[0];
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    break;
            }
        }

        /// <summary>
        /// Destroying drag 1 shows drag 2; when that finishes, drag 2 is reset, enabled and set
        /// shaking. Destroying drag 2 locks the scene, disables that drag, sets _nowBoard to board
        /// 2 and _nextBoard to board 3, and calls changeBoard after 0.3 s.
        /// </summary>
        protected override void desToryCallfunc(int index)
        {
            switch (index)
            {
                case 1:
                    showObj(_drags[2],.4f,.5f)._overCallFunc = delegate
                    {
                        _drags[2].reset();
                        _drags[2].enabled = true;
                        _drags[2].startShake();
                    };
                    Destroy(_drags[1].gameObject);
                    break;
                case 2:
                    setSceneDisable();
                    _isPingbi = true;
                    _drags[2].enabled = false;
                    _nowBoard = _boards[2];
                    _nextBoard = _boards[3];
                    var delay = gameObject.AddComponent<MDelayAction>();
                    delay._duringTime = .3f;
                    delay._overCallFunc = changeBoard;
                    delay.setAutoDestory(true);
                    delay.runAction();
                    break;
            }
        }

        /// <summary>
        /// Board 3: grants reward 0 with a burst at drag 2's first prompt position. It then
        /// re-enables every drag still alive, every non-null button and the layer drag. Unity's
        /// bool test on _drags[i] is false for destroyed objects, so drags destroyed earlier, such
        /// as 0 and 1, are skipped.
        /// </summary>
        protected override void boardCallfunc(int index)
        {
            switch (index)
            {
                case 3:
                    if (updateReward(0))
                    {
                        var rotateAction = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                        rotateAction._duringTime = 1f;
                        rotateAction._transform = _particles[0].transform;
                        rotateAction._targetRotate = 50f;
                        rotateAction._overCallFunc = delegate
                        {
                            _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                        };
                        rotateAction.setAutoDestory(true);
                        rotateAction.runAction();
                        _particles[0].transform.position = (Vector3)_drags[2]._promptPoss[0];
                        _particles[0].Play();
                        _audioPlayer.PlayOneShot(_sounds[0]);
                    }

                    for (int i = 0; i < _drags.Length; i++)
                    {
                        if (_drags[i])
                        {
                            _drags[i].enabled = true;
                        }
                    }

                    for (int i = 0; i < _btns.Length; i++)
                    {
                        if (_btns[i] != null)
                        {
                            _btns[i].enabled = true;
                        }
                    }
                    _dragForaLayer.enabled = true;
                    break;
            }
        }

        protected override void boardcloseCallfunc(int index)
        {

        }

        /// <summary>
        /// Runs when the UI button finishes entering: it starts prompt 0 and unhooks itself, so it
        /// fires only once.
        /// </summary>
        void callfunc1()
        {
            _prompts[0].playPrompt();
            _UIBtnEnter._overCallFunc = null;
        }

        /// <summary>
        /// While _isPingbi is set nothing is re-enabled, not even the base scene. Otherwise the
        /// three layer components are turned on after the base call.
        /// </summary>
        public override void setSceneEnable()
        {
            if (_isPingbi)
            {
                return;
            }
            base.setSceneEnable();
            _dragForaLayer.enabled = true;
            _dragForaMLayer.enabled = true;
            _touchForLayer.enabled = true;
        }

        /// <summary>
        /// Does not check _isPingbi, so it always disables; callers that want to lock set the flag
        /// after calling it.
        /// </summary>
        public override void setSceneDisable()
        {
            base.setSceneDisable();
            _dragForaLayer.enabled = false;
            _dragForaMLayer.enabled = false;
            _touchForLayer.enabled = false;
        }

        /// <summary>
        /// Clears both _touchForLayer's own _enabled field and the component's enabled flag.
        /// </summary>
        public override void setDragsDisEnable()
        {
            base.setDragsDisEnable();
            _touchForLayer._enabled = false;
            _touchForLayer.enabled = false;
        }
    }
}
