/*
 * Once the object is dropped on its target, this calls the drag callback, swaps the renderer's
 * sprite and hides the prompt when `_isChanged` is false, then destroys the dragged object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MDragChangeSprite : MDragForPosObj
{
	[Header("需要替换的")]
	public SpriteRenderer _render;
	[Header("用于替换的图片")]
	public Sprite _pic;

    bool _isChanged = false;

    protected override void onFingerDown(Vector2 pos)
	{
        if (!_isChanged) resetPrompt();
        showPrompt();
	}

	protected override void OnfixedPoint(Vector2 pos)
	{
		if (_dragToPosCallfunc != null) _dragToPosCallfunc(_toolId);
        if (!_isChanged)
        {
            _render.sprite = _pic;
            hidePrompt();
        }
		Destroy(gameObject);
	}
}
