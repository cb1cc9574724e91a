/*
 * Runs one puzzle level: init wires the level's boards, drags, buttons and UI actions through
 * callbacks, then the overridden base-class hooks react to each drag or board event by its index.
 * Most timing is done with self-destroying MDelayAction components, so effects are staged by
 * elapsed seconds, not by direct calls. The bottom-left banner ad decides when board 0 opens: if
 * the banner fails, is removed, or a 2 s timer runs out first, board 0 opens; if the banner shows
 * first, the timer is cancelled. The fields _paperIndex, _isDrag3Successed and _dinnerIndex carry
 * progress between callbacks, and board6CloseCallFunc resets the first two for a new round.
 * setSceneEnable and setSceneDisable switch input in bulk but leave touch object 1 and drags 3 to
 * 5 to their own step chain.
 */
using UnityEngine;
using UnityEngine.UI;

public class MSceneLevel3 : MSenceManager
{

	public MSimpleConversation _conversation;
	/// <summary>
	/// Four alternative piece sets. Buttons 1 to 4 each hand one set to board 5 and record its
	/// position (0 to 3) in _dinnerIndex.
	/// </summary>
	public MDragForPosObj[] _dinnerPieces_0;
	public MDragForPosObj[] _dinnerPieces_1;
	public MDragForPosObj[] _dinnerPieces_2;
	public MDragForPosObj[] _dinnerPieces_3;

	/// <summary>
	/// Three paper drags. UI action 8 re-enables all three, and dragging any of them runs its own
	/// UI action.
	/// </summary>
	public MDragNoMove[] _paperDrag;

	public Sprite[] _plantPics;

	/// <summary>
	/// Slots for board 5 pieces. Piece i of the chosen set moves to the position of entry i and
	/// takes its local scale, so this needs at least as many entries as the largest set.
	/// </summary>
	public Transform[] _board5PiecePOss;
	/// <summary>
	/// Put on _objs[5]'s Image by board6CloseCallFunc when a board 6 round is reset.
	/// </summary>
	public Sprite _woundSprite;

	/// <summary>
	/// Lets drag 3 succeed only once per board 6 round. Later drops do nothing until
	/// board6CloseCallFunc clears it.
	/// </summary>
	bool _isDrag3Successed = false;

	/// <summary>
	/// Number of paper steps done by UI action 8. It selects UI action 9 + index before
	/// incrementing, and it returns to 0 when board 6 closes.
	/// </summary>
	private int _paperIndex = 0;

	/// <summary>
	/// The chosen dinner set (0 to 3), passed to changeText on _objs[3] when board 5 closes.
	/// </summary>
	private int _dinnerIndex = 0;
	/// <summary>
	/// Two-second fallback timer started in init. It is cancelled as soon as the banner shows or
	/// fails.
	/// </summary>
	private MDelayAction _delay;


    /// <summary>
    /// Also subscribed to the remove event. For the bottom-left banner it unhooks all three
    /// handlers, so later events no longer reach this class. It then opens board 0 through a
    /// zero-length delay and cancels the fallback timer. _overCallFunc is nulled before stopAction,
    /// so the timer holds no callback into this handler afterwards.
    /// </summary>
    private void OnAdsFailedHandler(AdType type)
    {
        if (type == AdType.BANNER_LEFT_BOTTOM)
        {
            PluginManager.Instance.OnAdsFailedHandler -= new System.Action<AdType>(OnAdsFailedHandler);
            PluginManager.Instance.OnAdsRemoveHandler -= new System.Action<AdType>(OnAdsFailedHandler);
            PluginManager.Instance.OnAdsShowHandler -= new System.Action<AdType>(OnAdsShowHandler);
            MDelayAction da = this.gameObject.AddComponent<MDelayAction>();
            da._duringTime = 0;
            da.setAutoDestory(true);
            da._overCallFunc = delegate ()
            {
                _boards[0]._openAction.runAction();
            };
            da.runAction();

            _delay._overCallFunc = null;
            _delay.stopAction();
        }
    }
    /// <summary>
    /// Fires when the banner appears in time. It cancels the fallback timer and unhooks only the
    /// show handler, so a later failure or removal still opens board 0 through OnAdsFailedHandler.
    /// </summary>
    private void OnAdsShowHandler(AdType type)
    {
        if (type == AdType.BANNER_LEFT_BOTTOM)
        {
            _delay._overCallFunc = null;
            _delay.stopAction();

            PluginManager.Instance.OnAdsShowHandler -= new System.Action<AdType>(OnAdsShowHandler);
        }
    }
    /// <summary>
    /// The SDK outlives the scene, so its handlers are let go when the scene goes.
    /// </summary>
    void OnDestroy()
    {
        // Removing a handler that is no longer subscribed leaves a C# event unchanged, so this
        // still works after the handlers above have unhooked themselves.
        PluginManager.Instance.OnAdsFailedHandler -= new System.Action<AdType>(OnAdsFailedHandler);
        PluginManager.Instance.OnAdsRemoveHandler -= new System.Action<AdType>(OnAdsFailedHandler);
        PluginManager.Instance.OnAdsShowHandler -= new System.Action<AdType>(OnAdsShowHandler);
    }
    /// <summary>
    /// Runs once before play. Every later step of the level is reached through the callbacks
    /// assigned here, so changing an index here changes which object drives which step.
    /// </summary>
    protected override void init()
	{

		ModuleManager.Instance.EnterModule("comb1.0_core_dinner_date", true);
		this._spineAnims [0].skeleton.SetToSetupPose ();
		this._spineAnims [0].state.ClearTracks ();
		// Plays "animation" once from the setup pose. Drag 6's success replays it the same way.
		this._spineAnims [0].state.SetAnimation (0, "animation", false);

		//返回主页面时的的动画
		this._boards [0]._openAction._sameTimeAction = _mengheiEnter;
		this._boards [0]._closeAction._sameTimeAction = _mengheiOut;

		this._boards [3]._firstOpenAction._sameTimeAction = _mengheiEnter;
		this._boards [3]._closeAction._sameTimeAction = _mengheiOut;

		this._boards [4]._closeAction._sameTimeAction = _mengheiOut;

		this._boards [5]._closeAction._sameTimeAction = _mengheiOut;

		this._boards [6]._closeAction._sameTimeAction = _mengheiOut;



        // Failure and removal both go to OnAdsFailedHandler. Whichever comes first of show,
        // fail/remove or the 2 s timer decides the path.
        PluginManager.Instance.OnAdsFailedHandler += new System.Action<AdType>(OnAdsFailedHandler);
        PluginManager.Instance.OnAdsRemoveHandler += new System.Action<AdType>(OnAdsFailedHandler);
        PluginManager.Instance.OnAdsShowHandler += new System.Action<AdType>(OnAdsShowHandler);
        _delay = this.gameObject.AddComponent<MDelayAction>();
        _delay._duringTime = 2;
        // If no ad event arrives within 2 s, the banner is removed and the failure path is taken,
        // which opens board 0.
        _delay._overCallFunc = delegate ()
        {
            PluginManager.Instance.adsPlugin.RemoveAd(AdType.BANNER_LEFT_BOTTOM);
            OnAdsFailedHandler(AdType.BANNER_LEFT_BOTTOM);
        };
        _delay.runAction();



        // Chain: closing board 0 first-opens board 1, which brings in the UI buttons, which brings
        // in the book.
        this._boards [0]._closeAction._nextAction = this ._boards [1]._firstOpenAction;
		this._boards [1]._firstOpenAction._nextAction = this._UIBtnEnter;
		this._UIBtnEnter._nextAction = this._bookEnterAction;
		// UI action 0 swaps board 1 for board 2 and UI action 1 opens board 3. Closing board 2
		// reopens board 1.
		this._UIActions [0]._overCallFunc = UIbtn0Callfunc;
		this._UIActions [1]._overCallFunc = _boards[3].openBoard;
		this._boards [2]._closeAction._overCallFunc = _boards[1].openBoard;
		this._drags [0]._releaseBeginAction._startCallFunc = UIDrag0CallFunc;
		MDragForCandle d01 = (MDragForCandle)this._drags [0];
		// The three candle steps of drag 0 start particles 1, 2 and 3 in turn.
		d01._candleAction [0]._overCallFunc = this._particles [1].Play;
		d01._candleAction [1]._overCallFunc = this._particles [2].Play;
		d01._candleAction [2]._overCallFunc = this._particles [3].Play;

		// Each of buttons 1 to 4 runs UI action 2 plus its own action (3 to 6), flies its set into
		// board 5, and records the set index for board 5's close.
		this._btns[1].onClick.AddListener(delegate() {

			_UIActions[2].runAction();
			_UIActions[3].runAction();
			board5ChangeToCollect(_dinnerPieces_0);

			_dinnerIndex = 0;
		});
		this._btns[2].onClick.AddListener(delegate() {
			_UIActions[2].runAction();
			_UIActions[4].runAction();
			board5ChangeToCollect(_dinnerPieces_1);

			_dinnerIndex = 1;
		});
		this._btns[3].onClick.AddListener(delegate() {
			_UIActions[2].runAction();
			_UIActions[5].runAction();
			board5ChangeToCollect(_dinnerPieces_2);

			_dinnerIndex = 2;
		});

		this._btns[4].onClick.AddListener(delegate() {
			_UIActions[2].runAction();
			_UIActions[6].runAction();
			board5ChangeToCollect(_dinnerPieces_3);

			_dinnerIndex = 3;
		});

		//其实已经成为什么时候弹出board6怎么关闭board6的问题了
		_UIActions [12]._overCallFunc = delegate(){
			// Particle 4 bursts at the origin with a 1 s, 50-degree spin. Board 6 is marked done,
			// its border is disabled, and it closes 2 s later.
			MRotateSimpleAction mr22 = this._particles[4].gameObject.AddComponent<MRotateSimpleAction>();
			mr22._duringTime = 1f;
			mr22._transform = this._particles[4].transform;
			mr22._targetRotate = 50;
			// Rotating by minus the current z angle brings the particle back to zero z rotation.
			// For example, at z = 50 it rotates by -50, so later bursts start unturned.
			mr22._overCallFunc = delegate() {
				this._particles[4].transform.Rotate(new Vector3(0, 0, 0 - this._particles[4].transform.localRotation.eulerAngles.z));
			};
			mr22.setAutoDestory(true);
			mr22.runAction();
			this._particles [4].transform.position = Vector3.zero;
			this._particles [4].Play ();
			this._audioPlayer.PlayOneShot (this._sounds [1]);
			this._boards [6].setSuccessed ();
			MDelayAction de = this.gameObject.AddComponent<MDelayAction>();
			de._duringTime = 2f;
			de.setAutoDestory(true);
			this._boards [6].setBoraderDisable ();
			de._overCallFunc = this._boards [6].closeBoard;

			de.runAction();
		};

		// Runs the paper step for the current index (UI action 9, then 10, then 11) and advances
		// the index. Prompt 0 drops 0.5 per step: y is 2.1 after the first step and 1.6 after the
		// second. Touch object 1 stays off until a paper is dragged.
		this._UIActions [8]._overCallFunc = delegate() {
			this._UIActions [9 + _paperIndex].runAction ();
			_paperIndex++;
			_prompts[0].setPos (new Vector2 (0.36f, 2.6f - _paperIndex * 0.5f));
			_prompts [0].playPrompt ();
			this._touchObjs [1].enabled = false;
			this._paperDrag [0].resetEnable ();
			this._paperDrag [1].resetEnable ();
			this._paperDrag [2].resetEnable ();
		};

		// All replace steps of drag 4 share one start and one end handler, and so do all target
		// steps of drag 5. The handlers work out the slot from the drag's current count.
		MDragChangeSpriteMulti d4 = (MDragChangeSpriteMulti)this._drags[4];
		for (int i = 0; i < d4._replaceActions.Length; ++i) {
			d4._replaceActions [i]._startCallFunc = drag4StartCallFunc;
			d4._replaceActions [i]._overCallFunc = drag4CallFunc;
		}

		MDragForPossObj d5 = (MDragForPossObj)this._drags [5];
		for (int i = 0; i < d5._targetActions.Length; ++i) {
			d5._targetActions [i]._startCallFunc = drag5StartCallFunc;
			d5._targetActions [i]._overCallFunc = drag5CallFunc;
		}

		// Each paper drag runs its own UI action (13 to 15), stops prompt 0, and re-enables touch
		// object 1, which UI action 8 switched off.
		this._paperDrag [0]._dragCallfunc = delegate() {
			this._UIActions [13].runAction ();
			this._prompts [0].stopPrompt();
			this._touchObjs [1].enabled = true;
		};
		this._paperDrag [1]._dragCallfunc = delegate() {
			this._UIActions [14].runAction ();
			this._prompts [0].stopPrompt();
			this._touchObjs [1].enabled = true;
		};
		this._paperDrag [2]._dragCallfunc = delegate() {
			this._UIActions [15].runAction ();
			this._prompts [0].stopPrompt();
			this._touchObjs [1].enabled = true;
		};

		// After the third paper action, _objs[9] is shown by scaling it to one, but only when
		// _bookBoard.getAllExcept(4) is true.
		this._UIActions [15]._overCallFunc = delegate() {
			if(_bookBoard.getAllExcept(4)){
				this._objs[9].localScale = Vector3.one;
			}
		};

		// Touch object 2 shows _objs[4], plays particle 4 and sound 0 at its position, and locks
		// the scene. It also makes UI action 0 lock the scene again each time it starts, replacing
		// the callback drag 0 may have set.
		this._touchObjs [2]._action._startCallFunc = delegate() {
			this._objs [4].transform.localScale = Vector3.one;
			MRotateSimpleAction mr12 = this._particles[4].gameObject.AddComponent<MRotateSimpleAction>();
			mr12._duringTime = 1f;
			mr12._transform = this._particles[4].transform;
			mr12._targetRotate = 50;
			mr12._overCallFunc = delegate() {
				this._particles[4].transform.Rotate(new Vector3(0, 0, 0 -this._particles[4].transform.localRotation.eulerAngles.z));
			};
			mr12.setAutoDestory(true);
			mr12.runAction();
			this._particles [4].transform.position = this._objs[4].transform.position;
			this._particles [4].Play ();
			this._audioPlayer.PlayOneShot (this._sounds [0]);
			setSceneDisable();
			this._UIActions[0]._startCallFunc = delegate() {
				this.setSceneDisable();
			};
				
		};
		// Board 2 unlocks the scene and its own border after every opening, first or later.
		this._boards [2]._firstOpenAction._overCallFunc = delegate() {
			setSceneEnable();
			this._boards [2].setBoraderEnable ();
		};
		this._boards [2]._openAction._overCallFunc = delegate() {
			setSceneEnable();
			this._boards [2].setBoraderEnable ();
		};
		// Touch object 1 starts untouchable. Drag 5's success turns it on.
		this._touchObjs [1]._touchEnabled = false;

	}

	protected override void dragStartCallfunc(int index)
	{

	}


	protected override void dragCallfunc(int index)
	{
		// Runs when the drag with this index succeeds. Indexes without a case do nothing.
		switch (index)
		{
		case 0:
			{
				// Drag 0 fades on release, and particle 4 and sound 0 play at its position. From
				// now on, UI action 0 shows _objs[4] when it starts.
				this._drags [0].setFadeOnRelease ();
				MRotateSimpleAction meb01 = this._particles[4].gameObject.AddComponent<MRotateSimpleAction>();
				meb01._duringTime = 1f;
				meb01._transform = this._particles[4].transform;
				meb01._targetRotate = 50;
				meb01._overCallFunc = delegate() {
					this._particles[4].transform.Rotate(new Vector3(0, 0, 0 -this._particles[4].transform.localRotation.eulerAngles.z));
				};
				meb01.setAutoDestory(true);
				meb01.runAction();
				this._particles [4].transform.position = this._drags [0].transform.position;
				this._particles [4].Play ();
				this._audioPlayer.PlayOneShot (this._sounds [0]);
				this._UIActions [0]._startCallFunc = delegate() {
					this._objs [4].transform.localScale = Vector3.one;
				};
			}
			break;
		case 2:
			{
				// The character is shown, then drag 2 flies to its target with rotate, spring-move
				// and scale actions that all start at once. When they end, the character enters
				// and board 5 opens.
				this._mengheiEnter._transform.localScale = Vector3.one;;
				MDragForPosObj dd2 = (MDragForPosObj)this._drags [2];
				Vector2 end = new Vector2 (dd2._target.position.x, dd2._target.position.y);
				MGroupAction mg3 = this._drags [2].gameObject.AddComponent <MGroupAction> ();
				mg3.setAutoDestory (true);
				mg3._ak_kind = new MGroupAction.ActionKind[3];
				mg3._ak_kind [0] = MGroupAction.ActionKind.AK_rotateSimple;
				mg3._ak_kind [1] = MGroupAction.ActionKind.AK_posToSpring;
				mg3._ak_kind [2] = MGroupAction.ActionKind.AK_scaleSimple;
				mg3._ak_transform = new Transform[3];
				mg3._ak_transform [0] = this._drags [2].transform;
				mg3._ak_transform [1] = this._drags [2].transform;
				mg3._ak_transform [2] = this._drags [2].transform;
				mg3._ak_runTimeDelay = new float[3];
				mg3._ak_runTimeDelay [0] = 0f;
				mg3._ak_runTimeDelay [1] = 0f;
				mg3._ak_runTimeDelay [2] = 0f;
				mg3._ak_fPara = new float[4];
				mg3._ak_fPara [0] = 0.5f;
				mg3._ak_fPara [1] = 40;
				mg3._ak_fPara [2] = 0.5f;
				mg3._ak_fPara [3] = 0.5f;
				mg3._ak_vec2Para = new Vector2[3];
				mg3._ak_vec2Para [0] = end;
				// Control point for the spring move: halfway between the drag and its target,
				// raised by 0.5. For example, moving from (0,0) to (2,0) gives (1,0.5).
				mg3._ak_vec2Para [1] = (new Vector2(this._drags [2].transform.position.x,this._drags [2].transform.position.y) + end) / 2 + new Vector2(0, 0.5f);
				mg3._ak_vec2Para [2] = new Vector2 (0.8f, 0.8f);
				mg3.runAction ();
				mg3._overCallFunc = delegate() {
					_mengheiEnter.runAction();
					drag2OverCallFunc();
				};


				// Drag 2 stays locked until board 5 closes without success, which puts it back.
				this._drags[2].setDragDisable();
				this._drags[2].setIsWraped(false);
				this._drags[2].resetParent();
			}
			break;
		case 3:
			{
				// Drag 3 moves to its target in 0.5 s and then runs UI action 7. After 1 s it goes
				// back and re-enables, but the flag makes repeat drops do nothing.
				if (!_isDrag3Successed)
				{
					_isDrag3Successed = true;
					this._drags [3].setDragDisable ();
					this._drags[3].setIsWraped(false);
					MDragForPosObj df3 = (MDragForPosObj)this._drags [3];

					MSimpleMoveTo mft3 = this._drags[3].gameObject.AddComponent <MSimpleMoveTo> ();
					mft3.setAutoDestory (true);
					mft3._transform = this._drags [3].transform;
					mft3._duringTime = 0.5f;
					mft3._targetPosition = new Vector2 (df3._target.position.x, df3._target.position.y);
					mft3._nextAction = this._UIActions [7];
					mft3.runAction ();

					MDelayAction mfe3 = this._drags[3].gameObject.AddComponent<MDelayAction>();
					mfe3._duringTime = 1f;
					mfe3._overCallFunc = this._drags[3].goBackAndEnable;
					mfe3.setAutoDestory(true);
					mfe3.runAction();

					this._drags[3].setFadeOnRelease();
				}
			}
			break;
		case 4:
			{
				// Drag 4's placement is done by drag4StartCallFunc and drag4CallFunc. Here it only
				// fades on release.
				this._drags[4].setFadeOnRelease();

			}
			break;
		case 5:
			{
				// Drag 5 fades on release, and touch object 1 becomes touchable as the next step.
				this._drags[5].setFadeOnRelease();
				this._touchObjs[1]._touchEnabled = true;
			}
			break;
		case 6:
			{
				// Drag 6 starts a timed show, counted from now. At 1.5 s UI action 17 runs with
				// particle 7, which stops at 2.5 s. Sound 2 plays at 2 s and 4.5 s. At 4 s UI
				// action 16 runs with particle 6, which stops at 5 s. Particle 4 bursts at 6 s. At
				// 6.5 s touch object 0 returns, reward 2 is given and the scene unlocks.
				this._spineAnims[0].skeleton.SetToSetupPose();
				this._spineAnims[0].state.ClearTracks();
				this._spineAnims[0].state.SetAnimation(0, "animation", false);
				this._spineAnims[0].timeScale = 1;
				this._drags [6].setDragDisable ();
				this.showObj (this._drags [6], 0, 0.2f);
				// The hidden drag goes back to its original x and y with z set to 0.
				this._drags[6].transform.position = new Vector3(this._drags[6]._originPos.x, this._drags[6]._originPos.y, 0);

				MDelayAction dd22 = this._drags[6].gameObject.AddComponent<MDelayAction>();
				dd22.setAutoDestory(true);
				dd22._duringTime = 6.5f;
				dd22._overCallFunc = delegate() {
					scaleButton (_touchObjs[0],0.7f, 0.2f, true);
					updateReward(2);

					this.setSceneEnable();
				};
				dd22.runAction();

				MDelayAction de23 = this._drags[6].gameObject.AddComponent<MDelayAction>();
				de23.setAutoDestory(true);
				de23._duringTime = 6f;
				de23._overCallFunc = delegate() {
					MRotateSimpleAction mr12 = this._particles[4].gameObject.AddComponent<MRotateSimpleAction>();
					mr12._duringTime = 1f;
					mr12._transform = this._particles[4].transform;
					mr12._targetRotate = 50;
					mr12._overCallFunc = delegate() {
						this._particles[4].transform.Rotate(new Vector3(0, 0, 0 -this._particles[4].transform.localRotation.eulerAngles.z));
					};
					mr12.setAutoDestory(true);
					mr12.runAction();
					this._particles [4].transform.position = new Vector3(0.54f, 0.93f, 0);
					this._particles [4].Play ();
					this._audioPlayer.PlayOneShot (this._sounds [0]);
				};
				de23.runAction();

				MDelayAction de24 = this._drags[6].gameObject.AddComponent<MDelayAction>();
				de24.setAutoDestory(true);
				de24._duringTime = 2f;
				de24._overCallFunc = delegate() {
					this._audioPlayer.PlayOneShot(this._sounds[2]);

				};
				de24.runAction();

				MDelayAction de25 = this._drags[6].gameObject.AddComponent<MDelayAction>();
				de25.setAutoDestory(true);
				de25._duringTime = 4.5f;
				de25._overCallFunc = delegate() {
					this._audioPlayer.PlayOneShot(this._sounds[2]);
				};
				de25.runAction();




				MDelayAction de26 = this.gameObject.AddComponent<MDelayAction>();
				de26._duringTime = 1.5f;
				de26.setAutoDestory(true);
				de26._nextAction = this._UIActions [17];
				de26.runAction();

				MDelayAction de27 = this.gameObject.AddComponent<MDelayAction>();
				de27._duringTime = 2.5f;
				de27.setAutoDestory(true);
				de27._overCallFunc = this._particles[7].Stop;

				de27.runAction();


				MDelayAction de28 = this.gameObject.AddComponent<MDelayAction>();
				de28._duringTime = 4f;
				de28.setAutoDestory(true);
				de28._nextAction = this._UIActions [16];
				de28.runAction();

				MDelayAction de29 = this.gameObject.AddComponent<MDelayAction>();
				de29._duringTime = 5f;
				de29.setAutoDestory(true);
				de29._overCallFunc = this._particles[6].Stop;

				de29.runAction();

				// These start callbacks are set after the timers have started, but the timers only
				// fire 1.5 s and 4 s later, so the callbacks are in place in time.
				this._UIActions [16]._startCallFunc = delegate() {
					this._particles[6].Play();
				};

					this._UIActions [17]._startCallFunc = delegate() {
					this._particles[7].Play();
				};




			}
			break;
		default:
			break;
		}
	}


	protected override void desToryCallfunc(int index)
	{
		// Runs when a drag with this index is destroyed. Indexes without a case do nothing.
		switch (index)
		{
		case 0:
			{
				// Drag 0 gives reward 1 and can be used again.
				this.updateReward(1);
				this._drags [0].setDragEnable ();
			}
			break;
		case 3:
			{


				MDragObj[] objs = new MDragObj[this._boards [6]._dragObjs.Length + 1];
				for(int i = 0;i<this._boards [6]._dragObjs.Length;++i){
					objs [i] = this._boards [6]._dragObjs [i];
				}
				objs [objs.Length - 1] = this._drags [4];

				// After 2.5 s, drag3OverCallFunc unlocks drag 4 for the next step.
				MDelayAction de = this.gameObject.AddComponent<MDelayAction>();
				de.setAutoDestory(true);
				de._duringTime = 2.5f;
				de._overCallFunc = drag3OverCallFunc;
				de.runAction();
			}
			break;
		case 4:
			{
				// Drag 5 is reset, unlocked and shown in full colour at once, with sound 6.
				this._drags [5].setDragEnable ();
				this._drags [5].reset ();

				MDragObj[] objs = new MDragObj[this._boards [6]._dragObjs.Length + 1];
				for(int i = 0;i<this._boards [6]._dragObjs.Length;++i){
					objs [i] = this._boards [6]._dragObjs [i];
				}
				objs [objs.Length - 1] = this._drags [5];
				this._drags [5].GetComponent<Image> ().color = new Color (1, 1, 1, 1);
				this._audioUIPLayer.PlayOneShot (this._sounds [6]);

			}
			break;
		case 5:
			{
				// Touch object 1 becomes usable and is shown in full colour, with sound 6. This
				// completes the drag 3, 4, 5, touch object 1 chain.
				this._touchObjs [1].enabled = true;

				Button [] objs = new Button[this._boards [6]._btns.Length + 1];
				for(int i = 0;i<this._boards [6]._btns.Length;++i){
					objs [i] = this._boards [6]._btns [i];
				}
				objs [objs.Length - 1] = this._btns [5];
				this._touchObjs [1].GetComponent<Image> ().color = new Color (1, 1, 1, 1);
				this._audioUIPLayer.PlayOneShot (this._sounds [6]);
			}
			break;
		default:
			break;
		}
	}


	protected override void boardCallfunc(int index)
	{
		// Runs when the board with this index is completed. Indexes without a case do nothing.
		switch (index)
		{
		case 3:
			{
				// Board 3 is marked done and touch object 0 is switched off. Particle 4 and sound
				// 0 burst at the origin after 1 s, and the board closes after 2 s.
				this._boards [3].setSuccessed ();
				MDelayAction de = this._boards [3].gameObject.AddComponent<MDelayAction>();
				de.setAutoDestory(true);
				de._duringTime = 2;
				de._overCallFunc = delegate () {
					this._boards [3].closeBoard (); 
				};
				de.runAction();

				this._touchObjs [0].enabled = false;

				MDelayAction de1 = this._boards [3].gameObject.AddComponent<MDelayAction>();
				de1.setAutoDestory(true);
				de1._duringTime = 1;
				de1._overCallFunc = delegate () {
					MRotateSimpleAction mr22 = this._particles[4].gameObject.AddComponent<MRotateSimpleAction>();

					mr22._duringTime = 1f;
					mr22._transform = this._particles[4].transform;
					mr22._targetRotate = 50;
					mr22._overCallFunc = delegate() {
						this._particles[4].transform.Rotate(new Vector3(0, 0, 0 - this._particles[4].transform.localRotation.eulerAngles.z));
					};
					mr22.setAutoDestory(true);
					mr22.runAction();
					this._particles [4].transform.position = Vector3.zero;
					this._particles [4].Play ();

					this._audioPlayer.PlayOneShot(this._sounds[0]);
				};
				de1.runAction();
			}
			break;
		case 5:
			{
				// Board 5 is marked done. If _bookBoard.getAllExcept(3) is true, the scene locks
				// and _objs[10] is shown. A burst plays at 1 s and the board closes at 3 s.
				this._boards [5].setSuccessed ();

				if(_bookBoard.getAllExcept(3)){
					this.setSceneDisable();
					this._objs[10].localScale = Vector3.one;
				}


				MDelayAction de = this._boards [5].gameObject.AddComponent<MDelayAction>();
				de.setAutoDestory(true);
				de._duringTime = 3;
				de._overCallFunc = delegate () {  this._boards [5].closeBoard (); };


				MDelayAction dd1 = this._drags[6].gameObject.AddComponent<MDelayAction>();
				dd1.setAutoDestory(true);
				dd1._duringTime = 1;
				dd1._overCallFunc = delegate () {
					MRotateSimpleAction mr22 = this._particles[4].gameObject.AddComponent<MRotateSimpleAction>();
					mr22._duringTime = 1f;
					mr22._transform = this._particles[4].transform;
					mr22._targetRotate = 50;
					mr22._overCallFunc = delegate() {
						this._particles[4].transform.Rotate(new Vector3(0, 0, 0 - this._particles[4].transform.localRotation.eulerAngles.z));
					};
					mr22.setAutoDestory(true);
					mr22.runAction();
					this._particles [4].transform.position = Vector3.zero;
					this._particles [4].Play ();
					this._audioPlayer.PlayOneShot(this._sounds[0]);
				};
				dd1.runAction();



				de.runAction();
			}
			break;
		case 6:
			{
				// Board 6 completion gives reward 4.
				this.updateReward(4);
			}
			break;
		default:
			break;
		}
	}



	protected override void boardcloseCallfunc(int index)
	{
		// Runs when a board closes after it opened. Indexes without a case do nothing.
		switch (index)
		{
		case 3:
			{
				// Only a successful board 3 brings in drag 6. Touch object 0 shrinks away, and
				// drag 6 and button 0 stay off until the show action returned by showObj ends.
				// Drag 6 is then reset, starts shaking and is re-enabled.
				if (this._boards [3]._isSuccessed) {
					scaleButton (_touchObjs [0], 0, 0, false);
					this._touchObjs[0].enabled = false;
					showObj (this._drags [6], 0.4f, 0.2f)._overCallFunc = delegate() {
						this._drags[6].reset();
						this._drags[6].startShake();
						this._drags[6].enabled = true;
						this._btns[0].enabled = true;
					};
					this._btns[0].enabled = false;
					this._drags[6].enabled = false;
					this._drags[6].resetParent ();
				}
			}
			break;
		case 5:
			{
				// Board 5's close gives reward 3 and sets _objs[3] from the dinner set chosen by
				// buttons 1 to 4.
				this.updateReward(3);



				SpriteRenderer s = this._objs [3].GetComponent<SpriteRenderer> ();
				this._objs [3].GetComponent<MSpriteCanChange> ().changeText (_dinnerIndex);


			}
			break;
		case 6:
			{
				// Board 6's close gives reward 4, re-enables its border, and resets the round
				// after 1.5 s.
				this.updateReward(4);
				this._boards [6].setBoraderEnable ();
				MDelayAction de = this._drags[6].gameObject.AddComponent<MDelayAction>();
				de.setAutoDestory(true);
				de._duringTime = 1.5f;
				de._overCallFunc = board6CloseCallFunc;
				de.runAction();
			}
			break;
		default:
			break;
		}
	}


	protected override void boardCloseFailCallfunc(int index)
	{
		// Runs when a board closes without success. Indexes without a case do nothing.
		switch (index)
		{
		case 2:
			{
				MDelayAction da = this.gameObject.AddComponent<MDelayAction>();
                da.setAutoDestory(true);
				da._duringTime = 0.8f;
				// If _bookBoard.getAllExcept(0) is true, _objs[9] is shown and the scene locks at
				// once. Reward 0 follows after 0.8 s in either case.
				if(_bookBoard.getAllExcept(0)){
					this._objs[9].localScale = Vector3.one;

					this.setSceneDisable();
				}
				da._overCallFunc = delegate() {
					updateReward(0);
				};
				da.runAction();
			}
			break;
		case 5:
			{
				
					// Drag 2 returns to its start so a set can be chosen again. Rotate adds -40
					// degrees to the current rotation rather than setting an angle.
					this._drags [2].setDragEnable ();
					this._drags[2].transform.position = new Vector3(this._drags[2]._originPos.x, this._drags[2]._originPos.y, 0f);
					this._drags[2].transform.Rotate(new Vector3(0,0,-40));
					this._drags[2].transform.localScale = new Vector2(0.8f, 0.8f);
				MCollectBoard mcc = (MCollectBoard)this._boards [5];
				mcc._pieces = new MDragForPosObj[0];//在重新收集图片前，先把之前的删除掉。

			}
			break;
		case 6:
			{
				// An unfinished board 6 gets the same 1.5 s round reset as a finished one.
				MDelayAction de = this._drags[6].gameObject.AddComponent<MDelayAction>();
				de.setAutoDestory(true);
				de._duringTime = 1.5f;
				de._overCallFunc = board6CloseCallFunc;
				de.runAction();
			}
			break;
		default:
			break;
		}
	}


	/// <summary>
	/// Closes board 1 now and opens board 2 0.4 s later.
	/// </summary>
	void UIbtn0Callfunc()
	{
		MDelayAction da = this.gameObject .AddComponent <MDelayAction>();
		da._overCallFunc = _boards[2].openBoard;
		da.setAutoDestory (true);
		da._duringTime = 0.4f;
		da.runAction ();
		this._boards [1].closeBoard ();
	}


	/// <summary>
	/// At the start of drag 0's release, moves the release transform back to drag 0's origin in
	/// 0.05 s less than the release time, so it arrives just before the release ends; a release
	/// time of 0.5 gives 0.45 s. It then calls clearTheFire and stops particle 0.
	/// </summary>
	void UIDrag0CallFunc()
	{
		MSimpleMoveTo d02 = this._drags [0]._releaseBeginAction._transform.gameObject.AddComponent<MSimpleMoveTo>();

		d02._duringTime = _drags [0]._releaseTime - 0.05f;
		d02._transform = this._drags [0]._releaseBeginAction._transform;
		d02._targetPosition = this._drags [0]._originPos;

		d02.setAutoDestory(true);
		d02.runAction();
		MDragForCandle d03 = (MDragForCandle)this._drags [0];
		d03.clearTheFire ();
		this._particles [0].Stop ();
		d03.clearTheFire ();
	}
	void UIDragClear0CallFunc()
	{
		MDragForCandle d03 = (MDragForCandle)this._drags [0];
		d03.clearTheFire ();
		this._particles [0].Stop ();
	}
	void drag2OverCallFunc()
	{
		this._boards [5].openBoard ();
	}
	/// <summary>
	/// Unlocks drag 4 as the step after drag 3. The full white colour and sound 6 undo the grey set
	/// by board6CloseCallFunc.
	/// </summary>
	void drag3OverCallFunc()
	{
		this._drags[4].setDragEnable();
		this._drags[4].reset();

		this._drags[4].GetComponent<Image>().color = new Color(1,1,1,1);
		this._audioUIPLayer.PlayOneShot (this._sounds [6]);
	}
	/// <summary>
	/// Locks drag 4 and places it on its target, 0.4 lower per picture already placed and 0.8
	/// higher overall. With index 2 and target y 1.0: 1.0 - 0.8 + 0.8 = 1.0. Its prompt is hidden
	/// while it settles.
	/// </summary>
	void drag4StartCallFunc(){
		
		this._drags [4].setDragDisable ();
		MDragChangeSpriteMulti d4 = (MDragChangeSpriteMulti)this._drags[4];
		
		this._drags [4].transform.position = new Vector3 (d4.
		_target.position.x,d4._target.position.y - d4.getCurPicIndex() * 0.4f,0) + new Vector3(0,0.8f,0);
		this._drags [4]._prompts [0].transform.localScale = Vector3.zero;

	}
	/// <summary>
	/// Returns drag 4 for the next piece and moves its prompt 0.4 lower to match the next slot.
	/// board6CloseCallFunc restores it to (0.2, 2.5).
	/// </summary>
	void drag4CallFunc(){

		this._drags [4].goBackAndEnable ();
		this._drags [4]._promptPoss [0] = this._drags [4]._promptPoss [0] - new Vector2 (0, 0.4f);
		this._drags [4]._prompts [0].transform.localScale = Vector3.one * 0.8f;
	}
	/// <summary>
	/// Places drag 5 at its first target, 0.28 lower per fixed piece and 0.8 higher overall. With 3
	/// fixed and target y 2.0: 2.0 - 0.84 + 0.8 = 1.96. It then shrinks to zero in 0.3 s.
	/// </summary>
	void drag5StartCallFunc(){
		MDragForPossObj d5 = (MDragForPossObj)this._drags [5];
		this._drags [5].setDragDisable ();

		this._drags [5].transform.position = new Vector3 (d5._targets[0].position.x,
			d5._targets[0].position.y - d5.getCurFixedCount() * 0.28f,0) + new Vector3(0,0.8f,0);
		MScaleSimpleAction ms5 = this._drags [5].gameObject.AddComponent <MScaleSimpleAction> ();
		ms5._duringTime = 0.3f;
		ms5._transform = this._drags [5].transform;
		ms5.setAutoDestory (true);
		ms5._targetScale = Vector2.zero;
		ms5.runAction ();
		this._drags [5].setDragDisable ();
	}

	void drag5CallFunc(){

		// Returns drag 5 and lowers its prompt 0.4 per placement. board6CloseCallFunc restores it
		// to (0.36, 2.63).
		this._drags [5].goBackAndEnable ();
		this._drags [5]._promptPoss [0] = this._drags [5]._promptPoss [0] - new Vector2 (0, 0.4f);
	}

	/// <summary>
	/// Moves each piece of a set to its matching slot, taking the slot's position and local scale
	/// over 0.5 s, and stores it in board 5's _pieces. _pieces has 8 slots, so a set must hold at
	/// most 8 pieces, and a shorter set leaves the trailing slots null. initOnCreate runs at once,
	/// while the moves are still in progress.
	/// </summary>
	void board5ChangeToCollect(MDragForPosObj[] objs){
		MCollectBoard mc = (MCollectBoard)this._boards [5];
		mc._pieces = new MDragForPosObj[8];
		
		for (int i = 0;i<objs.Length;++i){
			
			MGroupAction mg = objs [i].gameObject.AddComponent<MGroupAction> ();
			mg.setAutoDestory (true);
			mg._ak_kind = new MGroupAction.ActionKind[2];
			mg._ak_kind [0] = MGroupAction.ActionKind.AK_posToSimple;
			mg._ak_kind [1] = MGroupAction.ActionKind.AK_scaleSimple;
			mg._ak_transform = new Transform[2];
			mg._ak_transform [0] = objs[i].transform;
			mg._ak_transform [1] = objs[i].transform;
			mg._ak_runTimeDelay = new float[2];
			mg._ak_runTimeDelay [0] = 0f;
			mg._ak_runTimeDelay [1] = 0f;
			mg._ak_fPara = new float[2];
			mg._ak_fPara [0] = 0.5f;
			mg._ak_fPara [1] = 0.5f;
			mg._ak_vec2Para = new Vector2[2];
			mg._ak_vec2Para [0] = new Vector2(this._board5PiecePOss[i].transform.position.x,this._board5PiecePOss[i].transform.position.y);
			mg._ak_vec2Para [1] = new Vector2(this._board5PiecePOss[i].transform.localScale.x,this._board5PiecePOss[i].transform.localScale.y);
			mg.runAction ();

			mc._pieces [i] = objs[i];
			// The close button and showBroke are tied to the last piece only. All moves start
			// together with equal durations, so showBroke runs once when the set has landed. An
			// empty set hooks neither.
			if (i == objs.Length - 1) {
				this._boards [5]._closeBtn.enabled = true;
				mg._overCallFunc = mc.showBroke;
			}
		}
		mc.initOnCreate ();
	}
	private void action11CallFunc()
	{
		MDelayAction mda = this.gameObject.AddComponent<MDelayAction>();
		mda._duringTime = 3f;
		mda.setAutoDestory(true);
		mda.runAction();
	}

	/// <summary>
	/// Resets a board 6 round. Drags 4 and 5 and touch object 1 turn black at alpha 157/255 (about
	/// 0.62), and prompt positions and drag indexes return to their starting values. Step flags are
	/// cleared and the three are locked until their earlier step unlocks them again.
	/// </summary>
	void board6CloseCallFunc()
	{
		this._drags [4].GetComponent<Image> ().color = new Color (0, 0, 0, 157.0f / 255);
		this._drags [5].GetComponent<Image> ().color = new Color (0, 0, 0, 157.0f / 255);
		this._touchObjs [1].GetComponent<Image> ().color = new Color (0, 0, 0, 157.0f / 255);

		this._drags [4]._promptPoss [0] = new Vector2 (0.2f, 2.5f);
		this._drags [5]._promptPoss [0] = new Vector2 (0.36f, 2.63f);

		this._drags [4].GetComponent<MDragChangeSpriteMulti>().resetIndex();
		this._drags [4].GetComponent<MDragChangeSpriteMulti>()._canChange = true;
		this._drags [4]._isFadeOnRelease = false;
		this._drags [5]._isFadeOnRelease = false;
		this._drags [5].GetComponent<MDragForPossObj>().resetIndex();

		this._objs [5].GetComponent<Image> ().sprite = this._woundSprite;

		this._objs [6].GetComponent<Image> ().color = new Color (1, 1, 1, 1);
		this._objs [7].GetComponent<Image> ().color = new Color (1, 1, 1, 1);
		this._objs [8].GetComponent<Image> ().color = new Color (1, 1, 1, 1);

		this._paperIndex = 0;
		this._isDrag3Successed = false;

		this._drags [4].setDragDisable ();
		this._drags [5].setDragDisable ();
		this._touchObjs [1].enabled = false;
	}



	/// <summary>
	/// Re-enables input unless _isPingbi is set or _bookBoard.getAllSuccessed() is true. Touch
	/// object 1 and drags 3, 4 and 5 are skipped because the step chain turns them on one at a
	/// time.
	/// </summary>
	public override void setSceneEnable()
	{
		if (_isPingbi)
		{
			return;
		}

		if(_bookBoard.getAllSuccessed()){return;}

		if (this._touchObjs != null)
		{
			for (int i = 0; i < this._touchObjs.Length; ++i) {
				if(i != 1){
					this._touchObjs [i].enabled = true;
				}
			}
		}

		for (int i = 0; i < this._drags.Length; ++i)
		{
			if (i != 3 && i != 4 && i != 5)
			{
				if (this._drags[i] != null)
				{
					this._drags[i].setDragEnable();
				}
			}
		}

		for (int i = 0; i < this._btns.Length; ++i)
		{
			if (this._btns[i] != null)
			{
				this._btns[i].enabled = true;
			}
		}

		if (this._homeBtn)
		{
			this._homeBtn.enabled = true;
		}
		if (this._storeBtn)
		{
			this._storeBtn.enabled = true;
		}
		if (this._bookBtn != null)
		{
			this._bookBtn.enabled = true;
		}
		if (this._musicBtn != null)
		{
			this._musicBtn.enabled = true;
		}
	}

	/// <summary>
	/// Mirrors setSceneEnable with the same exceptions, but has no early exits, so it always
	/// disables.
	/// </summary>
	public override void setSceneDisable()
	{
		if (this._touchObjs != null)
		{
			for (int i = 0; i < this._touchObjs.Length; ++i) {
				if(i != 1){
					this._touchObjs [i].enabled = false;
				}
			}
		}

		for (int i = 0; i < this._drags.Length; ++i)
		{
			if (i != 3 && i != 4 && i != 5)
			{
				if (this._drags[i] != null)
				{
					this._drags[i].setDragDisable();
				}
			}
		}

		for (int i = 0; i < this._btns.Length; ++i)
		{
			if (this._btns[i] != null)
			{
				this._btns[i].enabled = false;
			}
		}

		if (this._homeBtn)
		{
			this._homeBtn.enabled = false;
		}
		if (this._storeBtn)
		{
			this._storeBtn.enabled = false;
		}
		if (this._bookBtn != null)
		{
			this._bookBtn.enabled = false;
		}
		if (this._musicBtn != null)
		{
			this._musicBtn.enabled = false;
		}
	}
}
