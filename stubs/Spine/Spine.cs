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

	public abstract class CurveTimeline {
		protected CurveTimeline(int frameCount) { }
		/// <summary>Keys are linear here.</summary>
		public float GetCurvePercent(int frameIndex, float percent) { return percent < 0 ? 0 : percent > 1 ? 1 : percent; }
		public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
	}

	/// <summary>Keys of (time, x, y), ENTRIES floats each; the timelines built on it apply them.</summary>
	public abstract class TranslateTimeline : CurveTimeline {
		public const int ENTRIES = 3;
		protected const int PREV_TIME = -3, PREV_X = -2, PREV_Y = -1, X = 1, Y = 2;
		public int boneIndex;
		public float[] frames;

		public TranslateTimeline(int frameCount) : base(frameCount) {
			frames = new float[frameCount * ENTRIES];
		}
	}
}

namespace Spine.Unity {
	public class SkeletonAnimation : UnityEngine.MonoBehaviour {
		public AnimationState state { get; } = new AnimationState();
		public Skeleton skeleton { get; } = new Skeleton();
		public float timeScale = 1;
	}
}
