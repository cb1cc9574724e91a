/*
 * Extends the drag-to-target behaviour so that landing on the target swaps in the next image from
 * a list, loaded from the streaming path onto a sprite renderer or UI image, with an optional
 * paired second image. A landing first counts towards _needCount. Only when that count is reached
 * does a swap happen: it runs the matching replace action, advances _picIndex and locks further
 * swaps through _canChange. After the last image the drag-to-position callback fires. Otherwise a
 * self-destroying delay re-enables swapping after _timePerChange seconds, and lifting the finger
 * cancels that delay and re-enables swapping at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MDragChangeSpriteMulti : MDragForPosObj
{
	/// <summary>
	/// Only one of _render or _image is written: loadTex uses _render when it is assigned and
	/// otherwise falls back to _image.
	/// </summary>
	[Header("需要替换的(二选一)")]
	public SpriteRenderer _render;
	public Image _image;

	/// <summary>
	/// Paths are appended to Info._streamPath, and the array length sets how many swaps happen
	/// before the tool counts as finished.
	/// </summary>
	[Header("用于替换的图片")]
	public string[] _picPaths;

	/// <summary>
	/// Indexed by the image index being swapped to; entries past the array's end are skipped, so
	/// this may be shorter than _picPaths.
	/// </summary>
	[Header("每次替换调用的动作")]
	public MAction[] _replaceActions;
    /// <summary>
    /// The second target is loaded from _picPaths2 at the same index as the first, so _picPaths2
    /// must be at least as long as _picPaths whenever _render2 or _image2 is set.
    /// </summary>
    [Header("需要替换的(二选一)")]
    public SpriteRenderer _render2;
    public Image _image2;
    [Header("用于替换的图片")]
    public string[] _picPaths2;
    [Header("粒子")]
    public ParticleSystem _particle;
    public ParticleSystem _fixedParticle;
    public AudioClip _successSound;
    /// <summary>
    /// Cleared after each swap and set back by nextChange or onFingerUp; while false, landings on
    /// the target are ignored.
    /// </summary>
    public bool _canChange = true;
	/// <summary>
	/// Index of the next image to apply; it equals _picPaths.Length once every swap is done.
	/// </summary>
	int _picIndex;

	public void resetIndex()
	{
		_picIndex = 0;
	}

	public int getCurPicIndex()
	{
		return _picIndex;
	}

	protected override void onFingerDown(Vector2 pos)
	{
		base.onFingerDown(pos);
		// While images remain the prompt is restarted; once all are used it is hidden, so no hint
		// shows on a finished tool.
		if (_picIndex < _picPaths.Length)
		{
			resetPrompt();
			showPrompt();
		}
		else {
			hidePrompt();
		}
	}

	IEnumerator loadTex()
	{
		if (_picIndex < _picPaths.Length)
		{
			// A coroutine runs synchronously up to its first yield, so this copy holds the index
			// at the moment of the swap. For example, the first swap loads _picPaths[0] even
			// though _picIndex is already 1 when the download returns.
			int index = _picIndex;
			WWW www = new WWW(Info._streamPath + _picPaths[index]);

			yield return www;

			if (www.isDone)
			{
				Texture2D t = www.textureNonReadable;
				if (_render != null)
				{
					// The sprite covers the whole texture with its pivot at the centre.
					_render.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);

                        // The second image is requested only after the first has loaded and been
                        // applied, so the two downloads run one after the other.
                        if (_render2 != null)
                        {
                            WWW www2 = new WWW(Info._streamPath + _picPaths2[index]);

                            yield return www2;

			if (www2.isDone)
			{
				Texture2D t2 = www2.textureNonReadable;
                               
                                    _render2.sprite = Sprite.Create(t2, new Rect(0, 0, t2.width, t2.height), Vector2.one * 0.5f);

                            }
                        }
				}
				else {
					_image.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);

					   if (_image2 != null)
                        {
                            WWW www2 = new WWW(Info._streamPath + _picPaths2[index]);

                            yield return www2;

			if (www2.isDone)
			{
				Texture2D t2 = www2.textureNonReadable;
                               
                                    _image2.sprite = Sprite.Create(t2, new Rect(0, 0, t2.width, t2.height), Vector2.one * 0.5f);

                            }
                        }
				}
			}
		}
	}
	/// <summary>
	/// Seconds before nextChange re-enables swapping after a swap that was not the last.
	/// </summary>
	[Header("两次替换最小间隔")]
	public float _timePerChange = 1f;
    public AudioClip _changeSound;
    /// <summary>
    /// Landings needed per swap: with 3, the first two landings only play effects and the third
    /// swaps the image.
    /// </summary>
    public int _needCount = 1;
    /// <summary>
    /// The change sound plays when moveCount, read before its increment, is a multiple of this.
    /// With 2 it plays on the 1st, 3rd and 5th landings, counting again from zero after each swap.
    /// </summary>
    public int _soundUnit = 1;
    //到达目标后
    int moveCount;
    MDelayAction _delay;
	/// <summary>
	/// Does not call the base method, so the drag-to-position callback fires only after the last
	/// image, not on every landing.
	/// </summary>
	protected override void OnfixedPoint(Vector2 pos)
	{
        if (_picIndex < _picPaths.Length && _canChange)
        {
            if (_fixedParticle != null)
            {
                _fixedParticle.Play();
            }

            if (_changeSound && (moveCount % _soundUnit == 0))
            {
                _audioPlayer.PlayOneShot(_changeSound);
            }

            moveCount++;

            if (moveCount < _needCount)
            {
                return;
            }

            moveCount = 0;

            hidePrompt();
            StartCoroutine(loadTex());
            int index = _picIndex;
            if (_replaceActions != null && _replaceActions.Length > 0 && index < _replaceActions.Length)
            {
                _replaceActions[index].runAction();
            }
            _picIndex++;
		// Blocks further landings until the delay ends or the finger is lifted.
		_canChange = false;
            if (_picPaths.Length == _picIndex)
            {
                if (_dragToPosCallfunc != null)
                {
                    _dragToPosCallfunc(_toolId);
                }
            }
            else
            {
                // A new delay component is added for each non-final swap and kept in _delay so
                // onFingerUp can cancel it.
                _delay = gameObject.AddComponent<MDelayAction>();
                _delay._duringTime = _timePerChange;
                _delay.setAutoDestory(true);
		_delay._overCallFunc = nextChange;
                _delay.runAction();
            }


            if (_particle)
            {
                // The particle object turns over one second, then its z rotation is undone by
                // rotating it by the negative of its current angle.
                MRotateSimpleAction actPar = _particle.gameObject.AddComponent<MRotateSimpleAction>();
                actPar._duringTime = 1;
                actPar._transform = _particle.transform;
                actPar._targetRotate = 50;
                actPar._overCallFunc = () =>
                {
                    _particle.transform.Rotate(new Vector3(0, 0, -_particle.transform.localRotation.eulerAngles.z));
                };
                actPar.setAutoDestory(true);
                actPar.runAction();

                _particle.transform.position = _promptPoss[0];
                _particle.Play();

                _audioPlayer.PlayOneShot(_successSound);
            }
        }
	}

	protected override void onFingerUp(Vector2 pos)
	{
		base.onFingerUp(pos);
		// Only a pending delay is cancelled. Its callback is cleared first so it cannot call
		// nextChange, and _canChange is restored directly so the next press can swap immediately.
		if (_delay)
		{
			_delay._overCallFunc = null;
			_delay.stopAction();
			_canChange = true;
		}
	}

	void nextChange()
	{
		resetPrompt();
		_canChange = true;
		showPrompt();
	}
}
