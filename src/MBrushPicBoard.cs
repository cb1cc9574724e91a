/*
 * Lets the player paint with a pointer onto a shape picked from _sourceTex. Press and drag events
 * pass the raw screen position, with z set to 0, to the RenderTexturePainter. The painter is set
 * up lazily on the first press. changeTex can switch the shape before or after that.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MBrushPicBoard : MBoard, IPointerDownHandler, IDragHandler {
    [Header("主画笔")]
    public  RenderTexturePainter _painter;
    [Header("笔尖形状")]                
    public Texture2D _penTex;
    [Header("图形")]
    public Texture2D[] _sourceTex;

    [Header("笔尖大小")]
    public float _penScale = 10;

    private bool _isPenInited = false;

    private int _texIndex;


	public void initPen()
    {
        if (_painter != null)
        {
            _painter.brushScale = _penScale;
            _painter.penTex = _penTex;
            _painter.isErase = false;
            // _texIndex starts at 0, so the first texture is used unless changeTex chose another.
            _painter.sourceTexture = _sourceTex[_texIndex];
            _painter.Init();

        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Setup waits for the first touch, and the painter starts on the source texture last
        // chosen by changeTex, the first one if none was.
        if (!_isPenInited)
        {
            _isPenInited = true;
            initPen();
        }

        _painter.Drawing(new Vector3(eventData.position.x, eventData.position.y, 0), null);
    }

    public void OnDrag(PointerEventData eventData)
    {
        _painter.Drawing(new Vector3(eventData.position.x, eventData.position.y, 0), null);
    }

    public void changeTex(int index)
    {
        // Keeping the index means a later initPen uses this texture rather than an older one.
        _texIndex = index;
        _painter.sourceTexture = _sourceTex[index];
    }
}
