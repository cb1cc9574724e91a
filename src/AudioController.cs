/*
 * Fades the AudioSource on this GameObject in and out over several frames, but only while the
 * shared static sound flag in MSenceManager is on. Start fetches the source and begins a fade-in.
 * graduallyPlay and graduallyStop choose the direction, and Update moves the volume each frame
 * until that fade finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AudioController : MonoBehaviour {

	private AudioSource _player;
	private bool _isGraduallyPlay;
	private bool _isGraduallyStop;

	public bool _isDelete = true;

	// Use this for initialization
	void Start () {
		_player = this.gameObject.GetComponent<AudioSource>();
		this.graduallyPlay();

		if(!_isDelete)
		{

			// With _isDelete false, this object stays alive when a new scene loads.
			DontDestroyOnLoad(this);
		}
	}
	
	// Update is called once per frame
	void Update () {

		if(MSenceManager._isPlaySound)
		{
			if(_isGraduallyPlay)
			{
				// Each second adds 0.2, so a rise from 0 to full volume takes about 5 seconds. The
				// fall below uses 0.15 per second, so going from 1 to 0 takes about 6.7 seconds.
				float value = Time.deltaTime * 0.2f + _player.volume;

				if(value < 1.0f)
				{
					if(_player != null){
						_player.volume = value;
					}
				}else
				{
					_player.volume = 1.0f;
					_isGraduallyPlay = false;
				}
			}else if(_isGraduallyStop)
			{
				float value = _player.volume - Time.deltaTime * 0.15f;
				if(value > 0.0f)
				{
					_player.volume = value;
				}else
				{
					_player.volume = 0.0f;
					_player.Stop();
					_isGraduallyStop = false;
				}
			}
		}
	}

	public void graduallyPlay()
	{
		if(MSenceManager._isPlaySound)
		{
			if(_player != null){
				_player.Play();
			}
			_isGraduallyPlay = true;
			_isGraduallyStop = false;
		}
	}

	public void graduallyStop()
	{
		if(MSenceManager._isPlaySound)
		{
			_isGraduallyStop = true;
			_isGraduallyPlay = false;
		}
	}
}
