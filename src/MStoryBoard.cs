/*
 * Shows a sequence of text images one after another and closes the board when the last one's time
 * runs out. initOnCreate builds an MGroupAction with two instant-scale steps per transition and
 * chains it after the board's open action. An MDelayAction that calls closeBoard follows it, and
 * the close button can cut the sequence short.
 */
using UnityEngine;
using UnityEngine.UI;

public class MStoryBoard : MBoard {
	
	public AudioClip _sound;
	[Header("文字图片")]
	public Image[] _textImages;
	[Header("每段文字的显示时间")]
	public float[] _showTimes;

    private MAction _delay;
    public override void initOnCreate()
    {
        // Two steps per transition between neighbouring images. With three images, count is 4. i=1
        // fills slots 0 and 1: image 0 is hidden after _showTimes[0] and image 1 is shown at once.
        // i=2 fills slots 2 and 3: image 1 is hidden after _showTimes[1] and image 2 is shown. The
        // final delay then uses _showTimes[2]. This needs at least one image and at least as many
        // show times as images.
        int count = (_textImages.Length - 1) * 2;
        MGroupAction _delayAction = base.gameObject.AddComponent<MGroupAction>();
        _delayAction._ak_kind = new MGroupAction.ActionKind[count];
        _delayAction._ak_transform = new Transform[count];
        _delayAction._ak_runTimeDelay = new float[count];
        _delayAction._ak_fPara = new float[count];
        _delayAction._ak_vec2Para = new Vector2[count];
        _delayAction.setAutoDestory(true);

        for (int i = 0; i < _textImages.Length; i++)
        {
            if (i == 0)
            {
                _textImages[i].transform.localScale = Vector2.one;
            }
            else
            {
                _textImages[i].transform.localScale = Vector2.zero;
                _delayAction._ak_kind[i * 2-2] = MGroupAction.ActionKind.AK_scaleInstant;
                _delayAction._ak_transform[i * 2-2] = _textImages[i - 1].transform;
                _delayAction._ak_runTimeDelay[i * 2-2] =  _showTimes[i-1];
                _delayAction._ak_vec2Para[i * 2-2] = Vector2.zero;

                _delayAction._ak_kind[i * 2-1] = MGroupAction.ActionKind.AK_scaleInstant;
                _delayAction._ak_transform[i * 2-1] = _textImages[i].transform;
                _delayAction._ak_runTimeDelay[i * 2-1] = 0f;
                _delayAction._ak_vec2Para[i * 2-1] = Vector2.one;
            }
        }

        MDelayAction overDelay = base.gameObject.AddComponent<MDelayAction>();
        overDelay._duringTime = _showTimes[_textImages.Length - 1];
        overDelay._overCallFunc = closeBoard;

        _delayAction._nextAction = overDelay;

        _delayAction._startCallFunc = () =>
            {
                this._audioPlayer.PlayOneShot(_sound);
            };

        this._openAction._nextAction = _delayAction;
        this._openAction._overCallFunc = () =>
        {
            setBoraderEnable();
        };


        _delay = overDelay;

        if (_closeBtn)
        {
            _closeBtn.onClick.AddListener(() =>
            {
                Destroy(_delay);
                _audioPlayer.Stop();
                if (_closeBtnClickAction)
                {
                    _closeBtnClickAction.runAction();
                }
                else
                {
                    closeBoard();
                }
            });
        }
    }
}
