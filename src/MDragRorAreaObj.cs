/*
 * While a drag is in progress, raises _dragToPosCallfunc whenever the pointer lies inside a
 * target's box. Each box is centred on its target and sized by the matching _targetSizes entry.
 * Targets are checked in order and at most one match fires per drag event.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 抓取到某一特定条件时进入固定点
/// </summary>
public class MDragRorAreaObj : MDragObj {
    [Header("目标")]
    public Transform[] _targets;                         // 目标点
    [Header("目标大小")]
    public Vector2[] _targetSizes;                       // 目标点相对于目标点的有效区大小
	protected override void onDragMoveed(Vector2 pos) {
		for (int i = 0; i < _targets.Length; i++) {
            Vector2 dis = new Vector2(_targets[i].position.x, _targets[i].position.y) - pos;
            // A size of (100, 50) accepts points up to 50 across and 25 up or down from the
            // target's centre.
            if (Mathf.Abs(dis.x) <= _targetSizes[i].x / 2 && Mathf.Abs(dis.y) <= _targetSizes[i].y / 2) {
                OnfixedPoint(pos);
                return;
            }
        }
	}

    /// <summary>
    /// 运行到固定点时处理
    /// </summary>
    /// <param name="pos"></param>
    protected virtual void OnfixedPoint(Vector2 pos) {
        if (_dragToPosCallfunc != null) {
            _dragToPosCallfunc(_toolId);
        }
    }

}
