/*
 * Moves the transform along the parabola y = a*x*x + b*x + c through three points: the start, a
 * middle point and an end point. The middle and end points are offsets from where the object
 * stands when the run begins. Time drives x only: x accelerates for the first half of _duringTime
 * and decelerates for the second half, and y is read from the curve.
 */
using UnityEngine;

public class MParaBolaByAction:MIntervalAction
{
    /// <summary>
    /// 目标距离。
    /// </summary>
    public Vector2 _targetDis;
    /// <summary>
    /// 中点距离。
    /// </summary>
    public Vector2 _midDis;

    /// <summary>
    /// 目标位置。
    /// </summary>
    private Vector2 _targetPos;
    /// <summary>
    /// 中点坐标。
    /// </summary>
    private Vector2 _midPos;
    /// <summary>
    /// 初始位置。
    /// </summary>
    private Vector2 _originPos;
    /// <summary>
    /// a系数。
    /// </summary>
    private float a;
    /// <summary>
    /// b系数。
    /// </summary>
    private float b;
    /// <summary>
    /// c系数。
    /// </summary>
    private float c;
    /// <summary>
    /// x轴加速度。
    /// </summary>
    private float _accSpeedX;

    protected override void doBeforeRun()
    {
        _originPos = new Vector2(_transform.position.x, _transform.position.y);
        _targetPos = _originPos + _targetDis;
        _midPos = _originPos + _midDis;

        // The three points need distinct x values, because every pairwise x difference is a
        // divisor here.
        a = (_originPos.y - _midPos.y) / (_originPos.x - _midPos.x) / (_originPos.x - _targetPos.x) - (_midPos.y - _targetPos.y) / (_midPos.x - _targetPos.x) / (_originPos.x - _targetPos.x);
        b = ((a*(_originPos.x*_originPos.x-_midPos.x*_midPos.x))-_originPos.y+_midPos.y)/(_midPos.x-_originPos.x);
        c = _originPos.y - a * _originPos.x * _originPos.x - b * _originPos.x;
        // The acceleration is set so that half the x distance is covered at half time. Example: dx
        // 4 over 2 seconds gives 4, and at t = 1, x has moved 2.
        _accSpeedX = (_targetPos.x- _originPos.x) * 4 / _duringTime / _duringTime;
    }

    protected override void doAction()
    {
        if (_timeSincePlay<=_duringTime/2)
        {
            float x_ = _accSpeedX * _timeSincePlay * _timeSincePlay / 2 + _originPos.x;
            _transform.position = new Vector3(x_, a * x_ * x_ + b * x_ + c, 0);
        }
        else if (_timeSincePlay>=_duringTime)
        {
            // At or past the end, the object snaps exactly to the target.
            _transform.position = new Vector3(_targetPos.x, _targetPos.y, 0);
        }
        else
        {
            // Mirrors the first half, measured back from the target, so the object arrives with
            // zero x speed.
            float x_ = _targetPos.x - _accSpeedX * (_duringTime - _timeSincePlay) * (_duringTime - _timeSincePlay) / 2;
            _transform.position = new Vector3(x_, a * x_ * x_ + b * x_ + c, 0);
        }
    }
}
