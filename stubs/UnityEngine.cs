// Stand-in for the Unity engine: just what the scripts call, done plainly, plus Engine.Frame for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int ids;
		int id = ++ids;
		internal bool dead;
		public string name;

		public int GetInstanceID() { return id; }
		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool na = (object)a == null || a.dead, nb = (object)b == null || b.dead;
			return na || nb ? na == nb : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal virtual void Kill() { dead = true; }
		public static void Destroy(Object o) { if (o != null) o.Kill(); }
		public static void Destroy(Object o, float t) { Engine.timers.Add((Time.time + t, o, () => Destroy(o))); }

		/// <summary>Clones the hierarchy; fields pointing into it point into the clone, lists are copied.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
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
			c.active = true;
			c.name += "(Clone)";
			c.transform.position = position;
			c.transform.rotation = rotation;
			return map[original];
		}
		static object Map(Dictionary<Object, Object> map, object v) { return v is Object o && map.TryGetValue(o, out Object n) ? n : v; }
		internal Object Copy() { var c = (Object)MemberwiseClone(); c.id = ++ids; return c; }
	}

	public sealed class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> comps = new List<Component>();
		internal List<GameObject> kids = new List<GameObject>();
		internal GameObject up;
		internal bool active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) { this.name = name; all.Add(this); AddComponent<Transform>(); }

		public Transform transform { get { return GetComponent<Transform>(); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !dead && active && (up == null || up.activeInHierarchy); } }
		public void SetActive(bool value) { active = value; }

		public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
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

		public static GameObject Find(string name) { return all.FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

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
			c.kids = new List<GameObject>();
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
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		internal override void Kill() { base.Kill(); gameObject.comps.Remove(this); }
	}

	public class MonoBehaviour : Component {
		public bool enabled = true;
		public void Invoke(string method, float time) { Engine.timers.Add((Time.time + time, this, () => Engine.Send(this, method))); }
		public void StartCoroutine(string method) {
			var e = (IEnumerator)Engine.Send(this, method);
			if (e.MoveNext()) Engine.routines.Add((this, e));
		}
	}

	public class WaitForEndOfFrame { }

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		Vector3 euler;

		public Transform parent {
			get { return gameObject.up?.transform; }
			set { Vector3 p = position; Quaternion r = rotation; gameObject.SetParent(value?.gameObject); position = p; rotation = r; }
		}
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
		public Quaternion localRotation { get { return new Quaternion { eulerAngles = euler }; } }
		public Quaternion rotation {
			get { return parent == null ? localRotation : new Quaternion { eulerAngles = parent.rotation.eulerAngles + euler }; }
			set { euler = parent == null ? value.eulerAngles : value.eulerAngles - parent.rotation.eulerAngles; }
		}
		public Vector3 forward {
			get { float y = rotation.eulerAngles.y * MathF.PI / 180; return new Vector3(MathF.Sin(y), 0, MathF.Cos(y)); }
		}
		public void Rotate(float x, float y, float z) { euler += new Vector3(x, y, z); }
		public Transform FindChild(string name) { return gameObject.kids.FirstOrDefault(k => k.name == name)?.transform; }
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}

	/// <summary>The host's loop, the one call here that is not Unity's.</summary>
	public static class Engine {
		internal static List<(float time, Object owner, Action run)> timers = new List<(float, Object, Action)>();
		internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static object Send(object target, string method, params object[] args) {
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
		}
		static List<T> Live<T>() { return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToList(); }
		static bool Runs(MonoBehaviour b) { return b != null && b.enabled && b.gameObject.activeInHierarchy; }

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

			foreach (Rigidbody rb in Live<Rigidbody>()) rb.transform.position += rb.velocity * deltaTime;
			var now = new HashSet<(Collider, Collider)>();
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

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}
	public static class Input {
		/// <summary>Set by the host.</summary>
		public static Touch[] touches = new Touch[0];
	}

	public static class Random {
		static System.Random r = new System.Random();
		static int s;
		public static int seed { get { return s; } set { r = new System.Random(s = value); } }
		public static int Range(int min, int max) { return r.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)r.NextDouble() * (max - min); }
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(); } }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(); } }
		public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }

		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta) {
			Vector3 d = target - current;
			return d.magnitude <= maxDelta ? target : current + d / d.magnitude * maxDelta;
		}
		// A critically damped spring toward the target.
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime) {
			float omega = 2 / smoothTime, x = omega * Time.deltaTime, e = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
			Vector3 change = current - target, temp = (velocity + change * omega) * Time.deltaTime;
			velocity = (velocity - temp * omega) * e;
			return target + (change + temp) * e;
		}
	}

	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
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
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Resources {
		/// <summary>The object of that name that the host made, else a blank placeholder (missing art).</summary>
		public static Object Load(string path) {
			GameObject g = GameObject.all.FirstOrDefault(o => o.name == path);
			if (g == null) { g = new GameObject(path); g.active = false; }
			return g;
		}
	}

	public static class Application {
		static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RoadGame");
		public static string loadedLevelName = "";
		public static string persistentDataPath { get { return Directory.CreateDirectory(path).FullName; } set { path = value; } }

		/// <summary>Ends the current scene; the host builds the next one.</summary>
		public static void LoadLevel(string name) {
			foreach (GameObject g in GameObject.all.ToList()) Object.Destroy(g);
			loadedLevelName = name;
		}
	}

	public enum RPCMode { Server, Others, All }
	public class RPC : Attribute { }

	public static class Network {
		/// <summary>Set by the host; both false in single player.</summary>
		public static bool isServer, isClient;
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return Object.Instantiate(prefab, position, rotation); }
	}

	/// <summary>No server: an RPC to others reaches the scene's copies that are not this peer's.</summary>
	public class NetworkView : Component {
		public bool isMine = true;
		public void RPC(string name, RPCMode mode, params object[] args) {
			foreach (NetworkView v in GameObject.all.SelectMany(g => g.comps.OfType<NetworkView>()).ToList())
				if (v != this && !v.isMine) v.gameObject.SendMessage(name, args);
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1;
		public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
	}
	public class Collider : Component {
		public bool isTrigger;
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = new Vector3(1, 1, 1);
	}

	public class AudioSource : Component {
		public float volume = 1, pitch = 1;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
	public class AudioListener : Component { }

	public class Animation : Component {
		public string clip = "";
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Play(string name) { clip = name; isPlaying = true; }
		public bool IsPlaying(string name) { return isPlaying && clip == name; }
	}

	public class Shader : Object {
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Material {
		public Shader shader;
	}
	public class Renderer : Component {
		public Material material = new Material();
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer {
		public float startWidth = 1, endWidth = 1;
	}

	public static class Social {
		/// <summary>What was reported, by achievement id.</summary>
		public static Dictionary<string, double> reported = new Dictionary<string, double>();
		public static void ReportProgress(string id, double progress, Action<bool> callback) {
			reported[id] = progress;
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
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}
}
