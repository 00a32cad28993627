// Stand-in for the UnityEngine calls that src/ makes: a plain stand-in, not the engine. Objects hold
// their state and nothing is drawn or heard; there are no collisions (triggers and buttons are reached
// by SendMessage). The engine's own part, the scene and its frame loop, is in Host.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Objects register with Host as they are made, and GameObject and Behaviour report new
	/// components, activation changes and enabling back to it, so that its frame loop can wake and
	/// run scripts. Equality treats a destroyed Object as null. A Transform works out its world
	/// position and rotation through its chain of parents.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 toTarget = target - current;
			float distance = toTarget.magnitude;
			return distance <= maxDistanceDelta ? target : current + toTarget / distance * maxDistanceDelta;
		}
		public override string ToString() { return "(" + x.ToString("0.0") + ", " + y.ToString("0.0") + ", " + z.ToString("0.0") + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// t = 2 (q.xyz x v); v' = v + w t + q.xyz x t
			Vector3 t = new Vector3(2 * (q.y * v.z - q.z * v.y), 2 * (q.z * v.x - q.x * v.z), 2 * (q.x * v.y - q.y * v.x));
			return v + t * q.w + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			float half = angle * Mathf.Deg2Rad / 2f, s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		// Unity's order: z first, then x, then y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		}
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public Vector3 eulerAngles
		{
			get
			{
				float m02 = 2 * (x * z + w * y), m12 = 2 * (y * z - w * x), m22 = 1 - 2 * (x * x + y * y);
				float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
				return new Vector3(Mathf.Repeat((float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f)) * Mathf.Rad2Deg, 360f),
					Mathf.Repeat((float)Math.Atan2(m02, m22) * Mathf.Rad2Deg, 360f),
					Mathf.Repeat((float)Math.Atan2(m10, m11) * Mathf.Rad2Deg, 360f));
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		public override string ToString() { return "RGBA(" + r.ToString("0.00") + ", " + g.ToString("0.00") + ", " + b.ToString("0.00") + ", " + a.ToString("0.00") + ")"; }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Repeat(float t, float length) { return t - (float)Math.Floor(t / length) * length; }
		public static float LerpAngle(float a, float b, float t)
		{
			float delta = Repeat(b - a, 360f);
			if (delta > 180f) delta -= 360f;
			return a + delta * Clamp01(t);
		}
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random(0);
		// The upper bound is exclusive for integers, inclusive for floats.
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		/// <summary>
		/// Unlike Unity, whose float Range can return max, the result here stays below max, since
		/// NextDouble is below 1.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Time
	{
		public static float time;
		/// <summary>
		/// This stays 0.02 s, as Host sets it each frame; Unity's deltaTime follows the real frame
		/// length.
		/// </summary>
		public static float deltaTime = Host.frameTime;
	}

	public static class Debug
	{
		public static void Log(object message) { Host.print(message == null ? "Null" : message.ToString()); }
	}

	/// <summary>
	/// Only these keys exist, numbered from 0, unlike Unity's KeyCode, whose letter and Escape
	/// values follow character codes.
	/// </summary>
	public enum KeyCode { None, A, D, H, J, K, L, S, W, Escape }

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return Host.heldKeys.ContainsKey(key); }
		public static bool GetKeyDown(KeyCode key) { return Host.pressedKeys.Contains(key); }
		/// <summary>
		/// An unknown key name gives false here, where Unity throws an ArgumentException.
		/// </summary>
		public static bool GetKeyDown(string name) { KeyCode key; return Enum.TryParse(name, true, out key) && GetKeyDown(key); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> values = new Dictionary<string, int>();
		static string file;

		/// <summary>
		/// The engine's part: keeps the prefs in this file, read now and written on each change; null
		/// keeps them in memory only.
		/// </summary>
		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (path != null && File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int split = line.LastIndexOf('=');
					if (split > 0) values[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
				}
		}

		public static int GetInt(string key) { int value; return values.TryGetValue(key, out value) ? value : 0; }
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); Save(); }
		static void Save() { if (file != null) File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value)); }
	}

	public static class Application
	{
		public static void Quit() { Host.print("Application.Quit"); Host.quit = true; }
		public static void OpenURL(string url) { Host.print("Application.OpenURL " + url); }
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// As in the engine, a destroyed object compares equal to null.
	/// </summary>
	public class Object
	{
		string objectName;
		internal bool destroyed;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsGone(Object o) { return o is null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsGone(a) || IsGone(b) ? IsGone(a) && IsGone(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// This gives the bare name, where Unity adds the type in brackets.
		/// </summary>
		public override string ToString() { return name; }

		/// <summary>
		/// Destruction happens at once here, where Unity waits until the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) { Host.Destroy(obj); }
		/// <summary>
		/// Only a GameObject can be copied; a component throws an invalid cast here, where Unity
		/// clones its object and returns the copied component.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Instantiate((GameObject)original, position, rotation); }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool inScene;
		public string tag = "Untagged";
		public Transform transform { get; internal set; }

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool addTransform)
		{
			this.name = name;
			if (addTransform)
			{
				transform = AddComponent<Transform>();
				Host.Register(this);
			}
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			Host.ActiveChanged(this, wasActive);
		}

		public T GetComponent<T>() where T : class { foreach (Component c in components) if (c is T) return c as T; return null; }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Host.Added(c);
			return c;
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public void SendMessage(string methodName, object value = null) { Host.SendMessage(this, methodName, value); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		internal virtual Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component
	{
		Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		/// <summary>
		/// Children keep their place in the world when they are moved to a new parent, then move with it.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// World scale is not kept, unlike Unity, which adjusts the local scale as well.
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if (!(parentTransform is null)) parentTransform.children.Remove(this);
				parentTransform = value;
				if (!(value is null)) value.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 position
		{
			get { return parentTransform is null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform is null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform is null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = localPos + localRot * Vector3.Scale(localScale, point);
			return parentTransform is null ? local : parentTransform.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(localRot) * ((parentTransform is null ? point : parentTransform.InverseTransformPoint(point)) - localPos);
			return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			float distance = direction.magnitude;
			if (distance > 1e-5f)
				eulerAngles = new Vector3(-(float)Math.Asin(direction.y / distance) * Mathf.Rad2Deg, (float)Math.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, 0f);
		}

		internal override Component Copy()
		{
			Transform copy = (Transform)base.Copy();
			copy.children = new List<Transform>();
			return copy;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				// Disabling sends no OnDisable here, unlike Unity.
				if (value) Host.Enabled(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal Dictionary<string, Action> messages;

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
		public void StartCoroutine(string methodName) { Host.StartCoroutine(this, Host.CallByName(this, methodName, null) as System.Collections.IEnumerator, methodName); }
		public void StartCoroutine(System.Collections.IEnumerator routine) { Host.StartCoroutine(this, routine, null); }
		public void StopCoroutine(string methodName) { Host.StopCoroutine(this, methodName); }

		internal override Component Copy()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy();
			copy.awoken = copy.started = false;
			copy.messages = null;
			return copy;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;

		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / mass * Time.deltaTime; }
		public void AddRelativeTorque(float x, float y, float z)
		{
			if (!isKinematic) angularVelocity += transform.rotation * new Vector3(x, y, z) / mass * Time.deltaTime;
		}

		/// <summary>
		/// The engine's part: gravity and drag into velocity, velocity into position, angular velocity
		/// (capped at 7 radians a second) into rotation.
		/// </summary>
		internal void Step(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += new Vector3(0f, -9.81f, 0f) * dt;
			velocity = velocity * Math.Max(0f, 1f - drag * dt);
			transform.position += velocity * dt;
			angularVelocity = angularVelocity * Math.Max(0f, 1f - angularDrag * dt);
			if (angularVelocity.magnitude > 7f) angularVelocity = angularVelocity.normalized * 7f;
			float speed = angularVelocity.magnitude;
			if (speed > 0f) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class SphereCollider : Collider { }

	public class AnimationState
	{
		public float speed = 1f;
		public float time;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states;
		/// <summary>
		/// The engine's part: the clip last played, blended or faded to; null once stopped.
		/// </summary>
		public string playing;

		public AnimationState this[string name]
		{
			get
			{
				if (states == null) states = new Dictionary<string, AnimationState>();
				AnimationState state;
				if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState();
				return state;
			}
		}
		public bool isPlaying { get { return playing != null; } }
		/// <summary>
		/// Here the clip counts as playing until Stop; in Unity isPlaying turns false when a clip
		/// that does not loop ends.
		/// </summary>
		public void Play(string animation) { playing = animation; }
		public void CrossFade(string animation, float fadeLength) { playing = animation; }
		public void Blend(string animation, float targetWeight, float fadeLength = 0.3f) { playing = animation; }
		public void Stop() { playing = null; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		float sourceVolume = 1f;
		public AudioClip clip;
		public bool isPlaying;
		public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
		/// <summary>
		/// isPlaying stays set until Stop, whereas Unity's is read-only and turns false when the
		/// clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip oneShot) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Light : Behaviour
	{
		public Color color;
		public float intensity = 1f;
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		/// <summary>
		/// This is set by hand and cleared by Host.Reset, where Unity finds the enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main;
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
		public static Color fogColor;
	}

	public class Texture : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		/// <summary>
		/// This is a plain field that copies made by Instantiate share, where Unity's
		/// renderer.material gives each renderer its own instance.
		/// </summary>
		public Material material;
	}
}
