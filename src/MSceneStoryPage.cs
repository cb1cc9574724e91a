/*
 * Plays a timed three-part story and then loads the map. Update advances a step counter whenever
 * the time since the last step passes that step's threshold. Each step shows or hides parts by
 * setting their scale, starts Spine animations, or plays a sound clip. The skip button shares the
 * counter and timer with Update and jumps straight to the first step of the next part, or leaves
 * the story from the last part.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class MSceneStoryPage : MSenceManager
{

	/// <summary>
	/// Index 0 is the opening "car" animation, 1 and 2 belong to the second and third parts, 3
	/// plays "blood", and 4 plays "women".
	/// </summary>
	public SkeletonAnimation[] _anims;
	/// <summary>
	/// These are the three story panels, shown one at a time by scaling each to one or to zero.
	/// </summary>
	public Transform[] _cases;

	public EllipsoidParticleEmitter _emitter;

	/// <summary>
	/// Seconds since the last step; every step resets it to zero.
	/// </summary>
	private float _playTime;
	/// <summary>
	/// Step counter: 0–8 is part one, 9–12 part two, and 13 and above part three. The skip switch
	/// below uses the same ranges.
	/// </summary>
	private int index = 0;
	/// <summary>
	/// Set to false once the map load starts, so Update does nothing after that.
	/// </summary>
	private bool _isUpdate = true;

	protected override void init ()
	{
		ModuleManager.Instance.EnterModule("comb1.0_noncore_storypicture",false);

		_anims[0].state.SetAnimation(0,"car",false);
		_anims[0].state.TimeScale = 1.0f;

		_UIActions[0].runAction();

		_audioPlayer.PlayOneShot(this._sounds[3]);
		// Stops the current clip first, so skipping never leaves narration playing over the next
		// part.
		this._btns[0].onClick.AddListener(()=>{
			_audioPlayer.Stop();
			switch(index)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					// Lands on step 9 with a fresh timer, so skip comes back and sound 1 starts
					// after one plus one seconds. Unlike the timed step at index 8, this plays the
					// animation once instead of looping it.
					_playTime = 0.0f;
					index = 9;
					this._cases[0].transform.localScale = Vector3.zero;
					this._cases[1].transform.localScale = Vector3.one;
					_anims[1].state.SetAnimation(0,"animation",false);
					_anims[1].state.TimeScale = 1.0f;

					this._objs[1].transform.localScale = Vector3.zero;
					this._objs[2].transform.localScale = Vector3.zero;
					setSkipButton(false);
					break;
				case 9:
				case 10:
				case 11:
				case 12:
					index = 13;
					_playTime = 0.0f;
					this._cases[1].transform.localScale = Vector3.zero;
					this._cases[2].transform.localScale = Vector3.one;
					_anims[2].state.SetAnimation(0,"animation",false);
					_anims[2].state.TimeScale = 1.0f;
					setSkipButton(false);
					break;
				// Any index of 13 or more means the last part is playing, so skipping ends the
				// story.
				default:
					setSceneDisable();
					this._finishNode.playLoadding("map");
					_audioPlayer.Stop();
					_isUpdate = false;
					break;
			
			}
		});
	}

	/// <summary>
	/// At most one step fires per frame, because each branch checks both its own index and its own
	/// threshold. With the thresholds below, part one takes about 17.6 seconds
	/// (0.3+1+0.3+0.3+4+0.5+0.2+5+6), part two about 23, and part three about 24.
	/// </summary>
	void Update()
	{
		if(!_isUpdate)
		{
			return;
		}
		_playTime += Time.deltaTime;
		if(_playTime >= 0.3f && index == 0)
		{
			_playTime = 0;
			index ++;
			// Freezes and hides the car animation. It then sets up "blood" from its setup pose but
			// paused with timeScale 0 until step 3 starts it.
			_anims[0].timeScale = 0.0f;
			_anims[0].transform.localScale = Vector3.zero;
			_anims[3].skeleton.SetToSetupPose();
			_anims[3].state.ClearTracks();
			_anims[3].state.SetAnimation(2,"blood",false);
			_anims[3].timeScale = 0.0f;
			_anims[3].transform.localScale = Vector3.one;

			// Builds a two-entry group action at runtime on the first panel: a move toward (0,-1)
			// and a scale to one. Both entries have no start delay and a float parameter of 1, and
			// the action removes itself when done.
			MGroupAction act = this._cases[0].gameObject.AddComponent<MGroupAction>();
			act._ak_kind = new MGroupAction.ActionKind[2];
			act._ak_kind[0] = MGroupAction.ActionKind.AK_posToSimple;
			act._ak_kind[1] = MGroupAction.ActionKind.AK_scaleSimple;

			act._ak_transform = new Transform[2];
			act._ak_transform[0] = _cases[0];
			act._ak_transform[1] = _cases[0];

			act._ak_runTimeDelay = new float[2];
			act._ak_runTimeDelay[0] = 0.0f;
			act._ak_runTimeDelay[1] = 0.0f;

			act._ak_fPara = new float[2];
			act._ak_fPara[0] = 1.0f;
			act._ak_fPara[1] = 1.0f;

			act._ak_vec2Para = new Vector2[2];
			act._ak_vec2Para[0] = new Vector2(0.0f,-1.0f);
			act._ak_vec2Para[1] = Vector2.one;

			act.setAutoDestory(true);
			act.runAction();
		}else if(_playTime > 1.0f && index == 1)
		{
			// One second after the move starts, this turns on every particle emitter under the
			// first panel.
			EllipsoidParticleEmitter[] emitters = _cases[0].gameObject.GetComponentsInChildren<EllipsoidParticleEmitter>();
			for(int i = 0;i< emitters.Length;++i)
			{
				emitters[i].enabled = true;
			}
			index ++;
			_playTime = 0.0f;
		}else if(_playTime > 0.3f && index == 2){

			index ++;
			_playTime = 0.0f;
		}else if(_playTime > 0.3f && index == 3){

			index ++;
			_playTime = 0.0f;
			// Starts the paused blood animation, shows _objs[1], and turns the skip button on
			// together with sound 0.
			_anims[3].timeScale = 1.0f;
			_objs[1].transform.localScale = Vector3.one;
			setSkipButton(true);

			_audioPlayer.PlayOneShot(this._sounds[0]);

		}else if(_playTime > 4.0f && index == 4){

			index ++;
			_playTime = 0.0f;

			_objs[1].transform.localScale = Vector3.zero;
			_objs[2].transform.localScale = Vector3.one;

		}else if(_playTime > 0.5f && index == 5){

			index ++;
			_playTime = 0.0f;

			// Hides the blood animation and starts "women" looping from its setup pose.
			_anims[3].timeScale = 0.0f;
			_anims[3].transform.localScale = Vector3.zero;
			_anims[4].transform.localScale = Vector3.one;
			_anims[4].skeleton.SetToSetupPose();
			_anims[4].state.ClearTracks();
			_anims[4].state.SetAnimation(3,"women",true);
			_anims[4].timeScale = 1.0f;
		}else if(_playTime > 0.2f && index == 6){

			index ++;
			_playTime = 0.0f;
		}else if(_playTime > 5.0f && index == 7){

			index ++;
			_playTime = 0.0f;
		}else if(_playTime > 6.0f && index == 8){

			index ++;
			_playTime = 0.0f;
			// Timed switch to part two. It matches the skip branch for indices 0–8, except that
			// here the animation loops.
			this._cases[0].transform.localScale = Vector3.zero;
			this._cases[1].transform.localScale = Vector3.one;
			_anims[1].state.SetAnimation(0,"animation",true);
			_anims[1].state.TimeScale = 1.0f;

			this._objs[1].transform.localScale = Vector3.zero;
			this._objs[2].transform.localScale = Vector3.zero;
			setSkipButton(false);
		}else if(_playTime > 1.0f && index == 9){

			index ++;
			_playTime = 0.0f;
			// One second into part two, this shows _objs[3] and turns skip back on. Sound 1
			// follows one second later.
			this._objs[3].transform.localScale = Vector3.one;
			setSkipButton(true);
		}else if(_playTime > 1.0f && index == 10){

			index ++;
			_playTime = 0.0f;

			_audioPlayer.PlayOneShot(this._sounds[1]);

		}else if(_playTime > 13.0f && index == 11){

			index ++;
			_playTime = 0.0f;

			this._objs[3].transform.localScale = Vector3.zero;
			this._objs[4].transform.localScale = Vector3.one;

		}else if(_playTime > 8.0f && index == 12){

			index ++;
			_playTime = 0.0f;

			this._cases[1].transform.localScale = Vector3.zero;
			this._cases[2].transform.localScale = Vector3.one;
			_anims[2].state.SetAnimation(0,"animation",true);
			_anims[2].state.TimeScale = 1.0f;
			setSkipButton(false);

		}else if(_playTime > 1.0f && index == 13){

			index ++;
			_playTime = 0.0f;
			this._objs[6].transform.localScale = Vector3.one;
			setSkipButton(true);
		}else if(_playTime > 1.0f && index == 14){

			index ++;
			_playTime = 0.0f;
			_audioPlayer.PlayOneShot(this._sounds[2]);

		}else if(_playTime > 12.0f && index == 15){

			index ++;
			_playTime = 0.0f;

			this._objs[6].transform.localScale = Vector3.zero;
			this._objs[7].transform.localScale = Vector3.one;

		}else if(_playTime > 10.0f && index == 16){

			// Index is not incremented here. Setting _isUpdate to false is what stops this branch
			// from firing again.
			this._finishNode.playLoadding("map");
			setSceneDisable();
			
			_isUpdate = false;
		}
	}

	/// <summary>
	/// The base class drag and board callbacks have nothing to do in this scene.
	/// </summary>
	protected override void dragStartCallfunc(int index){}
	protected override void dragCallfunc(int index){}
	protected override void desToryCallfunc(int index){}
	protected override void boardCallfunc(int index){}
	protected override void boardcloseCallfunc(int index){}

	/// <summary>
	/// When the button is off, its _objs[0] image is made fully transparent (alpha 0) instead of
	/// being hidden, and it turns opaque again when the button is on.
	/// </summary>
	private void setSkipButton(bool flag)
	{
		if(flag)
		{
			_btns[0].enabled = true;
			_objs[0].GetComponent<Image>().color = new Color(1,1,1,1);
		}else
		{
			_btns[0].enabled = false;
			_objs[0].GetComponent<Image>().color = new Color(1,1,1,0);
		}
	}
}
