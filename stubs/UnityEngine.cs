// Stand-in for the Unity engine: what the game's scripts call, and what a host needs to run them.
// Nothing is drawn and no sound is heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object {
		public string name;
		internal bool destroyed;
		static List<KeyValuePair<float, Object>> timed = new List<KeyValuePair<float, Object>> ();

		/// <summary>
		/// Only a GameObject can be cloned here; Unity's Instantiate also takes a component. Awake
		/// is called on every copied script, active or not, whereas Unity calls it only on active
		/// objects and waits until activation for the rest.
		/// </summary>
		public static Object Instantiate (Object original) {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object> ();
			GameObject copy = Clone ((GameObject)original, null, copies);
			foreach (KeyValuePair<Object, Object> pair in copies.ToArray ()) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields (pair.Key, pair.Value, copies);
				}
			}
			foreach (MonoBehaviour behaviour in copy.transform.GetComponentsInChildren<MonoBehaviour> (true)) {
				behaviour.Call ("Awake");
			}
			return copy;
		}

		static GameObject Clone (GameObject source, Transform parent, Dictionary<Object, Object> copies) {
			// The copy keeps the source's name; Unity appends (Clone).
			GameObject copy = new GameObject (source.name);
			copy.layer = source.layer;
			copy.SetActive (source.activeSelf);
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copies [source] = copy;
			copies [source.transform] = copy.transform;
			foreach (Component component in source.components) {
				if (!(component is Transform)) {
					Component added = (Component)Activator.CreateInstance (component.GetType ());
					copy.Attach (added, false);
					copies [component] = added;
				}
			}
			foreach (Transform child in source.transform.children) {
				Clone (child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		// What Unity would serialize: public fields, and the engine's own state. References into the
		// original point at the copy.
		static void CopyFields (Object source, Object copy, Dictionary<Object, Object> copies) {
			for (Type type = source.GetType (); type != typeof (Component); type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.IsPublic || type.Assembly == typeof (Object).Assembly) {
						object value = field.GetValue (source);
						Object copied;
						field.SetValue (copy, value is Object && copies.TryGetValue ((Object)value, out copied) ? copied : value);
					}
				}
			}
		}

		/// <summary>
		/// A time of 0 destroys at once here, and the cast allows only GameObjects. Unity waits
		/// until the end of the frame and can also destroy a component.
		/// </summary>
		public static void Destroy (Object obj, float t = 0) {
			if (t > 0) {
				timed.Add (new KeyValuePair<float, Object> (Time.time + t, obj));
				return;
			}
			GameObject gameObject = (GameObject)obj;
			gameObject.destroyed = true;
			gameObject.transform.parent = null;
			gameObject.Remove ();
		}

		internal static void DestroyTimed () {
			foreach (KeyValuePair<float, Object> pair in timed.ToArray ()) {
				if (Time.time >= pair.Key) {
					timed.Remove (pair);
					Destroy (pair.Value);
				}
			}
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject> ();
		internal List<Component> components = new List<Component> ();
		public int layer;
		public Transform transform;
		bool active = true;

		public GameObject (string name) {
			this.name = name;
			transform = new Transform ();
			Attach (transform, false);
			scene.Add (this);
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes here; Unity also sends OnEnable or OnDisable, and Awake on first
		/// activation.
		/// </summary>
		public void SetActive (bool value) {
			active = value;
		}

		public T AddComponent<T> () where T : Component, new () {
			T component = new T ();
			Attach (component, true);
			return component;
		}

		internal void Attach (Component component, bool awake) {
			component.gameObject = this;
			components.Add (component);
			if (awake && component is MonoBehaviour) {
				((MonoBehaviour)component).Call ("Awake");
			}
		}

		public T GetComponent<T> () where T : Component {
			return components.OfType<T> ().FirstOrDefault ();
		}

		public static GameObject Find (string name) {
			return scene.Find (o => o.name == name && o.activeInHierarchy);
		}

		// Takes the object and its children out of the scene: destroyed, or kept as an asset.
		internal void Remove () {
			foreach (Transform child in transform.children) {
				child.gameObject.destroyed |= destroyed;
				child.gameObject.Remove ();
			}
			scene.Remove (this);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive) where T : Component {
			List<T> found = new List<T> ();
			Collect (gameObject, includeInactive, found);
			return found.ToArray ();
		}

		static void Collect<T> (GameObject o, bool includeInactive, List<T> found) {
			if (includeInactive || o.activeInHierarchy) {
				found.AddRange (o.components.OfType<T> ());
				foreach (Transform child in o.transform.children) {
					Collect (child.gameObject, includeInactive, found);
				}
			}
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		internal List<Transform> children = new List<Transform> ();
		Transform parentTransform;

		public Vector3 position {
			// World position is the sum of the parents' local positions; Unity also applies their
			// rotation and scale.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent {
			get { return parentTransform; }
			// The local position is kept, so the world position shifts with the new parent;
			// Unity's parent setter keeps the world position instead.
			set {
				if (parentTransform != null) {
					parentTransform.children.Remove (this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add (this);
				}
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild (int index) {
			return children [index];
		}
	}

	public class MonoBehaviour : Component {
		class Coroutine {
			public MonoBehaviour owner;
			public IEnumerator routine;
			public float wake;
		}

		static List<Coroutine> coroutines = new List<Coroutine> ();
		public bool enabled = true;
		internal bool started;

		public bool isActiveAndEnabled {
			get { return enabled && !gameObject.destroyed && gameObject.activeInHierarchy; }
		}

		public static void print (object message) {
			Console.Error.WriteLine (message);
		}

		public void StartCoroutine (IEnumerator routine) {
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			coroutines.Add (coroutine);
			Resume (coroutine);
		}

		static void Resume (Coroutine coroutine) {
			if (!coroutine.routine.MoveNext ()) {
				coroutines.Remove (coroutine);
				return;
			}
			WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
			coroutine.wake = Time.time + (wait == null ? 0 : wait.seconds);
		}

		// Coroutines end with their object, as in Unity.
		internal static void RunCoroutines () {
			foreach (Coroutine coroutine in coroutines.ToArray ()) {
				if (!coroutine.owner.isActiveAndEnabled) {
					coroutines.Remove (coroutine);
				} else if (Time.time >= coroutine.wake) {
					Resume (coroutine);
				}
			}
		}

		internal void Call (string method, params object[] args) {
			MethodInfo info = GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null) {
				info.Invoke (this, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
	}

	public class Camera : Component {
		const float ScreenWidth = 800, ScreenHeight = 480;
		public static Camera main;
		public float orthographicSize = 5;

		public Vector3 ScreenToWorldPoint (Vector3 position) {
			// Uses a fixed 800 x 480 screen; Unity uses the real screen size.
			float unit = orthographicSize * 2 / ScreenHeight;
			Vector3 center = transform.position;
			return new Vector3 (center.x + (position.x - ScreenWidth / 2) * unit, center.y + (position.y - ScreenHeight / 2) * unit, center.z + position.z);
		}
	}

	public abstract class Collider2D : Component {
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)> ();
		public Vector2 offset;

		internal abstract Rect bounds { get; }

		public bool OverlapPoint (Vector2 point) {
			return bounds.Contains (point);
		}

		// Trigger messages for boxes on active objects that begin or stop overlapping. A box that is
		// destroyed or switched off leaves with no message.
		internal static void Step () {
			// Any two boxes on different objects trigger here; Unity sends trigger messages only
			// when a collider is a trigger and a Rigidbody2D is involved.
			List<Collider2D> boxes = GameObject.scene.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<Collider2D> ()).ToList ();
			HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();
			for (int i = 0; i < boxes.Count; i++) {
				for (int j = i + 1; j < boxes.Count; j++) {
					if (boxes [i].gameObject != boxes [j].gameObject && boxes [i].bounds.Overlaps (boxes [j].bounds)) {
						touching.Add ((boxes [i], boxes [j]));
						if (!contacts.Contains ((boxes [i], boxes [j]))) {
							Send ("OnTriggerEnter2D", boxes [i], boxes [j]);
						}
					}
				}
			}
			foreach ((Collider2D a, Collider2D b) in contacts) {
				if (!touching.Contains ((a, b)) && boxes.Contains (a) && boxes.Contains (b)) {
					Send ("OnTriggerExit2D", a, b);
				}
			}
			contacts = touching;
		}

		static void Send (string message, Collider2D a, Collider2D b) {
			foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) }) {
				foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour> ().ToArray ()) {
					behaviour.Call (message, other);
				}
			}
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2 (1, 1);

		internal override Rect bounds {
			get {
				Vector3 center = transform.position;
				// Bounds ignore the transform's scale and rotation; Unity's box scales with them.
				return new Rect (center.x + offset.x - size.x / 2, center.y + offset.y - size.y / 2, size.x, size.y);
			}
		}
	}

	public class SpriteRenderer : Component {
		public Color color = new Color (1, 1, 1, 1);
	}

	public class TextMesh : Component {
		public string text;
	}

	public class AudioClip : Object {
	}

	// There is no sound device: a source only keeps whether it is playing.
	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = clip != null;
		}

		public void Pause () {
			isPlaying = false;
		}

		public void PlayOneShot (AudioClip clip) {
		}
	}

	public class TextAsset : Object {
		public string text;

		public TextAsset (string text) {
			this.text = text;
		}
	}

	public static class Resources {
		static Dictionary<string, Object> assets = new Dictionary<string, Object> ();

		// A sound that was never put there is a blank clip of that name.
		public static T Load<T> (string path) where T : Object {
			Object asset;
			// Unity returns null for any path it lacks.
			if (!assets.TryGetValue (path, out asset) && typeof (T) == typeof (AudioClip)) {
				asset = new AudioClip { name = path };
			}
			return asset as T;
		}

		// Host: an asset under that path. A GameObject leaves the scene and is a prefab.
		public static void Put (string path, Object asset) {
			if (asset is GameObject) {
				((GameObject)asset).Remove ();
			}
			assets [path] = asset;
		}
	}

	public static class LayerMask {
		static string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "GameUI" };

		public static int NameToLayer (string layerName) {
			return Array.IndexOf (layers, layerName);
		}
	}

	public static class Random {
		static System.Random random = new System.Random ();

		public static void InitState (int seed) {
			random = new System.Random (seed);
		}

		public static int Range (int min, int max) {
			return random.Next (min, max);
		}

		public static float Range (float min, float max) {
			return min + (float)random.NextDouble () * (max - min);
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;

		public static float Clamp (float value, float min, float max) {
			return Math.Clamp (value, min, max);
		}

		public static float Clamp01 (float value) {
			return Math.Clamp (value, 0, 1);
		}

		public static float Cos (float f) {
			return (float)Math.Cos (f);
		}

		public static int Min (int a, int b) {
			return Math.Min (a, b);
		}

		public static int CeilToInt (float f) {
			return (int)Math.Ceiling (f);
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator - (Vector2 a, Vector2 b) {
			return new Vector2 (a.x - b.x, a.y - b.y);
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}

		public static implicit operator Vector3 (Vector2 v) {
			return new Vector3 (v.x, v.y, 0);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains (Vector2 point) {
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}

		public bool Overlaps (Rect other) {
			return other.x < x + width && x < other.x + other.width && other.y < y + height && y < other.y + other.height;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color Lerp (Color from, Color to, float t) {
			return new Color (from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}

	public static class Time {
		public static float deltaTime, time, timeScale = 1;
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	// Saved as key=value lines in the working folder, read back on the next run.
	public static class PlayerPrefs {
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, int> values = File.Exists (FileName) ? File.ReadAllLines (FileName).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1])) : new Dictionary<string, int> ();

		public static int GetInt (string key, int defaultValue) {
			int value;
			return values.TryGetValue (key, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value) {
			values [key] = value;
		}

		/// <summary>
		/// Values reach the file only here; Unity also writes them when the application quits.
		/// </summary>
		public static void Save () {
			File.WriteAllLines (FileName, values.Select (p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll () {
			values.Clear ();
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Escape, P }

	public struct Touch {
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	// The mouse is simulated from the first touch, as Unity does on a touch screen.
	public static class Input {
		internal static List<Touch> touches = new List<Touch> ();
		static Vector3 lastMouse;
		static KeyCode? key;

		public static int touchCount {
			get { return touches.Count; }
		}

		public static Touch GetTouch (int index) {
			return touches [index];
		}

		public static Vector3 mousePosition {
			get { return touches.Count > 0 ? (Vector3)touches [0].position : lastMouse; }
		}

		/// <summary>
		/// The button number is ignored here; in Unity only button 0 follows the first touch.
		/// </summary>
		public static bool GetMouseButtonDown (int button) {
			return touches.Count > 0 && touches [0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButton (int button) {
			return touches.Count > 0 && touches [0].phase != TouchPhase.Ended;
		}

		public static bool GetMouseButtonUp (int button) {
			return touches.Count > 0 && touches [0].phase == TouchPhase.Ended;
		}

		public static bool GetKeyDown (KeyCode code) {
			return key == code;
		}

		// Host: a finger put down (Began), moved (Moved) or lifted (Ended) before the next frame.
		public static void SetTouch (int fingerId, Vector2 position, TouchPhase phase) {
			int index = touches.FindIndex (t => t.fingerId == fingerId);
			Touch touch = index < 0 || phase == TouchPhase.Began ? new Touch { fingerId = fingerId, position = position } : touches [index];
			touch.deltaPosition = position - touch.position;
			touch.position = position;
			touch.phase = phase;
			if (index < 0) {
				touches.Add (touch);
			} else {
				touches [index] = touch;
			}
		}

		// Host: a key pressed before the next frame.
		public static void PressKey (KeyCode code) {
			key = code;
		}

		internal static void NextFrame () {
			if (touches.Count > 0) {
				lastMouse = touches [0].position;
			}
			touches.RemoveAll (t => t.phase == TouchPhase.Ended);
			for (int i = 0; i < touches.Count; i++) {
				touches [i] = new Touch { fingerId = touches [i].fingerId, position = touches [i].position, phase = TouchPhase.Stationary };
			}
			key = null;
		}
	}

	public static class Application {
		public static bool isEditor;
		public static string loadedLevelName, capturedScreenshot;

		// There is no other scene here: the name is kept.
		public static void LoadLevel (string name) {
			loadedLevelName = name;
		}

		// There is no renderer: the file's name is kept.
		public static void CaptureScreenshot (string filename) {
			capturedScreenshot = filename;
		}

		// Host: an empty scene at time 0.
		public static void NewScene () {
			foreach (GameObject o in GameObject.scene.ToArray ()) {
				Object.Destroy (o);
			}
			Time.time = 0;
			Time.timeScale = 1;
			Input.touches.Clear ();
			loadedLevelName = capturedScreenshot = null;
		}

		// Host: one frame of that many seconds.
		public static void Step (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			MonoBehaviour[] behaviours = GameObject.scene.SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToArray ();
			foreach (MonoBehaviour behaviour in behaviours) {
				if (!behaviour.started && behaviour.isActiveAndEnabled) {
					behaviour.started = true;
					behaviour.Call ("Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours) {
				if (behaviour.started && behaviour.isActiveAndEnabled) {
					behaviour.Call ("Update");
				}
			}
			MonoBehaviour.RunCoroutines ();
			Object.DestroyTimed ();
			// Trigger messages come after Update and coroutines here; in Unity, physics and its
			// trigger messages run before Update in each frame.
			Collider2D.Step ();
			Input.NextFrame ();
		}
	}
}
