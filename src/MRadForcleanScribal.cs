/*
 * Turns the dragged element into an eraser. While pressed or dragged, it erases the
 * RenderTexturePainter at the element's screen position and marks each check point it comes within
 * range of. Once every point is marked, it hides the painter by scaling it to zero and raises
 * _dragToPosCallfunc, and after that drags no longer draw. getTarget returns the first unmarked
 * point, so the arrow from startShake leads to the next spot to clean.
 */
using UnityEngine;

/// <summary>
/// 以特定画笔清理指定图片 
/// </summary>
public class MRadForcleanScribal : MDragObj {
    [Header("画笔")]
    public RenderTexturePainter _painterCanvas;             // 画刷
    [Header("笔尖形状")]
    public Texture2D _penTex;                               // 笔尖形状
    [Header("原图")]
    public Texture2D _sourceTex;                            // 原图
    [Header("掉渣粒子")]
    public ParticleSystem _particle;                        // 掉渣粒子
    [Header("擦除点")]
    public Transform[] _points;                            // 需要擦除的位置
    [Header("擦除点有效区域")]
    public Vector2[] _diss;                                // 擦除点有效距离
    [Header("笔尖大小")]
    public float _penScale = 5;                            // 笔尖大小
    public AudioClip _cleanSound;                          // 清理音效

    /// <summary>
    /// Holds one flag per entry in _points, created by initPen when Start runs init.
    /// </summary>
    private bool[] _isTouchedPoint;                        // 是否触及到了
    private int _touchedPointCount;                        // 触及的点的次数统计

	public override void init() {
		initPen();
	}

    protected override Transform getTarget() {
        for (int i = 0; i < _points.Length; i++) {
            if (!_isTouchedPoint[i]) {
                return _points[i];
            }
        }
        return null;
    }

	protected override void onFingerDown(Vector2 pos) {
        if (_touchedPointCount < _points.Length) {
            resetPrompt();
            showPrompt();
            // Draws at the element's own position converted to screen space, not at the pointer
            // position passed in.
            _painterCanvas.Drawing(Camera.main.WorldToScreenPoint(transform.position), null);
            if (_particle) {
                _particle.Play();
            }
            doOnClean();
        }
	}



	protected override void onDragMoveed(Vector2 pos) {
		if (_touchedPointCount < _points.Length) {
            _painterCanvas.Drawing(Camera.main.WorldToScreenPoint(transform.position), null);
            if (_particle) {
                _particle.Play();
            }
            doOnClean();
        }
	}

	/// <summary>
	/// 初始化画笔等参数
	/// </summary>
	public void initPen() {
		_painterCanvas.brushScale = _penScale;
		_painterCanvas.paintType = RenderTexturePainter.PaintType.Scribble;
		_painterCanvas.penTex = _penTex;
		_painterCanvas.isErase = true;							// 是否可 擦除   原图是可以擦除的，右侧完成清扫后效果图是不可以擦除的
		_painterCanvas.sourceTexture = _sourceTex;
		_painterCanvas.maskTexture = _sourceTex;
		_painterCanvas.Init();
		_isTouchedPoint = new bool[_points.Length];

	}

    /// <summary>
    /// 擦除处理
    /// </summary>
    void doOnClean() {
        // Marks at most one point per call: the first unmarked point whose box, half of its _diss
        // entry on each axis, contains the element.
        for (int i = 0; i < _points.Length; i++) {                        
        	if (!_isTouchedPoint[i])  {	
                Vector2 dis = new Vector2(_points[i].position.x, _points[i].position.y) - new Vector2(transform.position.x, transform.position.y);
                if (Mathf.Abs(dis.x) <= _diss[i].x / 2 && Mathf.Abs(dis.y) <= _diss[i].y / 2) {
                    hidePrompt();
                    _isTouchedPoint[i] = true;
					_touchedPointCount++;
					if (_cleanSound != null) {
						_audioPlayer.PlayOneShot(_cleanSound);
					}
                    // Completion needs every point marked. Hiding the painter and firing the
                    // callback both happen only when a callback is set.
                    if (_touchedPointCount >= _points.Length * 1) {                  // 完成指定个数点的擦除，则完成擦除工作
						if (_dragToPosCallfunc != null) {
							_painterCanvas.transform.localScale = Vector3.zero;
							_dragToPosCallfunc(_toolId);
						}
					}
					return;
				}
			}
		}
	}
}
