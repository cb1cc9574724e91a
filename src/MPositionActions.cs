/*
 * Two instant actions on world position: one shifts it by a 2D offset, and the other sets it to a
 * fixed 2D point with z forced to 0.
 */
using UnityEngine;

public class MPositionByInstantAction : MInstantAction {
	/// <summary>
	/// 移动距离
	/// </summary>
	[Header("移动距离")]
	public Vector2 _disPosition;

	protected override void doAction(){
			// The offset has z 0, so the current z is kept.
			_transform.position = new Vector3(_disPosition.x, _disPosition.y, 0) + _transform.position;
	}

}
public class MPositionToInstantAction : MInstantAction {
	/// <summary>
	/// 目标位置
	/// </summary>
	[Header("目标位置")]
	public Vector2 _targetPosition;

	protected override void doAction(){
			_transform.position = new Vector3(_targetPosition.x, _targetPosition.y,0);
	}
	
}
