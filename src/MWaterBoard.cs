/*
 * Runs a mixing mini-game: the board picks random distinct bottles for the top slots, and the
 * player drags each matching bottle onto the target, where it pours its color into the pen water.
 * When every needed bottle is placed, the spoon becomes draggable. Dropping the spoon at its
 * target plays the stirring animation, runs _waterAction and reports completion through
 * _boardCallfunc. Progress is held in _neededIndexs, _isFixeds, _fixedCount and _index, which
 * onOpen resets. The callbacks are chained by MSimpleMoveTo and MDelayAction timers: onFixed,
 * onFixedOver, onActionOver, then spoonDragCallfunc, playSpoonAnimation and onSpoonActionOver.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class MWaterBoard : MBoard {
	[Header("待选瓶子")]
	public Transform[] _topBottles;
	[Header("待选瓶盖")]
	public Transform[] _topBottleCaps;
	[Header("瓶子")]
	public Transform[] _bottles;
	[Header("瓶子图片")]
	public Transform[] _bottlesImage;
	[Header("瓶盖")]
	public Transform[] _bottleCaps;
	[Header("目标")]
	public Transform _target;
	[Header("目标大小")]
	public Vector2 _targetSize;
	[Header("勺子动画")]
	public Transform _spoonAnim;
	[Header("倒水点")]
	public Transform _dropPoint;
	[Header("勺子搅水点")]
	public Transform _spoonPoint;
	[Header("勺子抓取")]
	public MDragForPosObj _dragSpoon;
	[Header("水满动作")]
	public MAction _waterAction;
	[Header("颜色值")]
	public Color[] _waterColors;
	[Header("水")]
	public SpriteRenderer _penWater;
	[Header("勺子提示")]
	public MPrompt _promptSpoon;
	[Header("勺子提示位置")]
	public Vector2 _promptSpoonPos;
	

    public SkeletonAnimation[] _outterAnims;

	public MAction[] _waterParicleActions;
	public ParticleSystem[] _waterParticle;
	public MAction _bottleParticleAction;
	public ParticleSystem _bottleParticle;

	public AudioClip _dragWrongSound;
	public AudioClip _dragRightSound;
	public AudioClip _capJumpSound;
	public AudioClip _dropWaterPenSound;
	public AudioClip _waveWaterSound;
	public AudioClip _dropWaterSound;
	public AudioClip _successSound;

	public Image _resultWater;
	public Image _water_2;
	
	public ParticleSystem _resultSystem;
	public ParticleSystem _outerSystem1;
	public ParticleSystem _outerSystem2;

    private SkeletonAnimation[] _anims;
    private SkeletonAnimation _anim;

    /// <summary>
    /// _neededIndexs[i] is the bottle index shown in top slot i; _isFixeds[i] marks that slot as
    /// filled.
    /// </summary>
    private int[] _neededIndexs;
    private bool[] _isFixeds;

    private MDragForPosObj[] _dragForPoss;
	
	private int _fixedCount;

	/// <summary>
	/// Bottle index of the most recent correct drop, read later by the timed callbacks.
	/// </summary>
	private int _index;

    public override void initOnCreate()
    {
        _anims = this._spoonAnim.GetComponentsInChildren<SkeletonAnimation>();

        _dragForPoss = new MDragForPosObj[_dragObjs.Length];

        _neededIndexs = new int[_topBottles.Length];
        _isFixeds = new bool[_topBottles.Length];

        for (int i = 0; i < _dragObjs.Length; i++)
        {
            // Every entry of _dragObjs must be an MDragForPosObj. _toolId i is the bottle index
            // the drag callbacks pass back, so _bottles, _bottlesImage, _waterColors and
            // _waterParicleActions must share this order.
            _dragForPoss[i] = (MDragForPosObj)_dragObjs[i];

            _dragForPoss[i]._target = _target;
            _dragForPoss[i]._targetSize = _targetSize;
            _dragForPoss[i]._toolId = i;
            _dragForPoss[i]._dragToPosCallfunc = onFixed;

            _dragForPoss[i]._dragAction._startCallFunc = _prompt.stopPrompt;

            // While dragging, the bottle image is hidden and the parent of _bottles[i] is shown;
            // the release action built below reverses both scales.
            MGroupAction _overAction = _dragForPoss[i].gameObject.AddComponent<MGroupAction>();
            _overAction._ak_kind = new MGroupAction.ActionKind[2];
            _overAction._ak_kind[0] = MGroupAction.ActionKind.AK_scaleInstant;
            _overAction._ak_kind[1] = MGroupAction.ActionKind.AK_scaleInstant;
            _overAction._ak_transform = new Transform[2];
            _overAction._ak_transform[0] = _bottlesImage[i];
            _overAction._ak_transform[1] = _bottles[i].parent;
            _overAction._ak_runTimeDelay = new float[2];
            _overAction._ak_runTimeDelay[0] = 0f;
            _overAction._ak_runTimeDelay[1] = 0f;
            _overAction._ak_vec2Para = new Vector2[2];
            _overAction._ak_vec2Para[0] = Vector2.zero;
            _overAction._ak_vec2Para[1] = Vector2.one;
            _dragForPoss[i]._dragAction._sameTimeAction = _overAction;

            MGroupAction _backAction = _dragForPoss[i].gameObject.AddComponent<MGroupAction>();
            _backAction._ak_kind = new MGroupAction.ActionKind[2];
            _backAction._ak_kind[0] = MGroupAction.ActionKind.AK_scaleInstant;
            _backAction._ak_kind[1] = MGroupAction.ActionKind.AK_scaleInstant;
            _backAction._ak_transform = new Transform[2];
            _backAction._ak_transform[0] = _bottlesImage[i];
            _backAction._ak_transform[1] = _bottles[i].parent;
            _backAction._ak_runTimeDelay = new float[2];
            _backAction._ak_runTimeDelay[0] = 0f;
            _backAction._ak_runTimeDelay[1] = 0f;
            _backAction._ak_vec2Para = new Vector2[2];
            _backAction._ak_vec2Para[0] = Vector2.one;
            _backAction._ak_vec2Para[1] = Vector2.zero;
            _dragForPoss[i]._releaseAction._nextAction = _backAction;
            _dragForPoss[i]._dragAction._UISound = _capJumpSound;
        }

        _dragSpoon._dragToPosCallfunc = spoonDragCallfunc;
        _dragSpoon._dragCallfunc = (int index) =>
        {
            _promptSpoon.stopPrompt();
        };

        // Wires the eight particle actions one to one, so both arrays need at least eight entries.
        _waterParicleActions[0]._startCallFunc = _waterParticle[0].Play;
        _waterParicleActions[0]._overCallFunc = _waterParticle[0].Stop;
        _waterParicleActions[1]._startCallFunc = _waterParticle[1].Play;
        _waterParicleActions[1]._overCallFunc = _waterParticle[1].Stop;
        _waterParicleActions[2]._startCallFunc = _waterParticle[2].Play;
        _waterParicleActions[2]._overCallFunc = _waterParticle[2].Stop;
        _waterParicleActions[3]._startCallFunc = _waterParticle[3].Play;
        _waterParicleActions[3]._overCallFunc = _waterParticle[3].Stop;
        _waterParicleActions[4]._startCallFunc = _waterParticle[4].Play;
        _waterParicleActions[4]._overCallFunc = _waterParticle[4].Stop;
        _waterParicleActions[5]._startCallFunc = _waterParticle[5].Play;
        _waterParicleActions[5]._overCallFunc = _waterParticle[5].Stop;
        _waterParicleActions[6]._startCallFunc = _waterParticle[6].Play;
        _waterParicleActions[6]._overCallFunc = _waterParticle[6].Stop;
        _waterParicleActions[7]._startCallFunc = _waterParticle[7].Play;
        _waterParicleActions[7]._overCallFunc = _waterParticle[7].Stop;

        this._bottleParticleAction._startCallFunc = this._bottleParticle.Play;
        this._bottleParticleAction._overCallFunc = this._bottleParticle.Stop;
    }

    protected override void onOpened()
    {
        // The prompt starts at the first needed bottle, and its move distance is the offset from
        // there to the target.
        _promptPos = new Vector2(_bottles[_neededIndexs[0]].transform.position.x, _bottles[_neededIndexs[0]].transform.position.y);

        _prompt._moveDiss[0] = new Vector2(_target.position.x, _target.position.y) - _promptPos;
        _prompt.initAction();
        _prompt.setPos(this._promptPos);
        _prompt.playPrompt();
    }
    protected override void onClose()
    {
        _prompt.stopPrompt();
        _promptSpoon.stopPrompt();
    }

    /// <summary>
    /// The spoon's drop callback: locks the spoon and slides it to _spoonPoint over 0.5 s before
    /// stirring starts.
    /// </summary>
    private void spoonDragCallfunc(int index)
    {
        _dragSpoon.setDragDisable();
        _dragSpoon.setIsWraped(false);

        MSimpleMoveTo _move = _dragSpoon.gameObject.AddComponent<MSimpleMoveTo>();
        _move.setAutoDestory(true);
        _move._duringTime = 0.5f;
        _move._transform = _dragSpoon.transform;
        _move._targetPosition = new Vector2(_spoonPoint.position.x,_spoonPoint.position.y);
        _move._overCallFunc = playSpoonAnimation;
        _move.runAction();
    }

    /// <summary>
    /// Called when a dragged bottle reaches the target. Only the first unfilled slot that asks for
    /// this bottle index counts. A bottle that is not needed, or whose slot is already filled,
    /// falls through the loop with no effect.
    /// </summary>
    private void onFixed(int index)
    {
        for (int i = 0; i < _isFixeds.Length; i++)
        {
            if (_neededIndexs[i] == index && _isFixeds[i] == false)
            {
                // After a correct drop, the first three needed bottles lose their drag sound.
                for (int j = 0; j < 3; j++)
                {
                    _dragObjs[_neededIndexs[j]]._dragAction._musicSound = null;
                }
                _dragForPoss[index].setDragDisable();
                _dragForPoss[index].setIsWraped(false);
                _isFixeds[i] = true;
                _fixedCount++;

                _index = index;

                // The board stays disabled until onActionOver or onSpoonMoveOver enables it again.
                setBoraderDisable();

                MSimpleMoveTo _move = _dragForPoss[index].gameObject.AddComponent<MSimpleMoveTo>();
                _move.setAutoDestory(true);
                _move._transform = _dragForPoss[index].transform;
                _move._duringTime = 0.5f;
                _move._targetPosition = new Vector2(_dropPoint.position.x, _dropPoint.position.y);
                _move._overCallFunc = onFixedOver;
                _move.runAction();

                //水上去
                MColorSimpleAction _colorAction = _penWater.gameObject.AddComponent<MColorSimpleAction>();
                _colorAction._duringTime = 1.5f;
                _colorAction._transform = _penWater.transform;
                _colorAction.setAutoDestory(true);
                _colorAction._alphaTarget = _waterColors[index].a;
                _colorAction._colorTarget = new Vector3(_waterColors[index].r, _waterColors[index].g, _waterColors[index].b);
                // The result images and particle colors take the bottle's color at full alpha at
                // once. The pen water reaches the color's own alpha only through the delayed color
                // action.
                _resultWater.color = new Color(_waterColors[index].r, _waterColors[index].g, _waterColors[index].b, 1);
                _water_2.color = new Color(_waterColors[index].r, _waterColors[index].g, _waterColors[index].b, 1);

                _resultSystem.startColor = new Color(_waterColors[index].r, _waterColors[index].g, _waterColors[index].b, 1);
                _outerSystem1.startColor = new Color(_waterColors[index].r, _waterColors[index].g, _waterColors[index].b, 1);
                _outerSystem2.startColor = new Color(_waterColors[index].r, _waterColors[index].g, _waterColors[index].b, 1);

                // Replaces scene manager spine slot 0 with entry 1 + _index and hides the old one;
                // this writes into the manager's shared array.
                SkeletonAnimation[] temp = Camera.main.GetComponent<MSenceManager>()._spineAnims;
                temp[0].transform.localScale = Vector3.zero;
                temp[0] = temp[1 + _index];
                temp[0].transform.localScale = Vector3.one;

                // On the last needed bottle, its outer animation is set to its start and paused
                // with timeScale 0.
                if (_neededIndexs.Length == _fixedCount)
                {
                    _outterAnims[_index].state.SetAnimation(0, "animation", false);
                    _outterAnims[_index].timeScale = 0;
                }

                // Timeline from the drop: the move to _dropPoint takes 0.5 s. At 2 s the slot
                // images dim to half alpha and the 1.5 s color change starts, so the pen is fully
                // colored about 3.5 s in.
                MDelayAction _delay = _penWater.gameObject.AddComponent<MDelayAction>();
                _delay._duringTime = 2f;
                _delay._nextAction = _colorAction;
                _delay.setAutoDestory(true);

                // Copy of the slot index for the delayed callback.
                int temp_i = i;
                _delay._overCallFunc = () =>
                {
                    Image _image = _topBottles[temp_i].GetComponent<Image>();
                    Image _image2 = _topBottleCaps[temp_i].GetComponent<Image>();
                    _image.color = new Color(1, 1, 1, 0.5f);
                    _image2.color = new Color(1, 1, 1, 0.5f);
                };
                _delay.runAction();
                _waterParicleActions[index].runAction();
                break;
            }
        }
    }

    private void onFixedOver()
    {
        // Pour timeline from arrival at _dropPoint: the bottle's spine animation starts at once,
        // the pour sound plays at 1 s, and onActionOver runs at 2 s.
        SkeletonAnimation _spineAnim = _dragForPoss[_index].GetComponentInChildren<SkeletonAnimation>();
        _spineAnim.enabled = true;
        _spineAnim.state.SetAnimation(0, "animation", false);
        _spineAnim.timeScale = 1;
        
        MDelayAction _delay = gameObject.AddComponent<MDelayAction>();
        _delay._duringTime = 2f;
        _delay.setAutoDestory(true);
        _delay._overCallFunc = onActionOver;
        _delay.runAction();

        MDelayAction _delay2 = gameObject.AddComponent<MDelayAction>();
        _delay2._duringTime = 1f;
        _delay2.setAutoDestory(true);
        _delay2._overCallFunc = () =>
        {
            this._audioPlayer.PlayOneShot(this._dropWaterPenSound);
        };
        _delay2.runAction();
    }

    private void onActionOver()
    {
        // When all bottles are placed, this shows the spoon animation that matches the last
        // bottle, frozen at its first frame, slides the spoon in and makes it draggable. Otherwise
        // the board opens up for the next bottle and this bottle goes back without becoming
        // draggable again.
        if (_fixedCount == _neededIndexs.Length)
        {
            if (_anim != null)
            {
                _anim.transform.localScale = Vector3.zero;
            }
            // _anim persists between calls, so the previous spoon animation is hidden before the
            // new one is picked.
            _anim = _anims[_index];
            _anim.transform.localScale = Vector3.one * 100;
            _anim.state.SetAnimation(0, "animation", false);
            _anim.timeScale = 0;

            MSpringMoveBy _spring = _spoonAnim.gameObject.AddComponent<MSpringMoveBy>();
            _spring._duringTime = 0.5f;
            _spring._targetDis = new Vector2(5, 0);
            _spring._springDis = new Vector2(6, 0);
            _spring._transform = _spoonAnim.transform;
            _spring.setAutoDestory(true);
            _spring.runAction();

            _dragForPoss[_index].goBackAndEnable();

            _spring._overCallFunc = onSpoonMoveOver;

            _dragSpoon.setDragEnable();
            _dragSpoon.transform.localScale = Vector3.one;
        }
        else
        {
            setBoraderEnable();
            _dragForPoss[_index].goBackAndDisable();
        }
    }

    private void onSpoonMoveOver()
    {
        _spoonAnim.GetComponent<MDragForPosObj>().reset();
        setBoraderEnable();
        _promptSpoon.setPos(this._promptSpoonPos);
        _promptSpoon.playPrompt();
    }

    /// <summary>
    /// Timeline from the spoon's arrival at _spoonPoint: the stirring animation and bottle
    /// particles start at 0 s, the wave sound plays at 0.5 s and the drop sound at 2.5 s. At 3 s
    /// both _waterAction and onSpoonActionOver run, and the latter reports _boardId to
    /// _boardCallfunc.
    /// </summary>
    private void playSpoonAnimation()
    {
        _anim.state.SetAnimation(0, "animation", false);
        _anim.timeScale = 1;

        MDelayAction _delay = base.gameObject.AddComponent<MDelayAction>();
        _delay._duringTime = 3f;
        _delay._overCallFunc = _waterAction.runAction;
        _delay.setAutoDestory(true);
        _delay.runAction();

        MDelayAction _delay2 = base.gameObject.AddComponent<MDelayAction>();
        _delay2._duringTime = 3f;
        _delay2.setAutoDestory(true);
        _delay2._overCallFunc = onSpoonActionOver;
        _delay2.runAction();



        MDelayAction _delay3 = base.gameObject.AddComponent<MDelayAction>();
        _delay3._duringTime = 0.5f;
        _delay3.setAutoDestory(true);
        _delay3._overCallFunc = () =>
        {
            this._audioPlayer.PlayOneShot(this._waveWaterSound);
        };
        _delay3.runAction();

        this._bottleParticleAction.runAction();

        MDelayAction _delay4 = base.gameObject.AddComponent<MDelayAction>();
        _delay4._duringTime = 2.5f;
        _delay4.setAutoDestory(true);
        _delay4._overCallFunc = () =>
        {
            this._audioPlayer.PlayOneShot(this._dropWaterSound);
        };
        _delay4.runAction();
    }

    private void onSpoonActionOver()
    {
        _dragSpoon.resetParent();
        _boardCallfunc(_boardId);
    }

    /// <summary>
    /// Clears progress and picks new bottles; onOpened reads _neededIndexs[0], which resetBottle
    /// fills.
    /// </summary>
    public override void onOpen()
    {
        _isSuccessed = false;

        _fixedCount = 0;

        for (int i = 0; i < _isFixeds.Length; i++)
        {
            _isFixeds[i] = false;
        }
        resetBottle();
    }

    public void resetBottle()
    {
        _penWater.color = Color.white;
        _dragSpoon.transform.localScale = Vector3.zero;

        for (int i = 0; i < _dragObjs.Length; i++)
        {
            _dragObjs[i]._dragAction._musicSound = _dragWrongSound;
        }
        // Draws distinct bottle indices by retrying any index already used by an earlier slot.
        // _bottles therefore needs at least as many entries as _topBottles, or the loop never
        // ends. Each needed bottle gets the right drag sound, and all others keep the wrong one
        // set above.
        for (int i = 0; i < _topBottles.Length; i++)
        {
            int temp;
            bool flag;
            do
            {
                temp = UnityEngine.Random.Range(0, _bottles.Length);
                flag = false;
                for (int j = 0; j < i; j++)
                {
                    if (temp == _neededIndexs[j])
                    {
                        flag = true;
                        break;
                    }
                }
            } while (flag);

            _neededIndexs[i] = temp;

            Image _image = _topBottles[i].GetComponent<Image>();
            // Top slot i shows the sprites of bottle temp and its cap at full alpha, undoing the
            // dimming applied in onFixed.
            _image.sprite = _bottlesImage[temp].GetComponent<Image>().sprite;
            Image _image2 = _topBottleCaps[i].GetComponent<Image>();
            _image2.sprite = _bottleCaps[temp].GetComponent<Image>().sprite;
            _image.color = new Color(1, 1, 1, 1);
            _image2.color = new Color(1, 1, 1, 1);

            _dragObjs[temp]._dragAction._musicSound = _dragRightSound;
        }
    }
	
	private void ch(int index){
		_promptSpoon.stopPrompt();
	}
}
