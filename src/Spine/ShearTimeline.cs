/*
 * Applies keyed bone shear for a point in time. Before the first key nothing changes. From the
 * last key on, the last key's values are used. Otherwise it eases between the surrounding keys
 * with the curve. Keyed shear adds to the bone's setup shear: setup 10 and key 5 give a target of
 * 15, and alpha 0.5 from a current value of 10 lands at 12.5.
 */
namespace Spine {
	public class ShearTimeline : TranslateTimeline {
		public ShearTimeline (int frameCount) : base(frameCount) {
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones.Items[boneIndex];
			if (time >= frames[frames.Length - ENTRIES]) { // Time is after last frame.
				bone.shearX += (bone.data.shearX + frames[frames.Length + PREV_X] - bone.shearX) * alpha;
				bone.shearY += (bone.data.shearY + frames[frames.Length + PREV_Y] - bone.shearY) * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frame = Animation.binarySearch(frames, time, ENTRIES);
			float prevX = frames[frame + PREV_X];
			float prevY = frames[frame + PREV_Y];
			float frameTime = frames[frame];
			// Keys at 1s and 2s with time 1.5 give a raw percent of 0.5, which the curve then
			// reshapes.
			float percent = GetCurvePercent(frame / ENTRIES - 1, 1 - (time - frameTime) / (frames[frame + PREV_TIME] - frameTime));

			bone.shearX += (bone.data.shearX + (prevX + (frames[frame + X] - prevX) * percent) - bone.shearX) * alpha;
			bone.shearY += (bone.data.shearY + (prevY + (frames[frame + Y] - prevY) * percent) - bone.shearY) * alpha;
		}
	}
}
