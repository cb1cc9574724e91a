/*
 * Runs the level map for six levels. init reads the passed-level count and the current level from
 * PlayerPrefs, sets each button's sprite and enabled state, and places the avatar. Choosing a
 * level walks the avatar along waypoint actions chained by openLevel, and when _bjActions[3]
 * finishes, enterSence loads that level. After a win flagged by _isUnLockLevel, the avatar walks
 * to the next level and the new progress is saved, either at once or after board 0 closes when
 * Info._levelCount is 3. Info._isUpdateMap lets other code request unLockAll through Update.
 */
using UnityEngine;
using UnityEngine.UI;
public class MSceneMap : MSenceManager {
    [Header("选关按钮")]
    public Button[] _levelBtns;
    [Header("选关按钮图片")]
    public Image[] _levelBtnImages;
    [Header("人物头像")]
    public Transform _personT;
    [Header("人物头像移动动画")]
    public MAction[] _personMoveAction;
    [Header("人物头像位置")]
    public Vector2[] _personPoss;

    [Header("选中状态")]
    public Sprite _selctedBtnTex;
    [Header("未解锁状态")]
    public Sprite _unLockedBtnTex;
    [Header("已经通过状态")]
    public Sprite _successedBtnTex;
    [Header("当前关卡状态")]
    public Sprite _curLevelBtnTex;

    /// <summary>
    /// Count of passed levels, read from PlayerPrefs; buttons 0 up to this value are playable.
    /// </summary>
    private int _successedLevel;
    /// <summary>
    /// Index 0 to 5 of the selected level, used for sprites, the avatar position and the scene
    /// name.
    /// </summary>
    private int _curLevel;
    /// <summary>
    /// The flag is cleared before unlocking, so each request unlocks once.
    /// </summary>
    void Update()
    {
        if (Info._isUpdateMap)
        {
            Info._isUpdateMap = false;
            unLockAll();
        }
    }
    protected override void init()
    {
        ModuleManager.Instance.EnterModule("comb1.0_map", false);

        // Clearing the flag on entry drops any request left over from before the map loaded.
        Info._isUpdateMap = false;
        _boards[0]._openAction._sameTimeAction = _mengheiEnter;
        _boards[0]._closeAction._sameTimeAction = _mengheiOut;

        _successedLevel = PlayerPrefs.GetInt("successedLevel", 0);
        _curLevel = PlayerPrefs.GetInt("curLevel", 0);
        _UIActions[0].runAction();


        // Background actions 0, 1, 2 and 4 link to themselves and loop. Action 3 is the enter
        // action and calls enterSence when it finishes.
        _bjActions[0]._nextAction = _bjActions[0];
        _bjActions[0].runAction();
        _bjActions[1]._nextAction = _bjActions[1];
        _bjActions[1].runAction();
        _bjActions[2]._nextAction = _bjActions[2];
        _bjActions[2].runAction();

        _bjActions[4]._nextAction = _bjActions[4];
        _bjActions[4].runAction();

        _bjActions[3]._overCallFunc = new MAction.ActionOverCallfunc(enterSence);
        // Example: with _successedLevel 2, buttons 0 and 1 get the passed sprite, buttons 3 to 5
        // are disabled and button 2 stays playable. The current level's sprite is then set over
        // these.
        for(int i = 0; i < _successedLevel; i++)
        {
            _levelBtnImages[i].sprite = _successedBtnTex;
        }
        for (int i = (_successedLevel + 1) ; i < 6; i++)
        {
            _levelBtns[i].enabled = false;
        }

        _levelBtnImages[_curLevel].sprite = _curLevelBtnTex;
        // Button i runs UI action i + 1 and then openLevel(i).
        _levelBtns[0].onClick.AddListener(delegate ()
        {
            _audioPlayer.PlayOneShot(_sounds[0]);
            _UIActions[1].runAction();
            openLevel(0);
        });
        _levelBtns[1].onClick.AddListener(delegate ()
        {
            _UIActions[2].runAction();
            openLevel(1);
            _audioPlayer.PlayOneShot(_sounds[0]);
        });
        _levelBtns[2].onClick.AddListener(delegate ()
        {
            _UIActions[3].runAction();
            openLevel(2);
            _audioPlayer.PlayOneShot(_sounds[0]);
        });
        _levelBtns[3].onClick.AddListener(delegate ()
        {
            _UIActions[4].runAction();
            openLevel(3);
            _audioPlayer.PlayOneShot(_sounds[0]);
        });
        _levelBtns[4].onClick.AddListener(delegate ()
        {
            _UIActions[5].runAction();
            openLevel(4);
            _audioPlayer.PlayOneShot(_sounds[0]);
        });
        _levelBtns[5].onClick.AddListener(delegate ()
        {
            _UIActions[6].runAction();
            openLevel(5);
            _audioPlayer.PlayOneShot(_sounds[0]);
        });

        // The avatar starts at the current level's position; _personPoss is indexed by level, not
        // by waypoint.
        _personT.position = new Vector3(_personPoss[_curLevel].x, _personPoss[_curLevel].y, 0);

        // The home button leaves the map through the finish node's loading. Buttons 7 and 8 close
        // board 0 and ask for a rating.
        if (_homeBtn)
        {
            _homeBtn.onClick.AddListener(delegate ()
            {
                setSceneDisable();
                _audioUIPLayer.PlayOneShot(_sounds[2]);
                _finishNode.playLoadding("homePage");
                if(_moreGameBtn != null)
                {
                    _moreGameBtn.enabled = false;
                }
            });
        }
        _btns[7].onClick.AddListener(delegate ()
        {
            _boards[0].closeBoard();
        });
        _btns[8].onClick.AddListener(delegate () {
            InternalSDKManagerScript script = new InternalSDKManagerScript();
            script.rateUs();
        });
        // When Info._levelCount is 3, it is reset to 0 and board 0 opens, and the unlock walk
        // waits until that board closes; otherwise the walk starts at once.
        if (Info._levelCount == 3)
        {
            Info._levelCount = 0;
            _boards[0].openBoard();
            _boards[0]._closeAction._overCallFunc = new MAction.ActionOverCallfunc( delegate ()
            {
                // The unlock walk marks the current level as passed and runs the waypoint actions
                // from just past the current level's waypoint to the next level's, chained in
                // order; only the last action has a callback. It reads _levelBtnImages[_curLevel +
                // 1], so _curLevel must be below 5.
                if (_isUnLockLevel)
                {
                    _isUnLockLevel = false;
                    int personIndex = calcuIndex(_curLevel);
                    int targetIndex = calcuIndex(_curLevel + 1);

                    startMoveCallFunc();
                    _levelBtnImages[_curLevel].sprite = _successedBtnTex;
                    for (int i = personIndex + 1; i <= targetIndex; i++)
                    {
                        _personMoveAction[i]._overCallFunc = null;
                        if (i != personIndex + 1)
                        {
                            _personMoveAction[i - 1]._nextAction = _personMoveAction[i];
                        }

                        if (i == targetIndex)
                        {
                            // On arrival the next level becomes current and the passed count grows
                            // by one, and both are saved. Calling setLevelBtnEnable after the
                            // increment enables the newly reached button.
                            _personMoveAction[i]._overCallFunc = delegate ()
                            {
                                setLevelBtnEnable();
                                _levelBtnImages[_curLevel + 1].sprite = _selctedBtnTex;
                                PlayerPrefs.SetInt("curLevel", _curLevel + 1);
                                _curLevel++;
                                _successedLevel++;
                                setLevelBtnEnable();
                                PlayerPrefs.SetInt("successedLevel", _successedLevel);
                                _audioPlayer.PlayOneShot(_sounds[1]);
                                setLevelBtnEnable();
                                _particles[0].Play();
                            };
                        }
                        if (i == personIndex + 1)
                        {
                            _personMoveAction[i].runAction();
                        }
                    }
                }
            });
        }else
        if (_isUnLockLevel)
        {
            _isUnLockLevel = false;
            int personIndex = calcuIndex(_curLevel);
            int targetIndex = calcuIndex(_curLevel + 1);

            startMoveCallFunc();
            _levelBtnImages[_curLevel].sprite = _successedBtnTex;
            for (int i = personIndex + 1; i <= targetIndex; i++)
            {
                _personMoveAction[i]._overCallFunc = null;
                if (i != personIndex + 1)
                {
                    _personMoveAction[i - 1]._nextAction = _personMoveAction[i];
                }

                if(i == targetIndex)
                {
                    _personMoveAction[i]._overCallFunc = delegate ()
                    {
                        _levelBtnImages[_curLevel + 1].sprite = _selctedBtnTex;
                        PlayerPrefs.SetInt("curLevel", _curLevel + 1);
                        _curLevel++;
                        _successedLevel++;
                        PlayerPrefs.SetInt("successedLevel", _successedLevel);
                        setLevelBtnEnable();
                        _audioPlayer.PlayOneShot(_sounds[1]);
                        _particles[0].Play();
                    };
                }
                if (i == personIndex + 1)
                {
                    _personMoveAction[i].runAction();
                }
            }
        }
    }
    /// <summary>
    /// Saves the choice at once and hides the UI buttons. Picking the current level starts the
    /// enter action directly. Any other level disables all buttons, gives the old button back its
    /// passed or locked sprite, and walks the avatar to the new level, where endMoveCallFunc runs
    /// the enter action.
    /// </summary>
    void openLevel(int levelIndex)
    {
        PlayerPrefs.SetInt("curLevel", levelIndex);
        _UIBtnOut.runAction();
        if (levelIndex == _curLevel)
        {
            _bjActions[3].runAction();
            _levelBtnImages[_curLevel].sprite = _selctedBtnTex;
        }
        else
        {
            int personIndex = calcuIndex(_curLevel);
            int targetIndex = calcuIndex(levelIndex);
            startMoveCallFunc();
            if(_curLevel < _successedLevel)
            {
                _levelBtnImages[_curLevel].sprite = _successedBtnTex;
            }
            else
            {
                _levelBtnImages[_curLevel].sprite = _unLockedBtnTex;
            }
            // Moving forward runs waypoint actions personIndex + 1 up to targetIndex, and moving
            // backward runs personIndex - 1 down to targetIndex, each linked to the next in
            // walking order. Example: going from level 2 to level 4 runs actions 3, 4, 5 and 6.
            // For levels 0 to 5, different levels map to different waypoints, so one branch always
            // runs.
            if(targetIndex > personIndex)
            {
                for (int i = personIndex + 1; i <= targetIndex; i++)
                {
                    _personMoveAction[i]._overCallFunc = null;
                    if (i != personIndex + 1)
                    {
                        _personMoveAction[i - 1]._nextAction = _personMoveAction[i];
                    }

                    if (i == targetIndex)
                    {
                        _personMoveAction[i]._overCallFunc = endMoveCallFunc;
                    }
                    if (i == personIndex + 1)
                    {
                        _personMoveAction[i].runAction();
                    }
                }
            }else if(targetIndex < personIndex)
            {
                for (int i = personIndex - 1; i >= targetIndex; i--)
                {
                    _personMoveAction[i]._overCallFunc = null;
                    if (i != personIndex - 1)
                    {
                        _personMoveAction[i + 1]._nextAction = _personMoveAction[i];
                    }

                    if (i == targetIndex)
                    {
                        _personMoveAction[i]._overCallFunc = endMoveCallFunc;
                    }
                    
                    if (i == personIndex - 1)
                    {
                        _personMoveAction[i].runAction();
                    }
                }
            }
            // _curLevel is updated before the walk ends so that endMoveCallFunc highlights, and
            // enterSence loads, the chosen level.
            _curLevel = levelIndex;
        }
    }

    /// <summary>
    /// Clears every link and callback so the next walk starts unlinked, then highlights the chosen
    /// level and runs the enter action.
    /// </summary>
    void endMoveCallFunc()
    {
        for(int i = 0; i < _personMoveAction.Length; i++)
        {
            _personMoveAction[i]._nextAction = null;
            _personMoveAction[i]._overCallFunc = null;
        }
        _levelBtnImages[_curLevel].sprite = _selctedBtnTex;
        _bjActions[3].runAction();
    }

    void enterSence()
    {
        // Level index 0 loads "LevelScene_1", and index 5 loads "LevelScene_6".
        _finishNode.playLoadding("LevelScene_" + (_curLevel + 1));
    }


    void startMoveCallFunc()
    {
        setLevelBtnDisable();
        
    }
    /// <summary>
    /// Enables buttons 0 through _successedLevel; for example, 3 enables buttons 0 to 3. Buttons
    /// past that keep their current state.
    /// </summary>
    void setLevelBtnEnable()
    {
        for (int i = 0; i < (_successedLevel + 1); i++)
        {
            _levelBtns[i].enabled = true;
        }
    }
    void setLevelBtnDisable()
    {
        for(int i = 0; i < _levelBtns.Length; i++)
        {
            _levelBtns[i].enabled = false;
        }
    }
    /// <summary>
    /// Maps a level index to a waypoint index: levels 0 to 5 give 0, 1, 2, 4, 6 and 8, so from
    /// level 2 onward two move actions lie between neighbouring levels. Any other value gives 0.
    /// </summary>
    int calcuIndex(int index)
    {
        switch(index)
        {
            case 0:
                return 0;
            case 1:
                return 1;
            case 2:
                return 2;
            case 3:
                return 4;
            case 4:
                return 6;
            case 5:
                return 8;
        }
        return 0;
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

    /// <summary>
    /// Marks all six levels as passed in memory only, without saving to PlayerPrefs. It enables
    /// every button and gives every button except the current one the passed sprite.
    /// </summary>
    public void unLockAll()
    {
        Debug.Log("---------------------");
        _successedLevel = 6;
        for (int i = 0; i < 6; i++)
        {
            if(i != _curLevel)
            {
                _levelBtnImages[i].sprite = _successedBtnTex;
            }
            _levelBtns[i].enabled = true;
        }
    }
}
