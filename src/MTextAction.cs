/*
 * Types _targetWords into the Text on this action's transform over _duringTime, showing at most
 * _maxLetterSize characters at once by dropping whole earlier pages. doBeforeRun clears the text
 * and counters. Each doAction call adds Time.deltaTime and shows the same share of the sentence as
 * the share of time that has passed.
 */
using UnityEngine;
using UnityEngine.UI;
public class MTextAction : MIntervalAction {

	[Header("要显示的句子")]
	public string _targetWords = string.Empty;

	/// <summary>
	/// 每段最多显示的字符数
	/// </summary>
	public int _maxLetterSize = 90;

	[Header("句子中夹杂的表情图片")]
	public Image[] _pics;
	/// <summary>
	/// 最后一个字母出现到现在的时间
	/// </summary>
	private float _timeSinceLastLetter;

	private Text _text;

	// 每个字符的时间
	private float _perLetterTime;

	// 已经显示的字符数量
	private int _showedCount = 0;

	// 已经显示的表情数量
	private int _showedPicCount = 0;

	private int index = 0;

	protected override void doBeforeRun(){
		_perLetterTime = _duringTime/_targetWords.Length/0.7f;
		_text = _transform.GetComponent<Text>();
		_text.text = string.Empty;
		_showedCount = 0;
		_timeSinceLastLetter = 0;
		_showedPicCount = 0;
		index = 0;
	}

	protected override void doAction(){

        //添加时间
		if (_showedCount < _targetWords.Length) {
			_timeSinceLastLetter += Time.deltaTime;
			if(_timeSinceLastLetter>=_duringTime){
                _text.text = _targetWords;
			}else{
                // Example: a 20 character sentence over 2 seconds shows 10 characters at 1 second,
                // with the cast rounding down.
                _text.text = _targetWords.Substring(0, (int)(_targetWords.Length * _timeSinceLastLetter / _duringTime));
			}
			// Example with _maxLetterSize 90: once 95 characters are revealed, index becomes 1 and
			// only characters 90 to 94 are shown. The index rises by at most one per call.
			if(_text.text.Length>_maxLetterSize*index){
				if(_text.text.Length>_maxLetterSize*(index+1)){
					index++;
				}
				_text.text = _text.text.Substring(_maxLetterSize*index,_text.text.Length-_maxLetterSize*index);
			}
		}
	}

    private void addLetter(){
        if (_showedCount < _targetWords.Length)
        {
            char l = _targetWords.ToCharArray()[_showedCount];
            // A '^' becomes a space and enables the next picture in _pics, in order.
            if (l == '^')
            {
                _text.text += " ";
                _pics[_showedPicCount++].enabled = true;
            }
            else
            {
                string currText = _text.text + _targetWords.ToCharArray()[_showedCount];
                if (currText.Length > _maxLetterSize)
                {
                    // When the text grows past _maxLetterSize, the first _maxLetterSize characters
                    // are dropped.
                    currText = currText.Substring(_maxLetterSize, currText.Length - _maxLetterSize);
                }
                _text.text = currText;
            }
        }
    }
}
