/*
 * Runs a board where the top slots show a random set of bottles, which the player must drag onto
 * one target. Each correct drop dims that slot and tints the pen water to the bottle's colour.
 * After all needed bottles are placed, a spoon enters, and dragging it in starts a timed pour
 * sequence that ends by closing the board. `_neededIndexs`, `_isFixeds` and `_fixedCount` are
 * shared by the callbacks. `initOnCreate` must run before `onOpen`, which re-randomizes the picks,
 * and `onOpened` reads the first pick.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class MWaterPicBoard : MBoard
{
	[Header("待选瓶子")]
	public Image[] _topBottles;
	[Header("待选瓶盖")]
	public Image[] _topBottleCaps;
	[Header("瓶子")]
	public MDragForPosObj[] _dragBottles;
	[Header("瓶盖")]
	public Image[] _bottleCaps;
	[Header("目标")]
	public Transform _target;
	[Header("目标大小")]
	public Vector2 _targetSize;
	[Header("瓶子动画")]
	public MAction[] _bottleActions;
	[Header("勺子动画")]
	public SkeletonAnimation[] _spoonAnims;
	[Header("勺子进入")]
	public MAction _spoonEnter;
	[Header("勺子抓取")]
	public MDragForPosObj _dragSpoon;
	[Header("勺子提示")]
	public MPrompt _promptSpoon;
	[Header("勺子提示位置")]
	public Vector2 _promptSpoonPos;
	[Header("倒水点")]
	public Transform _dropPoint;
	[Header("瓶子动作")]
	public MAction _actionBottle;
	[Header("颜色值")]
	public Color[] _waterColors;
	[Header("水")]
	public SpriteRenderer _penWater;
	public MAction[] _waterParicleActions;
	public Image _water_1;
	public Image _water_2;
	public Image _water_3;
	public ParticleSystem _resultPaticle;
	public ParticleSystem _particle;
	public ParticleSystem[] _waterParticle;
	public ParticleSystem _bottleParticles;

	public AudioClip _dragWrongSound;
	public AudioClip _dragRightSound;
	public AudioClip _capJumpSound;
	public AudioClip _dropWaterPenSound;
	public AudioClip _waveWaterSound;
	public AudioClip _dropWaterSound;
	public AudioClip _successSound;

	private SkeletonAnimation _spoonAnim;
	
	/// <summary>
	/// Holds one entry per top slot: the index into `_dragBottles` shown there. `resetBottle` keeps
	/// the entries distinct.
	/// </summary>
	private int[] _neededIndexs;
	private bool[] _isFixeds;
	private int _fixedCount;

	public override void initOnCreate()
	{
		// Every bottle shares one target. Each bottle's `_toolId` is its array index, so
		// `_fixedCallFunc` receives that index.
		for (int i = 0; i < _dragBottles.Length; ++i)
		{
			_dragBottles[i]._target = _target;
			_dragBottles[i]._targetSize = _targetSize;
			_dragBottles[i]._toolId = i;
			_dragBottles[i]._dragToPosCallfunc = _fixedCallFunc;
			// The bottle prompt stops as soon as any bottle drag starts.
			_dragBottles[i]._dragAction._startCallFunc = this._prompt.stopPrompt;
			_dragBottles[i]._dragAction._UISound = _capJumpSound;
		}
		
		_isFixeds = new bool[_topBottles.Length];
		_neededIndexs = new int[_topBottles.Length];

		_dragSpoon._dragToPosCallfunc = spoonFixedCallFunc;

		// When the spoon has finished entering, it is reset and made draggable, and its own prompt
		// starts.
		_spoonEnter._overCallFunc = delegate() {
			_dragSpoon.reset();
			_dragSpoon.setDragEnable();
			
			_promptSpoon.setPos(_promptSpoonPos);
			_promptSpoon.playPrompt();
		};

		_dragSpoon._dragCallfunc = delegate(int index)
		{
			_promptSpoon.stopPrompt();
		};

		// Each of the eight water-particle actions follows the same pattern. On start it plays the
		// matching particle system and, after 1.3 s, plays the drop sound. On finish it stops that
		// particle system. Both arrays therefore need at least eight entries.
		_waterParicleActions[0]._startCallFunc = delegate 
		{
			_waterParticle[0].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_waterParicleActions[0]._overCallFunc = _waterParticle[0].Stop;
		_waterParicleActions[1]._startCallFunc = delegate
		{
			_waterParticle[1].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_waterParicleActions[1]._overCallFunc = _waterParticle[1].Stop;
		_waterParicleActions[2]._startCallFunc = delegate
		{
			_waterParticle[2].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();

		};
		_waterParicleActions[2]._overCallFunc = _waterParticle[2].Stop;
		_waterParicleActions[3]._startCallFunc = delegate
		{
			_waterParticle[3].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_waterParicleActions[3]._overCallFunc = _waterParticle[3].Stop;
		_waterParicleActions[4]._startCallFunc = delegate
		{
			_waterParticle[4].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_waterParicleActions[4]._overCallFunc = _waterParticle[4].Stop;
		_waterParicleActions[5]._startCallFunc = delegate
		{
			_waterParticle[5].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_waterParicleActions[5]._overCallFunc = _waterParticle[5].Stop;
		_waterParicleActions[6]._startCallFunc = delegate
		{
			_waterParticle[6].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_waterParicleActions[6]._overCallFunc = _waterParticle[6].Stop;
		_waterParicleActions[7]._startCallFunc = delegate
		{
			_waterParticle[7].Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.3f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterPenSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_waterParicleActions[7]._overCallFunc = _waterParticle[7].Stop;

		// The pour action plays the bottle particles, plays the drop sound after 1.5 s, and stops
		// the particles when it finishes.
		_actionBottle._startCallFunc = delegate {
			_bottleParticles.Play();
			var action = _penWater.gameObject.AddComponent<MDelayAction>();
			action._duringTime = 1.5f;
			action._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_dropWaterSound);
			};
			action.setAutoDestory(true);
			action.runAction();
		};
		_actionBottle._overCallFunc = _bottleParticles.Stop;
	}

	/// <summary>
	/// `index` is the dropped bottle's `_toolId`. Only the first unfixed slot wanting that bottle
	/// is fixed, so a bottle that is not needed, or is already counted, does nothing. Example: with
	/// needed {2,0,3}, dropping bottle 0 fixes slot 1 and sets `_fixedCount` to 1.
	/// </summary>
	void _fixedCallFunc(int index)
	{
		for (int i = 0; i < _neededIndexs.Length; ++i)
		{
			if (!_isFixeds[i] && _neededIndexs[i] == index)
			{
				_fixedCount++;
				_isFixeds[i] = true;
				// The board stays disabled while the bottle animates. The bottle action's finish
				// callback enables it again.
				setBoraderDisable();
				_bottleActions[index].runAction();

				// This colour action is not run here. `action2` chains to it after its 2 s delay.
				var action = _penWater.gameObject.AddComponent<MColorSimpleAction>();
				action._duringTime = 1.5f;
				action._transform = _penWater.transform;
				action.setAutoDestory(true);
				action._alphaTarget = _waterColors[_neededIndexs[i]].a;
				action._colorTarget = new Vector3(_waterColors[_neededIndexs[i]].r, _waterColors[_neededIndexs[i]].g, _waterColors[_neededIndexs[i]].b);

				// On the third counted bottle, that bottle's colour also sets the result particles
				// and the three water images. `_water_2` gets alpha 0 and `_water_3` gets alpha 1.
				if (_fixedCount == 3)
				{
					_bottleParticles.startColor = _waterColors[_neededIndexs[i]];
					_water_1.color = _waterColors[_neededIndexs[i]];
					_water_2.color = new Color(_waterColors[_neededIndexs[i]].r, _waterColors[_neededIndexs[i]].g, _waterColors[_neededIndexs[i]].b, 0);
					_water_3.color = new Color(_waterColors[_neededIndexs[i]].r, _waterColors[_neededIndexs[i]].g, _waterColors[_neededIndexs[i]].b, 1);
					_resultPaticle.startColor = _waterColors[_neededIndexs[i]];
				}

				var action2 = _penWater.gameObject.AddComponent<MDelayAction>();
				action2._duringTime = 2f;
				action2._nextAction = action;
				action2.setAutoDestory(true);

				// The `break` below leaves `i` at the matched slot, so this closure dims the slot
				// that was just filled.
				action2._overCallFunc = delegate
				{
					_topBottles[i].color = new Color(1f, 1f, 1f, 0.5f);
					_topBottleCaps[i].color = new Color(1f, 1f, 1f, 0.5f);
				};
				action2.runAction();

				// This callback is reassigned on every fix, and it returns the bottle to its
				// place. After the last needed bottle, the spoon enters. That bottle's spoon
				// animation is then shown at scale 100, frozen on its first frame by `timeScale`
				// 0, and any earlier spoon animation is hidden.
				_bottleActions[index]._overCallFunc = delegate
				{
					_dragBottles[index].goBackAndEnable();
					if (_fixedCount >= _neededIndexs.Length)
					{
						_spoonEnter.runAction();

						_dragSpoon.transform.localScale = Vector3.one;
						if (_spoonAnim != null)
						{
							_spoonAnim.transform.localScale = Vector3.zero;
						}
						_spoonAnim = _spoonAnims[index];
						_spoonAnim.transform.localScale = Vector3.one * 100;
						_spoonAnim.state.SetAnimation(0, "animation", false);
						_spoonAnim.timeScale = 0;
					}

					setBoraderEnable();
				};
				//去掉音效
				for (int j = 0; j < _neededIndexs.Length; ++j)
				{
					// After a correct drop, the needed bottles lose their drag sound. The other
					// bottles keep the wrong sound set in `resetBottle`.
					_dragBottles[_neededIndexs[j]]._dragAction._musicSound = null;
				}

				break;
			}
		}
	}

	/// <summary>
	/// Runs the spoon sequence. The spoon moves to the drop point in 0.3 s and then starts its
	/// animation. The wave sound follows 0.3 s later, the pour 1.8 s later, and the spoon returns
	/// after 5 s. Next come the success particle and sound, and the board closes 2 s after that.
	/// </summary>
	void spoonFixedCallFunc(int index)
	{
		setBoraderDisable();
		_dragSpoon.setDragDisable();

		var action = _dragSpoon.gameObject.AddComponent<MSimpleMoveTo>();
		action._duringTime = 0.3f;
		action._targetPosition = new Vector2(_dropPoint.position.x, _dropPoint.position.y);
		action.setAutoDestory(true);
		action._transform = _dragSpoon.transform;
		action._overCallFunc = delegate {
			// `_spoonAnim` is set when the last bottle finishes, and the spoon becomes draggable
			// only after that.
			_spoonAnim.state.SetAnimation(0, "animation", false);
			_spoonAnim.timeScale = 1;
			var action2 = _dragSpoon.gameObject.AddComponent<MDelayAction>();
			action2._duringTime = 5;
			action2._overCallFunc = _dragSpoon.goBackAndDisable;
			action2.setAutoDestory(true);
			// `_nextAction` starts the pour action when this 1.8 s delay ends.
			MDelayAction actionPour = _dragSpoon.gameObject.AddComponent<MDelayAction>();
			actionPour._duringTime = 1.8f;
			actionPour._nextAction = _actionBottle;
			actionPour.setAutoDestory(true);
			actionPour.runAction();

			var action3 = _dragSpoon.gameObject.AddComponent<MDelayAction>();
			action3._duringTime = 0.3f;
			action3._overCallFunc = delegate
			{
				_audioPlayer.PlayOneShot(_waveWaterSound);
			};
			action3.setAutoDestory(true);
			action3.runAction();

			// This callback is set before `action2.runAction()` below, so it is in place when the
			// 5 s delay ends.
			action2._overCallFunc = delegate {
				if (_particle)
				{
					var rotateAction = _particle.gameObject.AddComponent<MRotateSimpleAction>();
					rotateAction._duringTime = 1f;
					rotateAction._transform = _particle.transform;
					rotateAction._targetRotate = 50f;
					rotateAction._overCallFunc = delegate
					{
						// Rotates back by the current local z angle, which returns the particle to
						// a zero z rotation after its 50-degree turn.
						_particle.transform.Rotate(new Vector3(0, 0, -_particle.transform.localRotation.eulerAngles.z));
					};
					rotateAction.setAutoDestory(true);
					rotateAction.runAction();

					_particle.transform.position = Vector3.zero;
					_particle.Play();
					_audioPlayer.PlayOneShot(_successSound);
				}
				
				var action4 = _dragSpoon.gameObject.AddComponent<MDelayAction>();
				action4._duringTime = 2;
				action4._overCallFunc = delegate
				{
					// The board is marked successful before the board callback runs and the board
					// closes.
					setSuccessed();
					_boardCallfunc(_boardId);
					_dragSpoon.resetParent();
					closeBoard();
				};
				action4.setAutoDestory(true);
				action4.runAction();
			};
			
			action2.runAction();
			
		};
		action.runAction();
	}

    /// <summary>
    /// Clears progress and re-randomizes the picks. This relies on the `_isFixeds` array that
    /// `initOnCreate` created.
    /// </summary>
    public override void onOpen()
    {
		_isSuccessed = false;
		_closeAction._overCallFunc = onCloseFinished;
		_fixedCount = 0;
		for (int i = 0; i < _isFixeds.Length; ++i)
		{
			_isFixeds[i] = false;
		}
		resetBottle();
		// Restores the pen water to opaque white before any bottle tints it.
		_penWater.color = new Color(1, 1, 1, 1);
    }

	protected override void onOpened()
	{
		// The prompt starts at the first needed bottle, and its move distance points from there to
		// the target.
		_promptPos = new Vector2(_dragBottles[_neededIndexs[0]].transform.position.x, _dragBottles[_neededIndexs[0]].transform.position.y);
		_prompt._moveDiss[0] = new Vector2(_target.position.x, _target.position.y) - _promptPos;
		_prompt.initAction();
		_prompt.setPos(_promptPos);
		_prompt.playPrompt();
	}
	protected override void onClose()
	{
		_prompt.stopPrompt();
		_promptSpoon.stopPrompt();
	}

	/// <summary>
	/// Every bottle first gets the wrong drag sound. Each randomly picked bottle then gets the
	/// right sound.
	/// </summary>
	public void resetBottle()
	{
		for (int j = 0; j < _dragBottles.Length; ++j)
		{
			_dragBottles[j]._dragAction._musicSound = _dragWrongSound;
		}

		for (int i = 0; i < _topBottles.Length; ++i)
		{
			//重置纱网透明
			_topBottles[i].color = new Color(1, 1, 1, 1);
			_topBottleCaps[i].color = new Color(1, 1, 1, 1);
			// Example: with 5 bottles and 3 slots, slot 2 keeps drawing until the index matches
			// neither of the first two picks.
			int index;
			bool isRepeat;
			do
			{
				// The do/while rejects only repeats. The rejection loop ends only while free indices
				// remain.
				index = Random.Range(0, _dragBottles.Length);
				isRepeat = false;
				for (int j = 0; j < i; ++j)
				{
					if (index == _neededIndexs[j])
					{
						isRepeat = true;
						break;
					}
				}
				
			}
			while (isRepeat);
			_neededIndexs[i] = index;
			//设置声音也随机
			_dragBottles[index]._dragAction._musicSound = _dragRightSound;
			// Each top slot copies the sprite and size of the chosen bottle and its cap.
			_topBottles[i].sprite = _dragBottles[index].GetComponent<Image>().sprite;
			_topBottleCaps[i].sprite = _bottleCaps[index].GetComponent<Image>().sprite;

			var rt1 = _topBottleCaps[i].GetComponent<RectTransform>();
			var rt2 = _topBottles[i].GetComponent<RectTransform>();

			var rt3 = _bottleCaps[index].GetComponent<RectTransform>();
			var rt4 = _dragBottles[index].GetComponent<RectTransform>();

			rt1.sizeDelta = rt3.sizeDelta;
			rt2.sizeDelta = rt4.sizeDelta;

			// A zero scale hides the spoon until the last bottle brings it in.
			_dragSpoon.transform.localScale = Vector3.zero;
		}
	}
}
