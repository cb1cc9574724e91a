using UnityEngine;


/// <summary>
/// 用于弹出layer(触摸式)
/// 由于layer已经使用过MDragable了，所以这里改成脚本数量限制为1个
/// 由于关卡比较老的原因这里的acion不在这里进行初始化
/// </summary>
public class MTouchForLayer : MDragable
{
    public MAction _firstAction;

    public MAction _secondAcion;

    [Header("弹框")]
    public MLayer _layer;
    
    private bool _isfirstActionOver=false;

    protected override void init()
    {

    }

    protected override void onFingerDown(Vector2 pos)
    {
        Camera.main.GetComponent<MSenceManager>()._mengheiEnter.runAction();
        // The first action plays and then the second; the layer opens when the second starts, and
        // an end opener left by an earlier early release is cleared.
        _firstAction._nextAction = _secondAcion;
        _secondAcion._startCallFunc = _layer.openLayer;
        _secondAcion._overCallFunc = null;
        _firstAction.runAction();
        Camera.main.GetComponent<MSenceManager>()._globalPrompt.stopPrompt();
    }

    protected override void onFingerUp(Vector2 pos)
    {
        // If the finger lifts before setFlag is called, opening moves from the start of the second
        // action to its end.
        if (!_isfirstActionOver)
        {
            _secondAcion._startCallFunc = null;
            _secondAcion._overCallFunc = _layer.openLayer;
        }
    }

    public override void onReset()
    {
        // The chain links are cleared so a reused action does not open the layer again.
        _isfirstActionOver = false;
        _secondAcion._sameTimeAction = null;
        _secondAcion._nextAction = null;
        _firstAction._nextAction = null;
        
    }

    public void setFlag()
    {
        // Only this sets the flag. Until it is set, releasing the finger defers the layer opening.
        _isfirstActionOver = true;
    }
}
