/*
 * Abstract base for scene controllers, and the subclass hook is init. Start covers the scene while
 * textures stream in, applies the static sound setting to child audio sources, and wires the music
 * button, drag objects, boards and home buttons. It then calls init and sets some board actions
 * afterwards. Other methods switch all input on or off, run timed helper actions, swap between two
 * boards, and in updateReward drive the end of a level. That ending uses PlayerPrefs flags to
 * choose between loading the map and opening the price box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;

public abstract class MSenceManager : MonoBehaviour {

	/// <summary>
	/// _needTexs[i] receives the texture from _texFiles[i], so _texFiles needs at least as many
	/// entries.
	/// </summary>
	public Transform[] _needTexs;
	public string[] _texFiles;

	/// <summary>
	/// Static, so scenes and AudioController share one setting. Only the music button's callback
	/// changes it.
	/// </summary>
	public static bool _isPlaySound = true;

	public MPrompt _globalPrompt;

	public MBoard _homeBoard;
	public Button _homeBoardOk;

	public Button _bookBtn;

	public MTouchForAction[] _touchObjs;

	public MStoreBoard _storeBoard;

	public MoreGameButton _moreGameBtn;

	public MAction _loadingAction;
	public MBoard[] _boards;
	public MDragObj[] _drags;
	public Button[] _btns;
	public Transform[] _objs;

	public MAction _mengheiEnter;
	public MAction _mengheiOut;

	public Button _homeBtn;
	public Button _storeBtn;
	public MAction _UIBtnEnter;
	public MAction _UIBtnOut;

	public MAction[] _personActions;
	public MAction[] _bjActions;
	public MAction[] _UIActions;

	public SkeletonAnimation[] _spineAnims;

	public MAction _bookEnterAction;
	public MAction _bookOutAction;
	public MAction _actionBeforeDialog;
	public MAction _leftBoardOut;

	public MBookBoard _bookBoard;

	public AudioSource _audioPlayer;
	public AudioSource _audioUIPLayer;
	public AudioClip[] _sounds;

	public MPrompt[] _prompts;
	public ParticleSystem[] _particles;

	public MPriceBoxBoard _priceBox;
	public MAction _priceBoxBtnScaleAction;

	public Transform _topNode;

	/// <summary>
	/// changeBoard swaps these two each time, so repeated calls move back and forth between the
	/// same pair of boards.
	/// </summary>
	protected MBoard _nowBoard;
	protected MBoard _nextBoard;

	protected bool _isWraped;
	protected bool _isFadeOnRelease;

	private MAction _promptAction;

	public MSimpleConversation _endDialog;

	public ParticleSystem _finishParticle;
	public AudioClip _finishSound;

	public Button _musicBtn;
	public Sprite _musicCloseTex;
	public Sprite _musicOpenTex;
	public MAction _musicBtnClickAction;

	/// <summary>
	/// These are refetched on each toggle, so sources added under this object after Start are
	/// included.
	/// </summary>
	AudioSource[] audioPlayers;

	void OnApplicationFocus(bool focusStatus) {
		if (!focusStatus) {
			
		}
	}

	public FinishNode _finishNode;

	/// <summary>
	/// Set when finishing a level raises the "successedLevel" pref.
	/// </summary>
	public static bool _isUnLockLevel;
	private bool isShowPrice;
	protected bool _isPingbi;
	/// <summary>
	/// While isShowPrice is true, input is switched off again every frame, so anything
	/// setSceneEnable turns on lasts only until the next frame.
	/// </summary>
	void Update()
	{
		if(isShowPrice)
		{
			setSceneDisable();
		}
	}

	/// <summary>
	/// Counts finished loads. The cover is removed when the count reaches _needTexs.Length.
	/// </summary>
	int _loadedTexs;
	/// <summary>
	/// Coroutine that loads one file from the streaming path into a sprite with a centred pivot,
	/// 100 pixels per unit and a full-rect mesh. If the target has no SpriteRenderer, it takes the
	/// UI Image instead.
	/// </summary>
	IEnumerator addTexture(int i)
	{
		WWW www = new WWW(Info._streamPath + _texFiles[i]);
		yield return www;

		if (www.isDone) {
			Texture2D t = www.textureNonReadable;
			SpriteRenderer spriteRender  = _needTexs[i].GetComponent<SpriteRenderer>();
			if(spriteRender != null){
				spriteRender.sprite = Sprite.Create(t,new Rect(0,0,t.width,t.height),Vector2.one * 0.5f,100,0,SpriteMeshType.FullRect);
			}else{
				var image = _needTexs[i].GetComponent<Image>();
				image.sprite = Sprite.Create(t,new Rect(0,0,t.width,t.height),Vector2.one * 0.5f,100,0,SpriteMeshType.FullRect);
			}
			// The cover comes down when every load has finished, whichever order they end in.
			if(++_loadedTexs == _needTexs.Length)
			{
				_finishNode._menghei.localScale = Vector3.zero;
			}
		}
		www.Dispose();
	}
	
	void Start () {

		// Covers the scene at 100x scale until the texture loads finish, if there are any.
		_finishNode._menghei.localScale = Vector3.one * 100;
		// The path is set before any coroutine starts, because each coroutine builds its WWW right
		// away inside StartCoroutine.
		Info._streamPath = FileUtil.streamingAssetPath;
		for(int i = 0;i<_needTexs.Length;++i)
		{
			StartCoroutine(this.addTexture(i));
		}
		// With no textures to load, no coroutine would ever lower the cover, so it is cleared
		// here.
		if(_needTexs.Length == 0)
		{
			_finishNode._menghei.localScale = Vector3.zero;
		}

		if(_storeBoard != null && _mengheiEnter != null && _mengheiOut != null)
		{
			// Closing the store board then runs _mengheiOut at the same time.
			_storeBoard._closeAction._sameTimeAction = _mengheiOut;
		}

		if(_homeBoard)
		{
			_homeBoard._closeAction._sameTimeAction = _mengheiOut;
		}

		audioPlayers = this.GetComponentsInChildren<AudioSource>();
		if(_isPlaySound)
		{
			if(_musicBtn != null)
			{
				_musicBtn.GetComponent<Image>().sprite = _musicOpenTex;
			}
			// In the initial setup, play-on-awake sources start at half volume and the others at
			// full. After a toggle, every source is set to 1.0.
			for(int i = 0 ;i < audioPlayers.Length;++i)
			{
				if(audioPlayers[i].playOnAwake)
				{
					audioPlayers[i].volume = 0.5f;
				}else
				{
					audioPlayers[i].volume = 1.0f;
				}
			}
		}else
		{
			if(_musicBtn != null)
			{
				_musicBtn.GetComponent<Image>().sprite = _musicCloseTex;
			}
			for(int i = 0 ;i < audioPlayers.Length;++i)
			{
				audioPlayers[i].volume = 0.0f;
			}
		}

		if(_musicBtn != null)
		{
			// The click only starts an action. The sound flag flips in that action's finish
			// callback, once its animation has ended.
			_musicBtn.onClick.AddListener(()=>{
				_musicBtnClickAction.runAction();
			});

			_musicBtnClickAction._overCallFunc = delegate(){	
				audioPlayers = this.GetComponentsInChildren<AudioSource>();
				_isPlaySound = !_isPlaySound;
				if(_isPlaySound)
				{
					if(_musicBtn != null)
					{
						_musicBtn.GetComponent<Image>().sprite = _musicOpenTex;
					}
					for(int i = 0 ;i < audioPlayers.Length;++i)
					{
						audioPlayers[i].volume = 1.0f;
					}
				}else
				{
					if(_musicBtn != null)
					{
						_musicBtn.GetComponent<Image>().sprite = _musicCloseTex;
					}
					for(int i = 0 ;i < audioPlayers.Length;++i)
					{
						audioPlayers[i].volume = 0.0f;
					}
				}
				
			};
		}

		for(int i= 0 ;i < _drags.Length;++i)
		{
			if(_drags[i] != null)
			{
				// Each drag gets its array index as _toolId, and that is the index the drag
				// callbacks receive. Null slots are skipped.
				_drags[i]._toolId = i;
				_drags[i]._dragCallfunc = dragStartCallfunc;
				_drags[i]._dragToPosCallfunc = dragCallfunc;
				_drags[i]._destoryCallfunc = desToryCallfunc;
				if(_topNode != null)
				{
					_drags[i]._topNode = _topNode;
				}
			}
		}

		for(int i = 0;i<_boards.Length;++i)
		{
			// Unlike drags, board entries and their _dragObjs are not null-checked, so every slot
			// must be filled.
			_boards[i]._boardId = i;
			_boards[i]._boardCallfunc = boardCallfunc;
			_boards[i]._closeCallfunc = boardcloseCallfunc;
			_boards[i]._closeFailCallfunc = boardCloseFailCallfunc;
			_boards[i]._onCloseFinnished = this.onBoardCloseFinished;
			if(_topNode != null)
			{
				for(int j = 0 ;j < _boards[i]._dragObjs.Length;++j)
				{
					_boards[i]._dragObjs[j]._topNode = _topNode;
				}
			}
		}

		if(_homeBoard)
		{
			// If a home board exists, only its OK button is wired to the map, and _homeBtn is left
			// alone.
			_homeBoardOk.onClick.AddListener(()=>{
				_finishNode.playLoadding("map");
			});
		}else if(_homeBtn)
		{
			_homeBtn.onClick.AddListener(()=>{
				_finishNode.playLoadding("map");
			});
		}

		if(_priceBox)
		{
			_priceBox._openAction._startCallFunc = delegate() {
				_priceBoxBtnScaleAction.stopAction();
			};
		}

		// Subclass setup runs after the base wiring. The price-box assignments below come after
		// it, so they replace any set in init.
		init();

		if(_priceBox)
		{
			_priceBox._openAction._sameTimeAction = _mengheiEnter;
			_priceBox._closeAction._sameTimeAction = _mengheiOut;
		}

		if(_mengheiEnter != null && _bookBoard != null)
		{
			_bookBoard._closeAction._sameTimeAction = _mengheiOut;
		}
	}

	/// <summary>
	/// Records success for index on the book board and returns that result. When every entry has
	/// succeeded, it locks all input. After 1 second it plays the finish particle and sound. It
	/// then either waits 3 seconds, or runs book-out, UI-out, left-board-out and the pre-dialog
	/// action before the end dialog. Last, it loads the map if either unlock flag is 1, and opens
	/// the price box otherwise.
	/// </summary>
	protected bool updateReward(int index)
	{
		bool isSuccess = _bookBoard.showSuccess(index);
	
		if(_bookBoard.getAllSuccessed())
		{
			this.setSceneDisable();
			this.setDragsDisEnable();
			for(int k = 0;k<_btns.Length;++k)
			{
				if(_btns[k] != null)
				{
					_btns[k].enabled = false;
				}
			}
			for(int k = 0;k<this._drags.Length;++k)
			{
				if(_drags[k] != null)
				{
					_drags[k].setDragDisable();
				}
			}

			for(int k = 0;k<this._touchObjs.Length;++k)
			{
				_touchObjs[k].enabled = false;
			}

			MDelayAction del0 = this.gameObject.AddComponent<MDelayAction>();
			del0._duringTime = 1.0f;
			del0.setAutoDestory(true);
			del0._overCallFunc = delegate(){
				_finishParticle.Play();
				_audioPlayer.PlayOneShot(_finishSound);
			};
			del0.runAction();

			Debug.Log(PlayerPrefs.GetInt("allUnLocked",0));
			Debug.Log(PlayerPrefs.GetInt("allUnLocked_1",0));
			if(_endDialog == null)
			{

				MDelayAction del = this.gameObject.AddComponent<MDelayAction>();
				del._duringTime = 3.0f;
				del.setAutoDestory(true);
				del.runAction();
				// The unlock flags decide the ending: either flag at 1 goes to the map and records
				// progress, and otherwise the price box opens.
				if(PlayerPrefs.GetInt("allUnLocked",0) == 1 || PlayerPrefs.GetInt("allUnLocked_1",0) == 1)
				{
					del._overCallFunc = delegate(){
						_finishNode.playLoadding("map");
					};

					// Progress only moves forward. For example, with curLevel 2 and successedLevel
					// 2, it becomes 3 and _isUnLockLevel is set; if it is already 3 or more,
					// nothing changes.
					if(PlayerPrefs.GetInt("successedLevel",0) < PlayerPrefs.GetInt("curLevel",0) + 1)
					{
						_isUnLockLevel = true;
						PlayerPrefs.SetInt("successedLevel",PlayerPrefs.GetInt("curLevel",0) + 1);
					}
				}else{
					del._overCallFunc = showPriceBoxBtn;
				}
			}else
			{
				
				MDelayAction del2 = this.gameObject.AddComponent<MDelayAction>();
				del2._duringTime = 3.0f;
				del2.setAutoDestory(true);
				del2._nextAction = this._bookOutAction;
				del2.runAction();

				// This chains the exit actions so that the dialog starts from the last one's
				// finish callback.
				this._bookOutAction._nextAction = this._UIBtnOut;
				this._UIBtnOut._nextAction = this._leftBoardOut;
				this._leftBoardOut._nextAction = this._actionBeforeDialog;

				this._actionBeforeDialog._overCallFunc = _endDialog.playTalk;

				if(PlayerPrefs.GetInt("allUnLocked",0) == 1 || PlayerPrefs.GetInt("allUnLocked_1",0) == 1)
				{
					this._endDialog._overAction._overCallFunc = delegate(){
						_finishNode.playLoadding("map");
					};

					if(PlayerPrefs.GetInt("successedLevel",0) < PlayerPrefs.GetInt("curLevel",0) + 1)
					{
						_isUnLockLevel = true;
						PlayerPrefs.SetInt("successedLevel",PlayerPrefs.GetInt("curLevel",0) + 1);
					}
				}else{
					this._endDialog._overAction._overCallFunc = showPriceBoxBtn;
				}
			}
		}
		return isSuccess;
	}

	public void showPriceBoxBtn()
	{
		if(_priceBox != null)
		{
			_priceBox.openBoard();
		}
	}

	/// <summary>
	/// The drag is turned off while it scales to the given size. When the scale finishes it is
	/// reset and turned back on. The action is returned so callers can chain on it.
	/// </summary>
	protected MAction showObj(MDragObj drag,float scale,float during)
	{
		MScaleSimpleAction act = drag.gameObject.AddComponent<MScaleSimpleAction>();
		act._duringTime = during;
		act._transform = drag.transform;
		act._targetScale = new Vector2(scale,scale);
		act.setAutoDestory(true);
		act._overCallFunc = delegate(){
			drag.reset();
			drag.enabled = true;
		};
		drag.enabled = false;
		act.runAction();
		return act;
	}

	/// <summary>
	/// The touch target is off while it scales and is turned back on when the scale finishes,
	/// whatever enable is.
	/// </summary>
	protected void scaleButton(MTouchForAction btn,float scale,float during,bool enable)
	{
		btn.enabled = false;
		MScaleSimpleAction act = btn.gameObject.AddComponent<MScaleSimpleAction>();
		act._duringTime = during;
		act._transform = btn.transform;
		act._targetScale = new Vector2(scale,scale);
		act.setAutoDestory(true);

		act._overCallFunc = delegate(){
			btn.enabled = true;
		};
		act.runAction();
	}

	/// <summary>
	/// The enabled state is applied at once. No callback changes it when the scale ends.
	/// </summary>
	protected void scaleButton(Button btn,float scale,float during,bool enable)
	{
		btn.enabled = enable;
		MScaleSimpleAction act = btn.gameObject.AddComponent<MScaleSimpleAction>();
		act._duringTime = during;
		act._transform = btn.transform;
		act._targetScale = new Vector2(scale,scale);
		act.setAutoDestory(true);
		act.runAction();
	}

	/// <summary>
	/// Queues one move per point on tf. Entry i has duration durings[i] and delay durings[i-1]; for
	/// example, durings {1,2,0.5} gives delays 0,1,2. durings needs at least poss.Length entries.
	/// </summary>
	protected MGroupAction pointsAction(Transform tf,Vector2[] poss,float[] durings)
	{
		MGroupAction act = tf.gameObject.AddComponent<MGroupAction>();
		act._ak_kind = new MGroupAction.ActionKind[poss.Length];
		act._ak_transform = new Transform[poss.Length];
		act._ak_runTimeDelay = new float[poss.Length];
		act._ak_fPara = new float[poss.Length];
		act._ak_vec2Para = new Vector2[poss.Length];

		for(int i = 0;i<poss.Length;++i)
		{
			act._ak_kind[i] = MGroupAction.ActionKind.AK_posToSimple;
			act._ak_transform[i] = tf;
			if(i == 0)
			{
				act._ak_runTimeDelay[i] = 0.0f;
			}else
			{
				act._ak_runTimeDelay[i] = durings[i-1];
			}

			act._ak_fPara[i] = durings[i];

			act._ak_vec2Para[i] = poss[i];
		}

		act.setAutoDestory(true);
		act.runAction();

		return act;
	}

	protected void changeBoard()
	{
		// The next board's first-open action is used if one is set, and its normal open action
		// otherwise. Either way it runs after the current board finishes closing.
		if(this._nextBoard._firstOpenAction != null)
		{
			_nowBoard._closeAction._nextAction = _nextBoard._firstOpenAction;
		}else
		{
			_nowBoard._closeAction._nextAction = _nextBoard._openAction;
		}

		_nowBoard._closeAction.runAction();

		MBoard temBoard = _nowBoard;
		_nowBoard = _nextBoard;
		_nextBoard = temBoard;
	}

	protected abstract void init();
	protected abstract void dragStartCallfunc(int index);
	protected abstract void dragCallfunc(int index);
	protected abstract void desToryCallfunc(int index);

	protected abstract void boardCallfunc(int index);

	protected abstract void boardcloseCallfunc(int index);

	protected virtual void boardCloseFailCallfunc(int index){}
	protected virtual void onBoardCloseFinished(int index){}

	/// <summary>
	/// Does nothing while _isPingbi is set or after every entry has succeeded, so the end of a
	/// level stays locked.
	/// </summary>
	public virtual void setSceneEnable()
	{
		if(_isPingbi)
		{
			return;
		}
		if(_bookBoard.getAllSuccessed())
		{
			return;
		}
		if(_touchObjs != null)
		{
			for(int i = 0;i<_touchObjs.Length;++i)
			{
				_touchObjs[i].enabled = true;
			}
		}
		
		for(int i = 0;i<_drags.Length;++i)
		{
			if(_drags[i] != null)
			{
				_drags[i].setDragEnable();
			}
		}
		
		for(int i = 0;i<_btns.Length;++i)
		{
			if(_btns[i] != null)
			{
				_btns[i].enabled = true;
			}
		}

		if(_homeBtn)
		{
			_homeBtn.enabled = true;
		}
		if(_storeBtn)
		{
			_storeBtn.enabled = true;
		}

		if(_bookBtn != null)
		{
			_bookBtn.enabled = true;
		}

		if(_musicBtn != null)
		{
			_musicBtn.enabled = true;
		}

		if(_moreGameBtn != null)
		{
			_moreGameBtn.enabled = true;
		}
	}

	/// <summary>
	/// Turns off the same controls setSceneEnable turns on, but without its guards, so it always
	/// applies.
	/// </summary>
	public virtual void setSceneDisable()
	{

		if(_touchObjs != null)
		{
			for(int i = 0;i<_touchObjs.Length;++i)
			{
				_touchObjs[i].enabled = false;
			}
		}
	
		
		for(int i = 0;i<_drags.Length;++i)
		{
			if(_drags[i] != null)
			{
				_drags[i].setDragDisable();
			}
		}
		
		for(int i = 0;i<_btns.Length;++i)
		{
			if(_btns[i] != null)
			{
				_btns[i].enabled = false;
			}
		}

		if(_homeBtn)
		{
			_homeBtn.enabled = false;
		}
		if(_storeBtn)
		{
			_storeBtn.enabled = false;
		}

		if(_bookBtn != null)
		{
			_bookBtn.enabled = false;
		}
		if(_musicBtn != null)
		{
			_musicBtn.enabled = false;
		}
		if(_moreGameBtn != null)
		{
			_moreGameBtn.enabled = false;
		}
	}

	/// <summary>
	/// Turns off the drag components themselves instead of calling setDragDisable.
	/// </summary>
	public virtual void setDragsDisEnable()
	{
		for(int i = 0;i<this._drags.Length;++i)
		{
			if(_drags[i] != null)
			{
				_drags[i].enabled = false;
			}

		}
	}
}
