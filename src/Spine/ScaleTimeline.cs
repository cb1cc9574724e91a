/*
 * Applies keyed bone scale for a point in time. Before the first key nothing changes. From the
 * last key on, the last key's values are used. Otherwise it finds the surrounding keys, eases
 * between them with the curve, and multiplies the result by the bone's setup scale. Alpha blends
 * toward that target: current 1, target 2, alpha 0.5 gives 1.5.
 */
namespace Spine {
	public class ScaleTimeline : TranslateTimeline {
		public ScaleTimeline (int frameCount) : base(frameCount) {
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[boneIndex];
			if (time >= frames[frames.Length - ENTRIES]) { // Time is after last frame.
				// The last key's value multiplies the setup scale rather than adding to it.
				bone.scaleX += (bone.data.scaleX * frames[frames.Length + PREV_X] - bone.scaleX) * alpha;
				bone.scaleY += (bone.data.scaleY * frames[frames.Length + PREV_Y] - bone.scaleY) * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frame = Animation.binarySearch(frames, time, ENTRIES);
			float prevX = frames[frame + PREV_X];
			float prevY = frames[frame + PREV_Y];
			float frameTime = frames[frame];
			// Percent through the span: keys at 1s and 2s with time 1.25 give 1 - (-0.75)/(-1) =
			// 0.25, before curve easing.
			float percent = GetCurvePercent(frame / ENTRIES - 1, 1 - (time - frameTime) / (frames[frame + PREV_TIME] - frameTime));

			bone.scaleX += (bone.data.scaleX * (prevX + (frames[frame + X] - prevX) * percent) - bone.scaleX) * alpha;
			bone.scaleY += (bone.data.scaleY * (prevY + (frames[frame + Y] - prevY) * percent) - bone.scaleY) * alpha;
		}
	}
}
