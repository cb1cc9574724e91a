using UnityEngine;

/// <summary>
/// 数学计算接口
/// </summary>
public class MathTool
{
	/// <summary>
	/// 平滑曲线
	/// </summary>
	/// <param name="disVec">移动向量</param>
	/// <param name="duringTime">完成移动的总时间</param>
	/// <param name="curTime">当前累计移动的时间</param>
	/// <returns></returns>
	public static Vector3 smooth (Vector3 disVec, float duringTime, float curTime)
	{
		// Cubic ease. The result goes from zero at curTime 0 to disVec at curTime equal to
		// duringTime, with zero speed at both ends. For example, distance 10, duration 2 and time
		// 1 give 15 * 1 * (0.5 - 0.167) = 5. duringTime must be nonzero, and curTime is expected
		// within [0, duringTime].
		Vector3 allDeltaSpeed = disVec * 12 / duringTime / duringTime / duringTime;
		return allDeltaSpeed * curTime * curTime * (duringTime / 4 - (curTime / 6));
	}

	public static Vector2 smooth (Vector2 disVec, float duringTime, float curTime)
	{
		Vector2 allDeltaSpeed = disVec * 12 / duringTime / duringTime / duringTime;
		return allDeltaSpeed * curTime * curTime * (duringTime / 4 - (curTime / 6));
	}

	public static float smooth (float distence, float duringTime, float curTime)
	{
		float allDeltaSpeed = distence * 12 / duringTime / duringTime / duringTime;
		return allDeltaSpeed * curTime * curTime * (duringTime / 4 - (curTime / 6));
	}

	/// <summary>
	/// 类似弹簧的一维平滑曲线
	/// </summary>
	/// <param name="origin">初始位置</param>
	/// <param name="target">目的位置</param>
	/// <param name="now">当前位置</param>
	/// <param name="oldSpeed">上一帧的速率</param>
	/// <param name="addRate">目标添加的速率</param>
	/// <param name="reduceRate">目标减少的速率</param>
	/// <param name="deltaTime">每帧时间</param>
	/// <returns></returns>
	public static float springSmooth (float origin, float target, float now, float oldSpeed, float addRate, float reduceRate, float deltaTime)
	{
		// Returns the new speed, not a position. addRate pushes toward target, and reduceRate
		// always opposes the sign of oldSpeed. For example, target 10, now 4, oldSpeed 2, rates 5
		// and 1, and deltaTime 0.1 give 2.4.
		if (target - origin == 0) {// 如果目标点和原点一样,就提前终止
			return 0;
		}
		if (target - now < 0) {
			addRate = -addRate;
		} else if (target - now == 0) {
			addRate = 0;
		}
		if (oldSpeed > 0) {
			reduceRate = -reduceRate;
		}
		if (oldSpeed == 0) {
			reduceRate = 0;
		}
		return oldSpeed + (addRate + reduceRate) * deltaTime;
	}

	/// <summary>
	/// 类似弹簧的二维平滑曲线
	/// </summary>
	/// <param name="origin">初始位置</param>
	/// <param name="target">目的位置</param>
	/// <param name="now">当前位置</param>
	/// <param name="oldSpeed">上一帧的速率</param>
	/// <param name="addRateFactor">目标添加的速率系数</param>
	/// <param name="reduceRateFactor">目标减少的速率系数</param>
	/// <param name="deltaTime">每帧时间</param>
	/// <returns></returns>
	public static Vector2 SpringSmooth (Vector2 origin, Vector2 target, Vector2 now, Vector2 oldSpeed, float addRateFactor, float reduceRate, float deltaTime)
	{
		// Rates are split along the origin-to-target direction and passed as magnitudes, so each
		// axis takes its sign from its own target. An axis with no offset gets speed 0.
		Vector2 prespective = (target - origin).normalized;// 视角方向
		Vector2 addRate = addRateFactor * prespective;
		Vector2 reduceRateV = reduceRate * prespective;
		float x = springSmooth (origin.x, target.x, now.x, oldSpeed.x, Mathf.Abs (addRate.x), Mathf.Abs (reduceRateV.x), deltaTime);
		float y = springSmooth (origin.y, target.y, now.y, oldSpeed.y, Mathf.Abs (addRate.y), Mathf.Abs (reduceRateV.y), deltaTime);
		return new Vector2 (x, y);
	}

	/// <summary>
	/// 获得在-180   和 180 之间的角度
	/// </summary>
	/// <param name="angle">Angle.</param>
	public static float MinRotateIn360 (float angle)
	{
		// The result lies in [-180, 180], and exactly ±180 is kept. For example, 370 gives 10 and
		// -540 gives -180.
		if (Mathf.Abs (angle) > 180) {
			if (angle > 0) {
				do {
					angle -= 360;
				} while (angle > 180);
			} else if (angle < 0) {
				do {
					angle += 360;
				} while (angle < -180);
			}	
		}
		return angle;
	}
}
