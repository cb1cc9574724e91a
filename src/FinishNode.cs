/*
 * Plays a two-stage Spine transition and then loads the next scene. playLoadding stores the scene
 * name, starts the first animation, fades the camera's AudioController and plays a sound. Update
 * then counts time: after _spineTime1 it enlarges _menghei and starts the second animation. After
 * _spineTime2 more, it loads the stored scene. "homePage" skips all of this and loads at once.
 */
using UnityEngine;
using Spine.Unity;

public class FinishNode : MonoBehaviour {

	public SkeletonAnimation _bat_1;
	public SkeletonAnimation _bat_2;
	public float _scale = 1f;
	public float _spineTime1 = 3f;
	public float _spineTime2 = 3f;
	public Transform _menghei;
	public AudioSource _audioPlayer;
	public AudioClip _sound;
    private float _passedTimeSincePlay;
	private bool _isplay;
	private bool _isSpine2Played;
    private string _nextSceneName;

	public void playLoadding(string nextSceneName){

        // Names longer than 11 characters always take the animated path; only an exact "homePage"
        // takes the shortcut.
        if (nextSceneName.Length > 11)
        { }
        else if(nextSceneName == "homePage")
        {
            EnterScene(nextSceneName);
            return;
        }

        _nextSceneName = nextSceneName;

		_isplay = true;
		_bat_1.state.SetAnimation (0, "animation", false);
		_bat_1.timeScale = 1;

		AudioController audio = Camera.main.GetComponentInChildren<AudioController> ();
		if (audio != null) {
			audio.graduallyStop ();
		}

		_audioPlayer.PlayOneShot (_sound);
	}

	void Update(){
		if (_isplay) {
            _passedTimeSincePlay += Time.deltaTime;
			if (!_isSpine2Played) {
				if (_passedTimeSincePlay >= _spineTime1) {
					_menghei.localScale = Vector3.one * 100;
					_bat_2.transform.localScale = Vector3.one * _scale;
					_bat_2.state.SetAnimation(0, "9", false);
					_bat_2.timeScale = 1;
					_isSpine2Played = true;
                    // The timer restarts, so _spineTime2 counts from the second animation's start.
                    _passedTimeSincePlay = 0;
				}
			} else {
				if (_passedTimeSincePlay >= _spineTime2) {
                    Application.LoadLevel(_nextSceneName);
					// Clearing the flag stops LoadLevel from being called again on later frames.
					_isplay = false;
				}
			}
		}
	}

	private void EnterScene(string nextSceneName){
		//切场景 
		Application.LoadLevel (nextSceneName);
		_isplay = false;
	}

}
