/*
 * Turns the free-drag object into an eraser: its canvas is set to erase over _sourceTex, and each
 * drag move and the release erase at the finger's point, converted from world to screen
 * coordinates.
 */
using UnityEngine;

public class MFreeDragToBrush : MFreeDrag
{
    /// <summary>
    /// 画笔
    /// </summary>
    [Header("画笔")]
    public RenderTexturePainter _painterCanvas;
    /// <summary>
    /// 笔尖形状
    /// </summary>
    [Header("笔尖形状")]
    public Texture2D _penTex;
    /// <summary>
    /// 原图
    /// </summary>
    [Header("原图")]
    public Texture2D _sourceTex;
    /// <summary>
    /// 笔尖大小
    /// </summary>
    [Header("笔尖大小")]
    public float _penScale = 10;

    protected override void init()
    {
        base.init();
        initPen();
    }
    protected override void doOnDragMove(Vector2 pos)
    {
        _painterCanvas.Drawing(Camera.main.WorldToScreenPoint(pos), null);
    }

    protected override void doOnTouchUp(Vector2 pos)
    {
        _painterCanvas.Drawing(Camera.main.WorldToScreenPoint(pos), null);
    }

    public void initPen()
    {
        // _painterCanvas must be assigned, since init calls this for every instance.
        _painterCanvas.brushScale = _penScale;
        _painterCanvas.penTex = _penTex;
        _painterCanvas.isErase = true;
        _painterCanvas.sourceTexture = _sourceTex;
        _painterCanvas.Init();
    }
}
