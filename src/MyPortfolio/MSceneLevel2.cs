/*
 * Scripts the second level. init chains board 0's close through person action 0 and board 1 to the
 * UI button and the book, links person actions to the drags' drag and release, and starts the same
 * rewarded-ad gate as MSceneLevel1. Board 0 opens once a rewarded ad has shown and gone, has
 * failed, or has not shown within two seconds. Each successful drop fades its drag and plays a
 * rotating particle burst at its position. Destroy and board callbacks then grant rewards 0 to 4,
 * bring the next drag in, and play the spine flower animations tied to board 3.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;

namespace MyPortfolio
{
    public class MSceneLevel2 : MSenceManager
    {
        /// <summary>
        /// Two-second rewarded-ad timeout; either handler clears its callback and then stops it.
        /// </summary>
        MDelayAction _delay;

        /// <summary>
        /// Runs _mengheiOut alongside the closing of the book, the price box and boards 0, 2 and 3,
        /// and runs _mengheiEnter as the price box and board 0 open.
        /// </summary>
        protected override void init()
        {
            ModuleManager.Instance.EnterModule("comb1.0_core_boy_freshen_up", true);

            _bookBoard._closeAction._sameTimeAction = _mengheiOut;

            _priceBox._openAction._sameTimeAction = _mengheiEnter;
            _priceBox._closeAction._sameTimeAction = _mengheiOut;

            _boards[0]._openAction._sameTimeAction = _mengheiEnter;
            _boards[0]._closeAction._sameTimeAction = _mengheiOut;

            _boards[2]._closeAction._sameTimeAction = _mengheiOut;

            _boards[3]._closeAction._sameTimeAction = _mengheiOut;

            // Handlers are added before the timeout starts, so a show, failure or removal during
            // the two seconds reaches them.
            PluginManager.Instance.OnAdsFailedHandler += OnAdsFailedHandler;
            PluginManager.Instance.OnAdsRemoveHandler += OnAdsFailedHandler;
            PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
            _delay = gameObject.AddComponent<MDelayAction>();
            _delay._duringTime = 2f;
            // If the timeout ends first, the rewarded ad is removed and treated as failed, which
            // opens board 0.
            _delay._overCallFunc = delegate
            {
                PluginManager.Instance.adsPlugin.RemoveAd((int)AdType.rewarded);
                OnAdsFailedHandler(AdType.rewarded);
            };
            _delay.runAction();

            // Chain: board 0 closes, person action 0 plays, board 1 opens for the first time, the
            // UI button enters, then the book enters.
            _boards[0]._closeAction._nextAction = _personActions[0];

            _personActions[0]._nextAction = _boards[1]._firstOpenAction;

            _boards[1]._firstOpenAction._nextAction = _UIBtnEnter;

            _UIBtnEnter._nextAction = _bookEnterAction;

            // Drags 0, 1 and 3 share person action 1 while dragged and person action 2 on release.
            // Drag 4 uses person action 3 while dragged. Drag 2 gets no actions here.
            _drags[0]._dragAction = _personActions[1];
            _drags[0]._releaseAction = _personActions[2];

            _drags[1]._dragAction = _personActions[1];
            _drags[1]._releaseAction = _personActions[2];

            _drags[3]._dragAction = _personActions[1];
            _drags[3]._releaseAction = _personActions[2];

            _drags[4]._dragAction = _personActions[3];
            _drags[4]._releaseAction = _personActions[2];

            // Finishing UI action 0 opens board 2.
            _UIActions[0]._overCallFunc = _boards[2].openBoard;
        }
        /// <summary>
        /// Handles both failure and removal of a rewarded ad. It unsubscribes all three handlers,
        /// opens board 0 through a zero-length, self-destroying delay, and cancels the timeout.
        /// </summary>
        void OnAdsFailedHandler(AdType type)
        {
            if (type == AdType.rewarded)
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
        /// A rewarded ad is showing, so the timeout is cancelled. The failed/removed handler stays
        /// subscribed to open board 0 when the ad ends.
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

        protected override void dragStartCallfunc(int index)
        {

        }

        /// <summary>
        /// Every index from 0 to 4 does the same thing: it fades that drag on release and plays the
        /// burst at the drag's position. The burst is a one-second rotation to 50 that turns back
        /// by the particle's local z angle when done, plus sound 0.
        /// </summary>
        protected override void dragCallfunc(int index)
        {
            switch (index)
            {
                case 0:
                    _drags[0].setFadeOnRelease();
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
                    _particles[0].transform.position = _drags[0].transform.position;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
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
                    _particles[0].transform.position = _drags[1].transform.position;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    break;
                case 2:
                    _drags[2].setFadeOnRelease();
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
                    _particles[0].transform.position = _drags[2].transform.position;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    break;
                case 3:
                    _drags[3].setFadeOnRelease();
                    var rotateAction3 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction3._duringTime = 1f;
                    rotateAction3._transform = _particles[0].transform;
                    rotateAction3._targetRotate = 50f;
                    rotateAction3._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction3.setAutoDestory(true);
                    rotateAction3.runAction();
                    _particles[0].transform.position = _drags[3].transform.position;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    break;
                case 4:
                    _drags[4].setFadeOnRelease();
                    var rotateAction4 = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction4._duringTime = 1f;
                    rotateAction4._transform = _particles[0].transform;
                    rotateAction4._targetRotate = 50f;
                    rotateAction4._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                    };
                    rotateAction4.setAutoDestory(true);
                    rotateAction4.runAction();
                    _particles[0].transform.position = _drags[4].transform.position;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    break;
            }
        }

        /// <summary>
        /// Destroying drag 0 brings in drag 1, which is reset, enabled and set shaking once shown,
        /// and then removes drag 0. Indices 1, 3 and 4 grant rewards 0, 2 and 3 and call
        /// setDragEnable on that drag; updateReward's result is not used here.
        /// </summary>
        protected override void desToryCallfunc(int index)
        {
            switch (index)
            {
                case 0:
                    showObj(_drags[1], .7f, .5f)._overCallFunc = delegate
                    {
                        _drags[1].reset();
                    _drags[1].enabled = true;
                        _drags[1].startShake();
                    };
                    Destroy(_drags[0].gameObject);
                    break;
                case 1:
                    updateReward(0);
                    _drags[1].setDragEnable();
                    break;
                // Drag 2 is shown with zero arguments, touch object 0 is scaled with 1 and true,
                // reward 1 is granted and drag 2 is switched off. boardcloseCallfunc(2) makes the
                // opposite scaleButton call once board 2 has succeeded.
                case 2:
                    showObj(_drags[2], 0f, 0f);
                    scaleButton(_touchObjs[0], 1f, 0f, true);
                    updateReward(1);
                    _drags[2].enabled = false;
                    break;
                case 3:
                    updateReward(2);
                    _drags[3].setDragEnable();
                    break;
                case 4:
                    updateReward(3);
                    _drags[4].setDragEnable();
                    break;
            }
        }

        /// <summary>
        /// Board 2 success: marks the board and plays the burst at the origin. The board closes and
        /// touch object 0 is disabled only when the one-second rotation ends.
        /// </summary>
        protected override void boardCallfunc(int index)
        {
            switch (index)
            {
                case 2:
                    _boards[2].setSuccessed();
                    var rotateAction = _particles[0].gameObject.AddComponent<MRotateSimpleAction>();
                    rotateAction._duringTime = 1f;
                    rotateAction._transform = _particles[0].transform;
                    rotateAction._targetRotate = 50f;
                    rotateAction._overCallFunc = delegate
                    {
                        _particles[0].transform.Rotate(0f, 0f, -_particles[0].transform.localRotation.eulerAngles.z);
                        _boards[2].closeBoard();
                        _touchObjs[0].enabled = false;
                    };
                    rotateAction.setAutoDestory(true);
                    rotateAction.runAction();
                    _particles[0].transform.position = Vector3.zero;
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);
                    break;
                // Board 3: disables its border and closes it four seconds later through a
                // self-destroying delay on its own transform. It plays "zacflower" once, bursts at
                // (0, 2), and locks the scene with _isPingbi if getAllExcept(4) is true.
                case 3:
                    _boards[3].setBoraderDisable();
                    var delay = _boards[3].gameObject.AddComponent<MDelayAction>();
                    delay._transform = _boards[3].transform;
                    delay._duringTime = 4f;
                    delay.setAutoDestory(true);
                    delay._overCallFunc = _boards[3].closeBoard;
                    delay.runAction();

                    // Resetting to the setup pose and clearing tracks before SetAnimation makes
                    // the clip start from a clean skeleton rather than from the current track's
                    // pose.
                    _spineAnims[0].skeleton.SetToSetupPose();
                    _spineAnims[0].state.ClearTracks();
                    _spineAnims[0].state.SetAnimation(0, "zacflower", false);
                    _spineAnims[0].timeScale = 1f;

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
                    _particles[0].transform.position = new Vector3(0f, 2f, 0f);
                    _particles[0].Play();
                    _audioPlayer.PlayOneShot(_sounds[0]);

                    if (_bookBoard.getAllExcept(4))
                    {
                        setSceneDisable();
                        _isPingbi = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Board 2 closing brings drag 2 back only if the board was marked successful; a close
        /// without success changes nothing. Board 3 closing, four seconds after boardCallfunc(3),
        /// grants reward 4 and loops "zacflower_1" from the setup pose.
        /// </summary>
        protected override void boardcloseCallfunc(int index)
        {
            switch (index)
            {
                case 2:
                    if (_boards[2]._isSuccessed)
                    {
                        showObj(_drags[2], 1f, 0f)._overCallFunc = delegate
                        {
                            _drags[2].reset();
                                _drags[2].enabled = true;
                            _drags[2].startShake();
                        };
                        scaleButton(_touchObjs[0], 0f, 0f, false);
                    }
                    break;
                case 3:
                    updateReward(4);
                    _spineAnims[0].skeleton.SetToSetupPose();
                    _spineAnims[0].state.ClearTracks();
                    _spineAnims[0].state.SetAnimation(0, "zacflower_1", true);
                    _spineAnims[0].timeScale = 1f;
                    break;
            }
        }
    }
}
