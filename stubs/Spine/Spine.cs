// Stand-in for the Spine runtime and its Unity component: it records the animation set on each
// track and puts bones back to their setup values; the timeline base types are written from what
// ScaleTimeline and ShearTimeline use (linear keys, a real binary search).
using System.Collections.Generic;

namespace Spine {
	public class ExposedList<T> {
		public T[] Items = new T[0];
		public int Count;
		public void Add(T item) {
			if (Count == Items.Length) {
				System.Array.Resize(ref Items, Count * 2 + 1);
			}
			Items[Count++] = item;
		}
	}

	public class Event { }

	public class BoneData {
		public float x, y, rotation, scaleX = 1, scaleY = 1, shearX, shearY;
	}

	public class Bone {
		public BoneData data;
		public float x, y, rotation, scaleX, scaleY, shearX, shearY;
		public Bone(BoneData data) {
			this.data = data;
			SetToSetupPose();
		}
		public void SetToSetupPose() {
			x = data.x;
			y = data.y;
			rotation = data.rotation;
			scaleX = data.scaleX;
			scaleY = data.scaleY;
			shearX = data.shearX;
			shearY = data.shearY;
		}
	}

	public class Skeleton {
		public ExposedList<Bone> bones = new ExposedList<Bone>();
		public void SetToSetupPose() {
			for (int i = 0; i < bones.Count; i++) {
				bones.Items[i].SetToSetupPose();
			}
		}
	}

	public class TrackEntry {
		public string animationName;
		public bool loop;
	}

	public class AnimationState {
		public Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
		public float TimeScale = 1;
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			return tracks[trackIndex] = new TrackEntry { animationName = animationName, loop = loop };
		}
		public void ClearTracks() { tracks.Clear(); }
	}

	public class Animation {
		/// <summary>The index of the first key, every step values, whose time is past target.</summary>
		public static int binarySearch(float[] values, float target, int step) {
			int low = 0, high = values.Length / step - 1;
			while (low < high) {
				int middle = (low + high) / 2;
				if (values[middle * step] <= target) {
					low = middle + 1;
				} else {
					high = middle;
				}
			}
			return low * step;
		}
	}

	public interface Timeline {
		void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
	}

	public abstract class CurveTimeline : Timeline {
		protected CurveTimeline(int frameCount) { }
		/// <summary>Keys are linear here.</summary>
		public float GetCurvePercent(int frameIndex, float percent) { return percent < 0 ? 0 : percent > 1 ? 1 : percent; }
		public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
	}

	/// <summary>Keys of (time, x, y); translation moves the bone from its setup position.</summary>
	public class TranslateTimeline : CurveTimeline {
		public const int ENTRIES = 3;
		protected const int PREV_TIME = -3, PREV_X = -2, PREV_Y = -1, X = 1, Y = 2;
		public int boneIndex;
		public float[] frames;

		public TranslateTimeline(int frameCount) : base(frameCount) {
			frames = new float[frameCount * ENTRIES];
		}

		public void SetFrame(int frameIndex, float time, float x, float y) {
			frameIndex *= ENTRIES;
			frames[frameIndex] = time;
			frames[frameIndex + X] = x;
			frames[frameIndex + Y] = y;
		}

		public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha) {
			if (time < frames[0]) {
				return;
			}
			Bone bone = skeleton.bones.Items[boneIndex];
			int frame = Animation.binarySearch(frames, time, ENTRIES);
			float x, y;
			if (time >= frames[frames.Length - ENTRIES]) {
				x = frames[frames.Length + PREV_X];
				y = frames[frames.Length + PREV_Y];
			} else {
				float percent = GetCurvePercent(frame / ENTRIES - 1, (time - frames[frame + PREV_TIME]) / (frames[frame] - frames[frame + PREV_TIME]));
				x = frames[frame + PREV_X] + (frames[frame + X] - frames[frame + PREV_X]) * percent;
				y = frames[frame + PREV_Y] + (frames[frame + Y] - frames[frame + PREV_Y]) * percent;
			}
			bone.x += (bone.data.x + x - bone.x) * alpha;
			bone.y += (bone.data.y + y - bone.y) * alpha;
		}
	}
}

namespace Spine.Unity {
	public class SkeletonAnimation : UnityEngine.MonoBehaviour {
		public AnimationState state = new AnimationState();
		public Skeleton skeleton = new Skeleton();
		public float timeScale = 1;
	}
}
