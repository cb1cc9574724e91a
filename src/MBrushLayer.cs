/*
 * Drives one main RenderTexturePainter and up to two optional extra painters from pointer input,
 * so one stroke appears on every canvas at once. Press and drag draw at the touch on the main
 * painter and at the matching point on each extra painter, found through world space and the ratio
 * of the painters' scales; pointer up ends the stroke on all of them. initPen gives every present
 * painter the same pen, mask and start colour. The pen colour is either one fixed palette entry or
 * a colour that drifts a little on each drag event. The layer's open, close and reset hooks clear
 * the canvases and show or hide an optional bottom child and prompt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class MBrushLayer:MLayer,IPointerDownHandler,IDragHandler,IPointerUpHandler
{
	/// <summary>
	/// 主画笔
	/// </summary>
	[Header("主画笔")]
	public RenderTexturePainter _painter;

    /// <summary>
    /// 画笔2（可选）
    /// </summary>
    [Header("画笔2（可选）")]
    public RenderTexturePainter _painter_2;

    /// <summary>
    /// 画笔3（可选）
    /// </summary>
    [Header("画笔3（可选）")]
    public RenderTexturePainter _painter_3;

    /// <summary>
    /// 箭头
    /// </summary>
    [Header("箭头")]
    public Transform _arrow;
	/// <summary>
	/// 笔尖大小
	/// </summary>
	[Header("笔尖大小")]
	public float _penScale = 10;

	/// <summary>
	/// 笔尖形状
	/// </summary>
	[Header("笔尖形状")]
	public Texture2D _penTex;

	/// <summary>
	/// 轮廓
	/// </summary>
	[Header("轮廓")]
	public Texture2D _maskTex;

	/// <summary>
	/// 颜色
	/// </summary>
	[Header("颜色")]
	public Color[] _color;

    /// <summary>
    /// Serves as both the first colour of colourful drawing and its current value: OnDrag writes
    /// each new colour back here, so setColorFul resumes from the last colour reached.
    /// </summary>
    [Header("彩色的起始颜色")]
    public Color _startColor;
    /// <summary>
    /// 是不是彩色绘图
    /// </summary>
    private bool _isColorFul = true;

    public MPrompt _prompt;

    /// <summary>
    /// Position passed to the prompt's setPos each time the layer finishes opening.
    /// </summary>
    public Vector2 _promptPos;

    /// <summary>
    /// Direction flags for the red, green and blue channels in colourful mode: true moves the
    /// channel up by 0.01 per drag event, false moves it down. All start false, so every channel
    /// first falls.
    /// </summary>
    private bool _isRAdd;

    private bool _isGAdd;

    private bool _isBAdd;

    /// <summary>
    /// Sets up every present painter, then clears the two optional canvases; the main canvas is
    /// cleared in initCallfunc instead.
    /// </summary>
    protected override void initOnCrearte()
	{
		initPen();
        if (_painter_2)
        {
            _painter_2.ClearCanvas();
        }
        if (_painter_3)
        {
            _painter_3.ClearCanvas();
        }
    }

	/// <summary>
	/// Clears the main canvas, returns to colourful mode from the current _startColor and
	/// re-enables this component.
	/// </summary>
	public override void initCallfunc()
	{

		_painter.ClearCanvas();
        setColorFul();
		enabled = true;
	}

    private Transform _transBottom;

    /// <summary>
    /// Looks up a direct child named bottom and hides it; openLayer shows it and onClose hides it
    /// again, and all three do nothing when there is no such child.
    /// </summary>
    public override void OnStart()
    {
        _transBottom = transform.Find("bottom");
        if (_transBottom != null)
        {
            _transBottom.gameObject.SetActive(false);
        }
    }

    public override void openLayer()
    {
        if (_transBottom != null)
        {
            _transBottom.gameObject.SetActive(true);
        }
        base.openLayer();
    }

    protected override void onClose()
    {
        if (_transBottom != null)
        {
            _transBottom.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after each open: starts the optional prompt at _promptPos and wipes the optional
    /// canvases so strokes from an earlier visit are gone.
    /// </summary>
    protected override void initAfterOpen()
    {
        if (_prompt)
        {
            _prompt.setPos(_promptPos);
            _prompt.playPrompt();
        }
        if(_painter_2 != null)
        {
            _painter_2.ClearCanvas();
        }
        if (_painter_3 != null)
        {
            _painter_3.ClearCanvas();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Nothing is drawn while the inherited _enabled flag is false.
        if (_enabled)
        {
            // The main painter takes raw screen coordinates; the extra painters receive screen
            // points computed from world space below.
            Vector3 mousePos = new Vector3(eventData.position.x, eventData.position.y, 0);
            _painter.Drawing(mousePos, null);
            if (_painter_2 != null)
            {
                float xScale = _painter_2.transform.lossyScale.x / _painter.transform.lossyScale.x;
                float yScale = _painter_2.transform.lossyScale.y / _painter.transform.lossyScale.y;
                // Mirroring maps the world offset from the main painter, scaled by the lossyScale
                // ratio, onto the other painter. With main scale 2 and second scale 1, a touch 4
                // units right of the main painter lands 2 units right of the second. Each axis
                // uses its own ratio, as on drag.
                Vector3 dir = Camera.main.ScreenToWorldPoint(mousePos) - _painter.transform.position;
                Vector3 pos = Camera.main.WorldToScreenPoint(new Vector3(dir.x * xScale, dir.y * yScale, 0) + _painter_2.transform.position);
                _painter_2.Drawing(pos, null);
            }
            if (_painter_3 != null)
            {
                float xScale = _painter_3.transform.lossyScale.x / _painter.transform.lossyScale.x;
                float yScale = _painter_3.transform.lossyScale.y / _painter.transform.lossyScale.y;
                Vector3 dir = Camera.main.ScreenToWorldPoint(mousePos) - _painter.transform.position;
                Vector3 pos = Camera.main.WorldToScreenPoint(new Vector3(dir.x * xScale, dir.y * yScale, 0) + _painter_3.transform.position);
                _painter_3.Drawing(pos, null);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_enabled)
        {
            // The first drag stops the prompt; later drag events repeat the stop.
            if (_prompt != null)
            {
                _prompt.stopPrompt();
            }
            Vector3 mousePos = new Vector3(eventData.position.x, eventData.position.y, 0);
            // The main painter draws before the colour step below, so within one event it still
            // uses the previous colour, while the extra painters, which draw after the step, use
            // the new one.
            _painter.Drawing(mousePos, null);
            if (_isColorFul)
            {
                // Each channel moves 0.01 in its current direction and bounces at the ends.
                // Example: red at 0.995 and rising gives 1.005, which is clamped to 1 and flips
                // _isRAdd, so the next event gives 0.99.
                float r = _isRAdd ? _startColor.r + 0.01f : _startColor.r - 0.01f;
                float g = _isGAdd ? _startColor.g + 0.01f : _startColor.g - 0.01f;
                float b = _isBAdd ? _startColor.b + 0.01f : _startColor.b - 0.01f;
                if (r > 1)
                {
                    _isRAdd = false;
                    r = 1;
                }
                else if (r < 0)
                {
                    _isRAdd = true;
                    r = 0;
                }
                if (g > 1)
                {
                    _isGAdd = false;
                    g = 1;
                }
                else if (g < 0)
                {
                    _isGAdd = true;
                    g = 0;
                }
                if (b > 1)
                {
                    _isBAdd = false;
                    b = 1;
                }
                else if (b < 0)
                {
                    _isBAdd = true;
                    b = 0;
                }
                // The three-argument Color constructor sets alpha to 1, so from the first drag
                // step on, any alpha in _startColor is replaced by full opacity.
                _startColor = new Color(r, g, b);
                _painter.penColor = _startColor;
                if(_painter_2 != null)
                {
                    _painter_2.penColor = _startColor;
                }
                if (_painter_3 != null)
                {
                    _painter_3.penColor = _startColor;
                }
            }
            if (_painter_2 != null)
            {
                float xScale = _painter_2.transform.lossyScale.x / _painter.transform.lossyScale.x;
                // y is scaled by its own ratio, as on press.
                float yScale = _painter_2.transform.lossyScale.y / _painter.transform.lossyScale.y;
                Vector3 dir = Camera.main.ScreenToWorldPoint(mousePos) - _painter.transform.position;
                Vector3 sc = new Vector3(dir.x * xScale, dir.y * yScale, 0);
                Vector3 pos = Camera.main.WorldToScreenPoint(sc + _painter_2.transform.position);
                _painter_2.Drawing(pos, null);
            }
            if (_painter_3 != null)
            {
                float xScale = _painter_3.transform.lossyScale.x / _painter.transform.lossyScale.x;
                float yScale = _painter_3.transform.lossyScale.y / _painter.transform.lossyScale.y;
                Vector3 dir = Camera.main.ScreenToWorldPoint(mousePos) - _painter.transform.position;
                Vector3 sc = new Vector3(dir.x * xScale, dir.y * yScale, 0);
                Vector3 pos = Camera.main.WorldToScreenPoint(sc + _painter_3.transform.position);
                _painter_3.Drawing(pos, null);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Every painter ends its stroke, even when the layer is not enabled, so the next press
        // starts a new line on each.
        _painter.EndDraw();
        if (_painter_2 != null)
        {
            _painter_2.EndDraw();
        }
        if (_painter_3 != null)
        {
            _painter_3.EndDraw();
        }
    }

	/// <summary>
	/// Gives each present painter the same pen size and pen texture, line mode with erasing off,
	/// and _maskTex as both mask and source texture. It then calls Init and sets the pen to
	/// _startColor.
	/// </summary>
	public void initPen()
	{
        if (_painter != null)
        {
            _painter.brushScale = _penScale;
            _painter.penTex = _penTex;
            _painter.isErase = false;
            _painter.paintType = RenderTexturePainter.PaintType.DrawLine;
            _painter.maskTexture = _maskTex;
            _painter.sourceTexture = _maskTex;
            _painter.Init();
            _painter.penColor = _startColor;
        }
        if (_painter_2 != null)
        {
            _painter_2.brushScale = _penScale;
            _painter_2.penTex = _penTex;
            _painter_2.isErase = false;
            _painter_2.paintType = RenderTexturePainter.PaintType.DrawLine;
            _painter_2.maskTexture = _maskTex;
            _painter_2.sourceTexture = _maskTex;
            _painter_2.Init();
            _painter_2.penColor = _startColor;
        }
        if (_painter_3 != null)
        {
            _painter_3.brushScale = _penScale;
            _painter_3.penTex = _penTex;
            _painter_3.isErase = false;
            _painter_3.paintType = RenderTexturePainter.PaintType.DrawLine;
            _painter_3.maskTexture = _maskTex;
            _painter_3.sourceTexture = _maskTex;
            _painter_3.Init();
            _painter_3.penColor = _startColor;
        }
    }

    /// <summary>
    /// 设置颜色
    /// </summary>
    /// <param name="index"></param>
	public void setColor(int index)
	{
		// index must lie inside _color, otherwise the array access throws before any painter
		// changes. Picking a palette colour stops the per-drag colour drift until setColorFul is
		// called.
		_painter.penColor = _color[index];
        _isColorFul = false;
        if (_painter_2 != null)
        {
            _painter_2.penColor = _color[index];
        }
        if (_painter_3 != null)
        {
            _painter_3.penColor = _color[index];
        }
    }

    /// <summary>
    /// Restarts colour drift from _startColor, which holds the last drifted colour rather than the
    /// inspector value once any drag has changed it.
    /// </summary>
    public void setColorFul()
    {
        _isColorFul = true;
        _painter.penColor = _startColor;
        if (_painter_2 != null)
        {
            _painter_2.penColor = _startColor;
        }
        if (_painter_3 != null)
        {
            _painter_3.penColor = _startColor;
        }
    }
}
