/*
 * Base class for the layers: it snapshots configurable state once in Start and writes it back each
 * time the layer opens, so changes made during one session don't carry into the next. Opening runs
 * in a fixed order. openLayer restores state, disables both buttons, calls initCallfunc and runs
 * _enterAction, whose end calls openCallfunc to set the after-open sprites, re-enable the buttons
 * and call initAfterOpen. closeLayer rebuilds the copied children, disables the buttons, runs
 * _outAction and calls onClose, and the end of the out action calls the scene manager and
 * re-enables the buttons. Subclasses hook in through initOnCrearte, initCallfunc, initAfterOpen,
 * onClose and OnStart.
 */
using UnityEngine.UI;
using UnityEngine;
using LitJson;
using System.Security.Cryptography;

/// <summary>
/// 图层类
/// </summary>
public class MLayer : MonoBehaviour
{
    /// <summary>
    /// 图层的回调方法类型（参数带一个int型）
    /// </summary>
    /// <param name="index"></param>
    public delegate void SuccessedCallfunc(int index);

    /// <summary>
    /// 关闭按钮
    /// </summary>
    [Header("关闭按钮")]
    public Button _closeBtn;

    /// <summary>
    /// 打开按钮
    /// </summary>
    [Header("打开按钮")]
    public Button _openBtn;

    /// <summary>
    /// 当前图层id
    /// </summary>
    protected int _index;

    /// <summary>
    /// 图层成功回调
    /// </summary>
    public SuccessedCallfunc _successedCallfunc;

    /// <summary>
    /// 进入动作
    /// </summary>
    [Header("入场动作")]
    public MAction _enterAction;

    /// <summary>
    /// 离开动作
    /// </summary>
    [Header("出场动作")]
    public MAction _outAction;

    /// <summary>
    /// 关闭按钮点击后动作
    /// </summary>
    [Header("关闭按钮点击动作")]
    public MAction _closeBtnClickAction;

    /// <summary>
    /// 打开按钮点击动作
    /// </summary>
    [Header("打开按钮点击动作")]
    public MAction _openBtnClickAction;

    /// <summary>
    /// 成功动作
    /// </summary>
    [Header("成功动作")]
    public MAction _overAction;

    /// <summary>
    /// 图片列表（打开时）
    /// </summary>
    public Image[] _imagesBeforeOpen;

    /// <summary>
    /// 图片列表（打开时）
    /// </summary>
    public Transform[] _spritesBeforeOpen;

    /// <summary>
    /// 图片列表（打开后）
    /// </summary>
    public Image[] _imagesAfterOpen;

    /// <summary>
    /// 图片列表（打开后）
    /// </summary>
    public Transform[] _spritesAfterOpen;

    /// <summary>
    /// 提供被复制对象的节点
    /// </summary>
    public Transform _nodeForCopyChildren;

    /// <summary>
    /// 接受被复制对象的节点
    /// </summary>
    public Transform[] _nodesForAcceptChildren;

    /// <summary>
    /// 缩放偏移(用于复制对象的缩放偏移比例)
    /// </summary>
    public float _childrenScaleOffset = 1;
    
    /// <summary>
    /// 位置偏移(用于复制对象的位置偏移比例)
    /// </summary>
    public float _childrenPosOffset = 0.04f;

    /// <summary>
    /// 配置需要进行缩放和移动的节点
    /// </summary>
    public Transform[] _needTransForm;

    /// <summary>
    /// 配置需要改变透明度的节点
    /// </summary>
    public Image[] _needColor;

    /// <summary>
    /// 对应图层中使用的滚动
    /// </summary>
    public ScrollRect _scroll;

    /// <summary>
    /// 滚动容器
    /// </summary>
    private RectTransform _scrollContent;

    /// <summary>
    /// 对应节点的缩放 
    /// </summary>
    private Vector2[] _scales;

    /// <summary>
    /// 对应节点的位置
    /// </summary>
    public Vector2[] _poss;

    /// <summary>
    /// 对应节点的颜色
    /// </summary>
    private Color[] _colors;

    /// <summary>
    /// 关联的图片（打开前）
    /// </summary>
    private Sprite[] _imagesTexBeforeOpen;
    
    /// <summary>
    /// 关联的图片（打开前）
    /// </summary>
    private Sprite[] _spritesTexBeforeOpen;

    /// <summary>
    /// 关联的图片（打开后）
    /// </summary>
    private Sprite[] _imagesTexAfterOpen;

    /// <summary>
    /// 关联的图片（打开后）
    /// </summary>
    private Sprite[] _spritesTexAfterOpen;

    /// <summary>
    /// 执行动画
    /// </summary>
    public MAction[] _needActions;

    /// <summary>
    /// 图层是否可用
    /// </summary>
    public bool _enabled = true;



    /// <summary>
    /// 设置图层id
    /// </summary>
    /// <param name="index"></param>
    public void setIndex(int index)
    {
        // _index selects a subclass's per-layer entries in its action arrays, and MDoFingerLayer
        // passes it to _successedCallfunc.
        _index = index;
    }


    /// <summary>
    /// 获取图层id
    /// </summary>
    /// <returns></returns>
    public int getIndex()
    {
        return _index;
    }


    /// <summary>
    /// 图层初始化
    /// </summary>
    protected virtual void initOnCrearte()
    {

    }


    /// <summary>
    /// 图层打开动画开始执行前
    /// </summary>
    public virtual void initCallfunc()
    {

    }
    

    /// <summary>
    /// 图层打开动画结束后执行
    /// </summary>
    protected virtual void initAfterOpen()
    {

    }


    /// <summary>
    /// Unity calls Start once. _needTransForm, _needColor, the four image and sprite lists,
    /// _enterAction and _outAction must be assigned (the lists may be empty), because their lengths
    /// and members are read without checks.
    /// </summary>
    void Start()
    {
        if (_scroll != null)
        {
            // The scroll's current content is saved so openLayer can put it back if it was swapped
            // during a session.
            _scrollContent = _scroll.content;
        }

        _scales = new Vector2[_needTransForm.Length];
        _poss = new Vector2[_needTransForm.Length];
        _colors = new Color[_needColor.Length];

        for (int i = 0; i < _needTransForm.Length; i++)
        {
            // Only X and Y of scale and position are saved. openLayer writes Z back as 1 for scale
            // and 0 for position.
            _scales[i] = new Vector2(_needTransForm[i].localScale.x, _needTransForm[i].localScale.y);
            _poss[i] = new Vector2(_needTransForm[i].localPosition.x, _needTransForm[i].localPosition.y);
        }

        for (int i = 0; i < _needColor.Length; i++)
        {
            _colors[i] = _needColor[i].GetComponent<Image>().color;
        }

        // Each button runs its click action, and that action's end callback opens or closes the
        // layer, so the click animation finishes before the layer changes state.
        if (_openBtn)
        {
            _openBtn.onClick.AddListener(delegate { _openBtnClickAction.runAction(); });
            _openBtnClickAction._overCallFunc = openLayer;
        }

        if (_closeBtn)
        {
            _closeBtn.onClick.AddListener(delegate { _closeBtnClickAction.runAction(); });
            _closeBtnClickAction._overCallFunc = closeLayer;
        }

        // These end callbacks carry out the second half of the open and close sequences.
        _enterAction._overCallFunc = openCallfunc;
        _outAction._overCallFunc = closeCallfunc;

        // The subclass hook runs after the callbacks are wired but before the sprite snapshots and
        // OnStart.
        initOnCrearte();

        _imagesTexBeforeOpen = new Sprite[_imagesBeforeOpen.Length];
        _spritesTexBeforeOpen = new Sprite[_spritesBeforeOpen.Length];
        _imagesTexAfterOpen = new Sprite[_imagesAfterOpen.Length];
        _spritesTexAfterOpen = new Sprite[_spritesAfterOpen.Length];

        for (int i = 0; i < _imagesBeforeOpen.Length; i++)
        {
            _imagesTexBeforeOpen[i] = _imagesBeforeOpen[i].sprite;
        }
        for (int i = 0; i < _spritesBeforeOpen.Length; i++)
        {
            // Sprite lists hold transforms whose SpriteRenderer sprite is saved, while image lists
            // hold UI Images.
            _spritesTexBeforeOpen[i] = _spritesBeforeOpen[i].GetComponent<SpriteRenderer>().sprite;
        }

        for (int i = 0; i < _imagesAfterOpen.Length; i++)
        {
            _imagesTexAfterOpen[i] = _imagesAfterOpen[i].sprite;
        }
        for (int i = 0; i < _spritesAfterOpen.Length; i++)
        {
            _spritesTexAfterOpen[i] = _spritesAfterOpen[i].GetComponent<SpriteRenderer>().sprite;
        }

        // OnStart runs last, when every snapshot already exists.
        OnStart();
    }


    public virtual void OnStart()
    {

    }
    

    /// <summary>
    /// 打开图层
    /// </summary>
    public virtual void openLayer()
    {
        if (_scroll != null)
        {
            _scroll.content = _scrollContent;
        }

        // The extra actions start first. Then the saved transforms, colours, copy-source children
        // and before-open sprites are written back.
        for (int i = 0; i < _needActions.Length; i++)
        {
            _needActions[i].runAction();
        }

        for (int i = 0; i < _needTransForm.Length; i++)
        {
            _needTransForm[i].localScale = new Vector3(_scales[i].x, _scales[i].y, 1);
            _needTransForm[i].localPosition = new Vector3(_poss[i].x, _poss[i].y, 0);
        }
        for (int i = 0; i < _needColor.Length; i++)
        {
            _needColor[i].GetComponent<Image>().color = _colors[i];
        }

        if (_nodeForCopyChildren != null)
        {
            // Keep only the first child of the copy source and destroy the others, so children
            // added during the last session are dropped. The node must have at least one child.
            // Destroy is deferred, so they are also detached to leave the node at once.
            Transform _tempNode = _nodeForCopyChildren.GetChild(0);
            for (int i = 1; i < _nodeForCopyChildren.childCount; i++)
            {
                Destroy(_nodeForCopyChildren.GetChild(i).gameObject);
            }
            _nodeForCopyChildren.DetachChildren();
            _tempNode.SetParent(_nodeForCopyChildren);
        }

        // Before-open sprites are restored now, ahead of the enter animation. After-open sprites
        // are restored only in openCallfunc.
        for (int i = 0; i < _imagesBeforeOpen.Length; i++)
        {
            _imagesBeforeOpen[i].sprite = _imagesTexBeforeOpen[i];
        }
        for (int i = 0; i < _spritesBeforeOpen.Length; i++)
        {
            _spritesBeforeOpen[i].GetComponent<SpriteRenderer>().sprite = _spritesTexBeforeOpen[i];
        }

        // The buttons stay disabled until the enter animation ends, so neither can be clicked
        // mid-transition.
        setOpenAndCloseBtnDisenabled();
        // initCallfunc runs before the enter animation starts, and initAfterOpen runs after it
        // ends.
        initCallfunc();
        _enterAction.runAction();
    }


    /// <summary>
    /// 关闭图层
    /// </summary>
    public void closeLayer()
    {
        // Copies from the previous close are destroyed before new ones are made. Destroy takes
        // effect at the end of the frame, so old and new copies coexist until then.
        if (_nodesForAcceptChildren.Length > 0)
        {
            for (int i = 0; i < _nodesForAcceptChildren.Length; i++)
            {
                for (int j = 0; j < _nodesForAcceptChildren[i].childCount; j++)
                {
                    Destroy(_nodesForAcceptChildren[i].GetChild(j).gameObject);

                }
            }
        }
        // The copy is made before the out animation, so the destination nodes receive the
        // arrangement as it stands at closing.
        copySprite();
        setOpenAndCloseBtnDisenabled();
        _outAction.runAction();
        // onClose runs right after the out animation starts, not when it ends.
        onClose();
    }

    /// <summary>
    /// 关闭图层时
    /// </summary>
    protected virtual  void onClose()
    {

    }


    /// <summary>
    /// 打开动画执行结束
    /// </summary>
    private void openCallfunc()
    {
        for (int i = 0; i < _imagesAfterOpen.Length; i++)
        {
            _imagesAfterOpen[i].sprite = _imagesTexAfterOpen[i];
        }

        for (int i = 0; i < _spritesAfterOpen.Length; i++)
        {
            _spritesAfterOpen[i].GetComponent<SpriteRenderer>().sprite = _spritesTexAfterOpen[i];
        }

        setOpenAndCloseBtnEnabled();
        initAfterOpen();
    }
    

    /// <summary>
    /// 关闭动画执行结束
    /// </summary>
    private void closeCallfunc()
    {
        // Needs an MSenceManager on the main camera. setSceneEnable is called only once the out
        // animation has finished.
        Camera.main.GetComponent<MSenceManager>().setSceneEnable();
        setOpenAndCloseBtnEnabled();
    }


    /// <summary>
    /// 启动开关按钮
    /// </summary>
    private void setOpenAndCloseBtnEnabled()
    {
        if (_openBtn)
        {
            _openBtn.enabled = true;
        }

        if (_closeBtn)
        {
            _closeBtn.enabled = true;
        }
    }


    /// <summary>
    /// 停用开关按钮
    /// </summary>
    private void setOpenAndCloseBtnDisenabled()
    {
        if (_openBtn)
        {
            _openBtn.enabled = false;
        }

        if (_closeBtn)
        {
            _closeBtn.enabled = false;
        }
    }


    /// <summary>
    /// 将节点复制到另外的节点中
    /// </summary>
    private void copySprite()
    {
        // For each destination node, every child of _nodeForCopyChildren contributes a clone of
        // its own first child. So the copy source must be set whenever destination nodes exist,
        // and each child needs a child with a SpriteRenderer.
        if (_nodesForAcceptChildren.Length > 0)
        {
            for (int i = 0; i < _nodesForAcceptChildren.Length; i++)
            {
                for (int j = 0; j < _nodeForCopyChildren.childCount; j++)
                {
                    Transform _nodeTransform = _nodeForCopyChildren.GetChild(j).GetChild(0);
                    Transform _node = Instantiate(_nodeTransform);
                    _node.SetParent(_nodesForAcceptChildren[i]);
                    // Position is scaled by _childrenPosOffset and scale by _childrenScaleOffset.
                    // With the defaults 0.04 and 1, a child at local (50, -25) with scale (2, 2)
                    // yields a clone at (2, -1) with scale (2, 2).
                    _node.localPosition = _nodeForCopyChildren.GetChild(j).localPosition * _childrenPosOffset;
                    _node.localScale = _nodeForCopyChildren.GetChild(j).localScale * _childrenScaleOffset;
                    _node.localRotation = _nodeForCopyChildren.GetChild(j).localRotation;
                    // A fixed sorting order of 14 is written on every clone, whatever the source's
                    // order.
                    _node.GetComponent<SpriteRenderer>().sortingOrder = 14;
                }
            }
        }
    }
}
