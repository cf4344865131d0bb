// Stand-in for the Unity engine and Unity Ads: just what the scripts call, done plainly, plus Engine.Frame
// for the host. No ad is shown: Show answers with the result that the host sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
#pragma warning disable 660, 661

namespace UnityEngine {
	public class Object {
		static int ids;
		int id = ++ids;
		internal bool dead;
		public string name;

		public int GetInstanceID() => id;
		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool na = (object)a == null || a.dead, nb = (object)b == null || b.dead;
			return na || nb ? na == nb : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		internal virtual void Kill() => dead = true;
		/// <summary>
		/// The object is marked destroyed at once, so it equals null straight after the call. Unity
		/// instead finishes destruction after the current frame's updates.
		/// </summary>
		public static void Destroy(Object o) { if (o != null) o.Kill(); }
		public static void Destroy(Object o, float t) => Engine.timers.Add((Time.time + t, o, () => Destroy(o)));

		// Clones the hierarchy; fields pointing into it point into the clone, lists are copied.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new();
			GameObject c = go.Clone(map);
			foreach (Component k in map.Values.OfType<Component>().ToList())
				for (Type t = k.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object v = f.GetValue(k);
						if (v is IList l) {
							v = l is Array a ? a.Clone() : Activator.CreateInstance(v.GetType(), v);
							l = (IList)v;
							for (int i = 0; i < l.Count; i++) l[i] = Map(map, l[i]);
						}
						f.SetValue(k, Map(map, v));
					}
			// The clone is always made active. Unity keeps the original's active state, so an
			// inactive original gives an inactive clone.
			c.active = true;
			c.name += "(Clone)";
			c.transform.position = position;
			c.transform.rotation = rotation;
			return map[original];
		}
		static object Map(Dictionary<Object, Object> map, object v) => v is Object o && map.TryGetValue(o, out Object n) ? n : v;
		internal Object Copy() { var c = (Object)MemberwiseClone(); c.id = ++ids; return c; }
	}

	public sealed class GameObject : Object {
		internal static List<GameObject> all = new();
		internal List<Component> comps = new();
		internal List<GameObject> kids = new();
		internal GameObject up;
		internal bool active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) { this.name = name; all.Add(this); AddComponent<Transform>(); }

		public Transform transform => GetComponent<Transform>();
		public bool activeSelf => active;
		public bool activeInHierarchy => !dead && active && (up == null || up.activeInHierarchy);
		public void SetActive(bool value) => active = value;

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public T AddComponent<T>() where T : Component, new() {
			// A RectTransform takes the place of the Transform.
			if (typeof(Transform).IsAssignableFrom(typeof(T))) comps.RemoveAll(c => c is Transform);
			T k = new T { gameObject = this };
			comps.Add(k);
			return k;
		}
		public void SendMessage(string method, params object[] args) {
			foreach (MonoBehaviour b in comps.OfType<MonoBehaviour>().ToList()) Engine.Send(b, method, args);
		}

		public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

		internal void SetParent(GameObject p) {
			up?.kids.Remove(this);
			up = p;
			p?.kids.Add(this);
		}
		internal GameObject Clone(Dictionary<Object, Object> map) {
			var c = (GameObject)Copy();
			map[this] = c;
			all.Add(c);
			c.up = null;
			c.comps = comps.Select(k => (Component)(map[k] = k.Copy())).ToList();
			c.kids = new();
			foreach (GameObject k in kids) k.Clone(map).SetParent(c);
			return c;
		}
		internal override void Kill() {
			base.Kill();
			foreach (Component c in comps) c.dead = true;
			foreach (GameObject k in kids.ToList()) k.Kill();
			SetParent(null);
			all.Remove(this);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		internal override void Kill() { base.Kill(); gameObject.comps.Remove(this); }
	}

	public class MonoBehaviour : Component {
		public bool enabled = true;
		public void Invoke(string method, float time) => Engine.timers.Add((Time.time + time, this, () => Engine.Send(this, method)));
		public void StartCoroutine(string method) {
			var e = (IEnumerator)Engine.Send(this, method);
			if (e.MoveNext()) Engine.routines.Add((this, e));
		}
	}

	public class WaitForEndOfFrame { }

	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Vector3 localScale;
		// Rotation is kept apart from the parent's: no parent here is turned.
		public Quaternion rotation;
		public Quaternion localRotation => rotation;

		public Transform parent {
			get => gameObject.up?.transform;
			set { Vector3 p = position; gameObject.SetParent(value?.gameObject); position = p; }
		}
		public Vector3 position {
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}
		public Vector3 forward {
			get { float y = rotation.eulerAngles.y * MathF.PI / 180; return new Vector3(MathF.Sin(y), 0, MathF.Cos(y)); }
		}
		public void Rotate(float x, float y, float z) => rotation.eulerAngles += new Vector3(x, y, z);
		public IEnumerator GetEnumerator() => gameObject.kids.Select(k => k.transform).GetEnumerator();
		public Transform FindChild(string name) => gameObject.kids.FirstOrDefault(k => k.name == name)?.transform;
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}

	// The host's loop, the one call here that is not Unity's.
	public static class Engine {
		internal static List<(float time, Object owner, Action run)> timers = new();
		internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new();
		static HashSet<MonoBehaviour> started = new();
		static HashSet<(Collider, Collider)> touching = new();

		internal static object Send(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
		internal static List<T> Live<T>() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToList();
		static bool Runs(MonoBehaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy;

		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var waiting = routines.ToList();
			List<MonoBehaviour> behaviours = Live<MonoBehaviour>();
			foreach (MonoBehaviour b in behaviours) if (Runs(b) && started.Add(b)) Send(b, "Start");
			foreach (MonoBehaviour b in behaviours) if (Runs(b)) Send(b, "Update");
			foreach (var t in timers.Where(t => t.time <= Time.time).ToList()) {
				timers.Remove(t);
				if (t.owner != null) t.run();
			}
			foreach (var r in waiting)
				if (r.owner == null || !r.owner.gameObject.activeInHierarchy || !r.routine.MoveNext()) routines.Remove(r);

			// Bodies only move by their velocity. There is no gravity, although Unity Rigidbodies
			// fall by default, and no collision response.
			foreach (Rigidbody rb in Live<Rigidbody>()) rb.transform.position += rb.velocity * deltaTime;
			HashSet<(Collider, Collider)> now = new();
			List<BoxCollider> boxes = Live<BoxCollider>();
			foreach (BoxCollider body in boxes.Where(b => b.GetComponent<Rigidbody>() != null))
				foreach (BoxCollider trigger in boxes.Where(b => b.isTrigger && b.gameObject != body.gameObject))
					if (body != null && trigger != null && Overlap(body, trigger) && now.Add((body, trigger)) && !touching.Contains((body, trigger))) {
						trigger.gameObject.SendMessage("OnTriggerEnter", body);
						body.gameObject.SendMessage("OnTriggerEnter", trigger);
					}
			touching = now;
		}
		static bool Overlap(BoxCollider a, BoxCollider b) {
			Vector3 d = a.transform.position + a.center - b.transform.position - b.center, s = a.size + b.size;
			return Mathf.Abs(d.x) * 2 < s.x && Mathf.Abs(d.y) * 2 < s.y && Mathf.Abs(d.z) * 2 < s.z;
		}
	}

	public static class Time {
		public static float deltaTime, time;
	}

	public enum TouchPhase { Began, Moved }
	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}
	public static class Input {
		// Set by the host.
		public static Touch[] touches = new Touch[0];
	}

	public static class Random {
		static System.Random r = new();
		public static int seed { set => r = new System.Random(value); }
		public static int Range(int min, int max) => r.Next(min, max);
		public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
	}

	public static class Mathf {
		public static float Abs(float f) => Math.Abs(f);
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2();
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3();
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta) {
			Vector3 d = target - current;
			return d.magnitude <= maxDelta ? target : current + d / d.magnitude * maxDelta;
		}
		// Eases toward the target, most of the way in about smoothTime.
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime) {
			velocity = (target - current) / smoothTime;
			return Lerp(current, target, Time.deltaTime / smoothTime);
		}
	}

	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion identity => new Quaternion();
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color Lerp(Color x, Color y, float t) {
			t = Math.Clamp(t, 0, 1);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Resources {
		// The object of that name that the host made, else a blank placeholder (missing art).
		public static Object Load(string path) {
			GameObject g = GameObject.all.FirstOrDefault(o => o.name == path);
			// An unknown name gives a new inactive placeholder here. Unity's Resources.Load
			// returns null.
			if (g == null) { g = new GameObject(path); g.active = false; }
			return g;
		}
	}

	public static class Application {
		static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RoadGame");
		public static string loadedLevelName = "";
		public static string persistentDataPath { get => Directory.CreateDirectory(path).FullName; set => path = value; }

		// Ends the current scene; the host builds the next one.
		public static void LoadLevel(string name) {
			// Every object is destroyed at once and no scene is loaded. Unity loads the named
			// scene, with objects marked DontDestroyOnLoad surviving.
			foreach (GameObject g in GameObject.all.ToList()) Object.Destroy(g);
			loadedLevelName = name;
		}
	}

	public enum RPCMode { Others }
	public class RPC : Attribute { }

	public static class Network {
		// Set by the host; both false in single player.
		public static bool isServer, isClient;
		/// <summary>
		/// The group is ignored and the clone is only made locally, with nothing sent to other
		/// peers.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) => Object.Instantiate(prefab, position, rotation);
	}

	// No server: an RPC to others reaches the scene's copies that are not this peer's.
	public class NetworkView : Component {
		public bool isMine = true;
		public void RPC(string name, RPCMode mode, params object[] args) {
			foreach (NetworkView v in Engine.Live<NetworkView>())
				if (v != this && !v.isMine) v.gameObject.SendMessage(name, args);
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1;
		public void AddForce(Vector3 force) => velocity += force / mass * Time.deltaTime;
	}
	public class Collider : Component {
		public bool isTrigger;
	}
	public class BoxCollider : Collider {
		public Vector3 center, size;
	}

	public class AudioSource : Component {
		public float volume, pitch;
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
	public class AudioListener : Component { }

	public class Animation : Component {
		public string clip = "";
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Play(string name) { clip = name; isPlaying = true; }
		public bool IsPlaying(string name) => isPlaying && clip == name;
	}

	public class Shader : Object {
		/// <summary>
		/// Any name gives a new Shader, and every call returns a different object. Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}
	public class Material {
		public Shader shader;
	}
	public class Renderer : Component {
		public Material material = new();
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer {
		public float startWidth = 1, endWidth = 1;
	}

	public static class Social {
		// What was reported, by achievement id.
		public static Dictionary<string, double> reported = new();
		public static void ReportProgress(string id, double progress, Action<bool> callback) {
			reported[id] = progress;
			// Nothing is sent to a service. The callback always reports success, and runs before
			// ReportProgress returns.
			callback(true);
		}
	}
}

namespace UnityEngine.UI {
	public class Image : Component {
		public Color color;
	}
	public class Text : Component {
		public string text;
		public RectTransform rectTransform => (RectTransform)transform;
	}
}

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		// The host's hooks: whether an ad is ready, and what the next ad answers.
		public static bool ready;
		public static ShowResult result = ShowResult.Finished;

		public static void Initialize(string gameId, bool testMode) => ready = true;
		public static bool IsReady() => ready;
		/// <summary>
		/// No ad plays. The callback runs before Show returns, with the host's result.
		/// </summary>
		public static void Show(string placement, ShowOptions options) => options.resultCallback(result);
	}
}
