// Stand-in for Unity's engine services and the components that only show or sound: they keep
// their state (playing, clip, volume, colour, sprite, sorting order) so a run can be read.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime;
		public static float time;
	}

	public static class PlayerPrefs {
		internal static Dictionary<string, int> _values = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue) { return _values.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { _values[key] = value; }
	}

	public static class Debug {
		public static void Log(object message) { Host.print(message + ""); }
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, Android }

	public static class Application {
		/// <summary>
		/// Always Android in this stub, whatever machine runs it; Unity reports the platform
		/// actually running, so editor branches never run here.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static void LoadLevel(string name) { Host.loadScene(name); }
		public static void OpenURL(string url) { Host.print("OpenURL " + url); }
		public static void Quit() { Host.print("Quit"); }
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static bool GetKeyDown(KeyCode key) { return Host._keys.Contains(key); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction {
		internal string sceneName;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public class Texture2D : Object {
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public enum SpriteMeshType { FullRect }

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture, rect = rect, name = texture.name };
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) {
			return Create(texture, rect, pivot);
		}
	}

	/// <summary>Reads the file at once; its texture has the PNG's width and height, or is the 8x8
	/// error texture when the file can't be read.</summary>
	public class WWW : YieldInstruction, IDisposable {
		Texture2D _texture;
		public WWW(string url) {
			_texture = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(url) };
			try {
				byte[] png = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
				_texture = new Texture2D(bigEndian(png, 16), bigEndian(png, 20)) { name = _texture.name };
			} catch (Exception) {
			}
		}
		static int bigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
		public bool isDone { get { return true; } }
		public Texture2D textureNonReadable { get { return _texture; } }
		public void Dispose() { }
	}

	public static class Resources {
		/// <summary>The game's art is missing: a blank texture carrying the name.</summary>
		public static Object Load(string path) { return new Texture2D(64, 64) { name = path }; }
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Takes the first active, enabled camera in creation order and ignores tags, unlike Unity,
		/// which looks for an enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject go in Host._objects) {
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.isActiveAndEnabled) {
						return c;
					}
				}
				return null;
			}
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool playOnAwake = true;
		public bool isPlaying;
		public List<AudioClip> oneShots { get; } = new List<AudioClip>();
		/// <summary>
		/// Play only sets the flag, which stays set until Stop; in Unity isPlaying turns false by
		/// itself when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) {
			oneShots.Add(clip);
			Host.print("Sound " + clip);
		}
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public Color startColor = Color.white;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class EllipsoidParticleEmitter : Behaviour { }

	public class Animator : Behaviour {
		public int playing = -1;
		public void Play(int stateNameHash) { playing = stateNameHash; }
		public void Stop() { playing = -1; }
	}

	public class SpriteRenderer : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
	}

	public class AndroidJavaObject {
		public T GetStatic<T>(string fieldName) { return default(T); }
	}
}
