/*
 * Plays a scripted dialogue in which each line is spoken by the role index given in _role, with an
 * optional spine animation, voice clips, typewriter text actions and per-role entry and exit
 * actions. playTalk resets the counters and starts playback. Update then starts one line each time
 * the time since the previous line reaches that line's _talkDelays entry, linking the previous
 * role's exit, the new role's entry and the line's text action through _nextAction. After the last
 * line and _overActionDelay, it shows the next-step button if one is set, or else runs
 * _overAction. The skip button jumps straight to that finish.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class MSimpleConversation : MonoBehaviour {

    /// <summary>
    /// 背景音乐
    /// </summary>
    public AudioClip _bjMusic;

    /// <summary>
    /// 角色进入动画
    /// </summary>
    [Header("人物入场动画")]
    public MAction[] _roleEnterAction;

    /// <summary>
    /// 角色出场动画
    /// </summary>
    [Header("人物出场动画")]
    public MAction[] _roleOutAction;

    /// <summary>
    /// 角色的spine动画
    /// </summary>
    [Header("spine动画（可选）")]
    public SkeletonAnimation _spineAnim;

    /// <summary>
    /// 动画名称
    /// </summary>
    [Header("动画名称")]
    public string _animName;

    /// <summary>
    /// 角色说话的延迟时间，以开始播放动画时为起始
    /// </summary>
    [Header("说话延迟时间")]
    public float[] _talkDelays;

    /// <summary>
    /// 播放角色声音的player
    /// </summary>
    [Header("声音播放器")]
    public AudioSource _audioPlayer;

    /// <summary>
    /// 角色说话的声音
    /// </summary>
    [Header("人物说话的声音（可选）")]
    public AudioClip[] _talkSounds;

    /// <summary>
    /// 角色说话的文本
    /// </summary>
    [Header("文本框")]
    public Text[] _text;

    /// <summary>
    /// 角色的吐字效果
    /// </summary>
    [Header("吐字动画")]
    public MTextAction[] _talkAction;

    /// <summary>
    /// 快速跳过
    /// </summary>
    [Header("skip按钮")]
    public Button _skipBtn;

    /// <summary>
    /// 快速跳过按钮入场动画
    /// </summary>
    [Header("skip按钮入场动画")]
    public MAction _skipEnterAction;
    /// <summary>
    /// 快速跳过按钮出场动画
    /// </summary>
    [Header("skip按钮出场动画")]
    public MAction _skipOutAction;

    /// <summary>
    /// 说话的人物编号
    /// </summary>
    [Header("人物编号")]
    public int[] _role;

    /// <summary>
    /// 对话完成的动作
    /// </summary>
    [Header("完成后的动画")]
    public MAction _overAction;

    /// <summary>
    /// 完成后的延迟
    /// </summary>
    [Header("完成后的动画延迟")]
    public float _overActionDelay;

    /// <summary>
    /// 下一步按钮
    /// </summary>
    [Header("下一步按钮")]
    public Button _nextStepBtn;

    /// <summary>
    /// 下一步按钮动作
    /// </summary>
    [Header("下一步按钮动作")]
    public MAction _nextAction;

    /// <summary>
    /// 已经显示的文件
    /// </summary>
    private int _showedIndex;

    /// <summary>
    /// 播放已经过去的时间
    /// </summary>
    private float _passedTime;

    /// <summary>
    /// 正在播放
    /// </summary>
    private bool _isPlaying;

	/// <summary>
	/// Each action's links and callbacks are cleared first, so nothing queued on it earlier stays
	/// attached.
	/// </summary>
	public void stop(){
        for (int i = 0; i < _roleEnterAction.Length; i++)
        {
            _roleEnterAction[i]._nextAction = null;
            _roleEnterAction[i]._overCallFunc = null;
            _roleEnterAction[i]._sameTimeAction = null;
            _roleEnterAction[i]._startCallFunc = null;
            _roleEnterAction[i].stopAction();
        }
        for (int i = 0; i < _roleOutAction.Length; i++)
        {
            _roleOutAction[i]._nextAction = null;
            _roleOutAction[i]._overCallFunc = null;
            _roleOutAction[i]._sameTimeAction = null;
            _roleOutAction[i]._startCallFunc = null;
            // Exit actions are run, not stopped, so every role plays its exit.
            _roleOutAction[i].runAction();
        }
        for (int i = 0; i < _talkAction.Length; i++)
        {
            _talkAction[i]._nextAction = null;
            _talkAction[i]._overCallFunc = null;
            _talkAction[i]._sameTimeAction = null;
            _talkAction[i]._startCallFunc = null;
            _talkAction[i].stopAction();
        }
        _skipBtn.enabled = false;

        // The skip button is both disabled and hidden by a zero scale.
        _skipBtn.transform.localScale = Vector3.zero;
        if (_spineAnim != null)
        {
            // A zero time scale freezes the spine animation where it is.
            _spineAnim.timeScale = 0;
        }
        _isPlaying = false;
        _audioPlayer.Stop();
	}
	
    /// <summary>
    /// 播放对白
    /// </summary>
    public void playTalk()
    {
        //播放背景音乐
        if (_bjMusic != null)
        {
            // Every AudioSource under the main camera with playOnAwake set gets the background
            // clip and restarts, on every call, even while already playing.
            AudioSource[] list = Camera.main.GetComponentsInChildren<AudioSource>();
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].playOnAwake == true)
                {
                    list[i].clip = _bjMusic;
                    list[i].Play();
                }
            }
        }
        // A call during playback does not restart the dialogue, but the next-step handling below
        // still runs.
        if (!_isPlaying)
        {
            _isPlaying = true;
            _passedTime = 0;
            _showedIndex = 0;

            if (_spineAnim != null)
            {
                // Resets the skeleton and plays _animName once, without looping, on track 0.
                _spineAnim.skeleton.SetToSetupPose();
                _spineAnim.state.ClearTracks();
                _spineAnim.state.SetAnimation(0, _animName, false);
                _spineAnim.timeScale = 1;
            }

            // The skip button only appears when there is more than one line.
            if (_talkAction.Length > 1)
            {
                _skipEnterAction.runAction();
            }

            // The skip button becomes clickable only once its entry action calls back.
            _skipEnterAction._overCallFunc = () =>
            {
                _skipBtn.enabled = true;
            };
        }

        if(_nextStepBtn!=null)
        {
            _nextStepBtn.transform.localScale = Vector2.zero;
        }
        if (_nextAction)
        {
            _nextAction.runAction();
        }
    }
    /*
	 * 初始化函数
	 */
    void Start()
    {
        // When any role's exit action finishes, every text box is cleared.
        for (int i = 0; i < _roleOutAction.Length;i++)
        {
            _roleOutAction[i]._overCallFunc = () => {
                for (int j = 0; j < _text.Length; j++)
                {
                    _text[j].text = string.Empty;
                }
            };
        }

        // Skip jumps to the end state: it stops the voice, cuts off the current line, makes sure
        // the final line's speaker is on stage, writes the final line's full text, and marks
        // playback over.
        _skipBtn.onClick.AddListener(() =>
        {
            _skipOutAction.runAction();
            _skipEnterAction.stopAction();
            _skipBtn.enabled = false;

            _passedTime = 0;
            _audioPlayer.Stop();

            if (_showedIndex > 0)
            {
                // _showedIndex counts lines already started, so the current line is one below it.
                int current = _showedIndex - 1;
                _roleEnterAction[_role[current]]._nextAction = null;
                // The current speaker's entry is stopped only when that speaker differs from the
                // final speaker.
                if (_role[_talkAction.Length - 1] != _role[current])
                {
                    _roleEnterAction[_role[current]].stopAction();
                }
                _talkAction[current].stopAction();
            }
            if (_showedIndex < _talkAction.Length)
            {
                // The final speaker is entered unless that speaker is the current one. Example:
                // with _role {0,1,0} and one line shown, current role 0 equals final role 0, so
                // the else branch only shows the finish.
                if (_showedIndex == 0 || _role[_talkAction.Length - 1] != _role[_showedIndex - 1])
                {
                    if (_showedIndex != 0 && _role[_talkAction.Length - 1] != _role[_showedIndex - 1])
                    {

                        // The exit's text-clearing callback is removed so that, when the exit
                        // ends, it does not blank the final text written at the end of this
                        // handler.
                        _roleOutAction[_role[_showedIndex - 1]]._overCallFunc = null;
						_roleOutAction[_role[_showedIndex-1]].runAction();
                    }
                    // The finish waits until the final speaker's entry ends.
                    _roleEnterAction[_role[_talkAction.Length - 1]]._overCallFunc = () =>
                    {
                        if (_nextStepBtn != null)
                        {
                            _nextStepBtn.transform.localScale = Vector2.one;
                        }
                        else
                        {
                            _overAction.runAction();
                        }
                    };
                    _roleEnterAction[_role[_talkAction.Length - 1]]._nextAction = null;
                    _roleEnterAction[_role[_talkAction.Length - 1]].runAction();
                }
                else
                {
                    if (_nextStepBtn != null)
                    {
                        _nextStepBtn.transform.localScale = Vector2.one;
                    }
                    else
                    {
                        _overAction.runAction();
                    }
                }
            }
            else
            {
                // Every line has already started, so the finish is shown at once.
                if (_nextStepBtn != null)
                {
                    _nextStepBtn.transform.localScale = Vector2.one;
                }
                else
                {
                    _overAction.runAction();
                }
            }
            // The text box is chosen by the final line's role index.
            _text[_role[_talkAction.Length - 1]].text = _talkAction[_talkAction.Length - 1]._targetWords;
            _isPlaying = false;
            // Marking all lines shown and playback stopped keeps Update from starting any more
            // lines.
            _showedIndex = _talkAction.Length;
            if (_spineAnim != null)
            {
                // A very large time scale runs the spine animation to its end almost at once.
                _spineAnim.timeScale = 10000;
            }
        });
        if(_nextStepBtn!=null)
        {
            // The next-step button runs the final action once, then hides and disables itself.
            _nextStepBtn.onClick.AddListener(() => {
                _overAction.runAction();
                _nextStepBtn.enabled = false;
                _nextStepBtn.transform.localScale = Vector3.zero;
                _audioPlayer.Stop();
            });
        }
    }
    void Update()
    {
        if (_isPlaying)
        {
            // _passedTime counts from the previous line's start, because it is reset after each
            // line.
            _passedTime += Time.deltaTime;
            if (_showedIndex < _talkAction.Length)
            {
                if (_passedTime >= _talkDelays[_showedIndex])
                {
					if(_showedIndex==0) { //最开始的角色
						// The first line enters its role, and the role's entry is followed by the
						// line's text action.
						_roleEnterAction[_role[_showedIndex]].runAction();
						_roleEnterAction[_role[_showedIndex]]._nextAction = _talkAction[_showedIndex];
						// The callback reads _showedIndex when it fires, after the increment
						// below, so _showedIndex-1 is this line, and its clip plays only if one
						// exists at that index.
						_roleEnterAction[_role[_showedIndex]]._overCallFunc = () => {if(_showedIndex-1 < _talkSounds.Length) {_audioPlayer.PlayOneShot(_talkSounds[_showedIndex-1]);}};
					}else{
						// New speaker: the previous role's exit leads into the new role's entry,
						// which leads into this line's text.
						if(_role[_showedIndex-1]!=_role[(_showedIndex)]) {
							_roleOutAction[_role[_showedIndex - 1]]._nextAction = _roleEnterAction[_role[_showedIndex]];
							_roleOutAction[_role[_showedIndex - 1]].runAction();
							_roleEnterAction[_role[_showedIndex]]._nextAction = _talkAction[_showedIndex];
							_roleEnterAction[_role[_showedIndex]]._overCallFunc = () => { if(_showedIndex-1 < _talkSounds.Length) { _audioPlayer.PlayOneShot(_talkSounds[_showedIndex-1]); } }; //这里刷新是_showedIndex-1
						}else {
							// Same speaker: the voice clip, if any, and the text start right away.
							if(_showedIndex < _talkSounds.Length) {
								_audioPlayer.PlayOneShot(_talkSounds[_showedIndex]);
							}
							_talkAction[_showedIndex].runAction();
						}
						// The skip button leaves when the last line starts, and its UI sound is
						// cleared for that exit.
						if (_talkAction.Length>1&&_showedIndex==_talkAction.Length-1)
						{
							_skipOutAction._UISound = null;
							_skipOutAction.runAction();
							_skipBtn.enabled = false;
						}
					}
					_showedIndex++;
					_passedTime = 0;
				}
			}else{
				// After the last line has started, playback waits _overActionDelay more before
				// finishing.
				if (_passedTime>=_overActionDelay){
					_passedTime = 0;
					_isPlaying = false;
					_skipBtn.enabled = false;
					if (_nextStepBtn!=null){
						_nextStepBtn.transform.localScale = Vector2.one;
					}else{
						_overAction.runAction();
					}
				}
			}
		}
	}
}
