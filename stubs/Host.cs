// The engine's own part of the UnityEngine stand-in, for the example and the tests only: one static
// scene of live objects and prefabs, a frame loop of 0.02 s (Awake and OnEnable, Start, FixedUpdate,
// Rigidbody motion, Update, due Invokes and coroutines), held and pressed keys, SendMessage and
// Instantiate. Not the engine: no collisions, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		public const float frameTime = 0.02f;
		/// <summary>Where Debug.Log, Application.OpenURL and Application.Quit print their line.</summary>
		public static Action<string> print = Console.WriteLine;
		/// <summary>Set by Application.Quit: the run ends.</summary>
		public static bool quit;

		internal static Dictionary<KeyCode, int> heldKeys = new Dictionary<KeyCode, int>();
		internal static HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();

		class Call { public MonoBehaviour target; public string method; public double due; public float repeat; }
		class Routine { public MonoBehaviour owner; public string name; public IEnumerator routine; public double resume; }

		static List<GameObject> objects = new List<GameObject>();
		static List<Call> invokes = new List<Call>();
		static List<Routine> routines = new List<Routine>();
		static Dictionary<string, int> cloneCounts = new Dictionary<string, int>();
		static double now;
		static long frame;
		// Until the first frame, components are being loaded with the scene and wake together then.
		static bool running;

		/// <summary>
		/// Destroys the scene and starts an empty one at time 0, with this seed for Random.
		/// </summary>
		public static void Reset(int seed)
		{
			foreach (GameObject go in objects.ToList()) Destroy(go);
			invokes.Clear();
			routines.Clear();
			cloneCounts.Clear();
			heldKeys.Clear();
			pressedKeys.Clear();
			now = 0;
			frame = 0;
			Time.time = 0f;
			running = false;
			quit = false;
			Random.generator = new System.Random(seed);
			Camera.main = null;
			AudioListener.volume = 1f;
			RenderSettings.ambientLight = RenderSettings.fogColor = new Color(0, 0, 0);
		}

		/// <summary>Takes an object and its children out of the scene: a prefab, copied by Instantiate.</summary>
		public static GameObject Prefab(GameObject go)
		{
			foreach (GameObject part in Tree(go))
			{
				part.inScene = false;
				objects.Remove(part);
			}
			return go;
		}

		public static GameObject Find(string name)
		{
			return objects.FirstOrDefault(go => go.name == name);
		}

		public static IEnumerable<GameObject> Objects { get { return objects; } }

		/// <summary>Advances time frame by frame, until Application.Quit ends the run.</summary>
		public static void Step(float seconds)
		{
			for (int i = Mathf.CeilToInt(seconds / frameTime - 0.001f); i > 0 && !quit; i--)
				Frame();
		}

		/// <summary>Presses a key and holds it for that long while time goes on (one frame at least).</summary>
		public static void Hold(KeyCode key, float seconds)
		{
			pressedKeys.Add(key);
			heldKeys[key] = Math.Max(1, Mathf.CeilToInt(seconds / frameTime - 0.001f));
			Step(Math.Max(seconds, frameTime));
		}

		static void Frame()
		{
			running = true;
			frame++;
			now = frame * (double)frameTime;
			Time.time = (float)now;
			Time.deltaTime = frameTime;

			List<GameObject> live = objects.Where(go => go.activeInHierarchy).ToList();
			foreach (GameObject go in live)
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (!mb.awoken) Wake(mb);
			List<MonoBehaviour> scripts = live.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

			foreach (MonoBehaviour mb in scripts)
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Message(mb, "Start");
				}
			foreach (MonoBehaviour mb in scripts)
				if (mb.started && Runs(mb)) Message(mb, "FixedUpdate");
			foreach (GameObject go in live)
				if (go.activeInHierarchy && go.rigidbody != null) go.rigidbody.Step(frameTime);
			foreach (MonoBehaviour mb in scripts)
				if (mb.started && Runs(mb)) Message(mb, "Update");

			Call due;
			while ((due = invokes.Where(c => c.due <= now + 1e-6).OrderBy(c => c.due).FirstOrDefault()) != null)
			{
				if (due.repeat > 0f) due.due += due.repeat;
				else invokes.Remove(due);
				if (!due.target.destroyed) CallByName(due.target, due.method, null);
			}

			foreach (Routine r in routines.Where(r => r.resume <= now + 1e-6).ToList())
				if (routines.Contains(r)) Resume(r);

			pressedKeys.Clear();
			foreach (KeyCode key in heldKeys.Keys.ToList())
				if (--heldKeys[key] <= 0) heldKeys.Remove(key);
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.inScene && mb.gameObject.activeInHierarchy;
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
				foreach (GameObject part in Tree(child.gameObject)) yield return part;
		}

		internal static void Register(GameObject go)
		{
			go.inScene = true;
			objects.Add(go);
		}

		static void Wake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Message(mb, "Awake");
			if (mb.enabled) Message(mb, "OnEnable");
		}

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (running && mb != null && c.gameObject.inScene && c.gameObject.activeInHierarchy) Wake(mb);
		}

		internal static void Enabled(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null && mb.awoken && mb.gameObject.inScene && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
		}

		/// <summary>
		/// An object that comes alive wakes its scripts, or enables them again; one that goes out stops
		/// its coroutines. Invokes go on either way.
		/// </summary>
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (!go.inScene || !running || wasActive == go.activeInHierarchy) return;
			foreach (GameObject part in Tree(go).Where(p => wasActive || p.activeInHierarchy).ToList())
				foreach (MonoBehaviour mb in part.components.OfType<MonoBehaviour>().ToList())
				{
					if (!wasActive)
					{
						if (!mb.awoken) Wake(mb);
						else if (mb.enabled) Message(mb, "OnEnable");
					}
					else routines.RemoveAll(r => ReferenceEquals(r.owner, mb));
				}
		}

		internal static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c == null || c.destroyed) return;
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			if (!(go.transform.parentTransform is null)) go.transform.parentTransform.children.Remove(go.transform);
			foreach (GameObject part in Tree(go).ToList())
			{
				part.inScene = false;
				objects.Remove(part);
				part.destroyed = true;
				foreach (Component c in part.components) c.destroyed = true;
			}
			routines.RemoveAll(r => r.owner.destroyed);
			invokes.RemoveAll(c => c.target.destroyed);
		}

		/// <summary>
		/// Copies a prefab or a scene object with its children, components, tag and active state;
		/// references inside the copied tree point at the copies. The copy is named after the original
		/// with a count: fish-1, fish-2 ...
		/// </summary>
		internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, copies, null);
			int count;
			cloneCounts.TryGetValue(original.name, out count);
			cloneCounts[original.name] = ++count;
			copy.name = original.name + "-" + count;

			foreach (Component c in copies.Values.OfType<Component>())
				for (Type type = c.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Object value = field.GetValue(c) as Object;
						Object valueCopy;
						if (!(value is null) && copies.TryGetValue(value, out valueCopy)) field.SetValue(c, valueCopy);
					}

			copy.transform.parentTransform = null;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (GameObject part in Tree(copy)) Register(part);
			if (running && copy.activeSelf) ActiveChanged(copy, false);
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> copies, Transform parent)
		{
			GameObject go = new GameObject(original.name, false);
			go.tag = original.tag;
			go.active = original.active;
			copies[original] = go;
			foreach (Component c in original.components)
			{
				Component copy = c.Copy();
				copy.gameObject = go;
				go.components.Add(copy);
				copies[c] = copy;
			}
			go.transform = (Transform)copies[original.transform];
			go.transform.parentTransform = parent;
			if (!(parent is null)) parent.children.Add(go.transform);
			foreach (Transform child in original.transform.children)
				Copy(child.gameObject, copies, go.transform);
			return go;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new Call { target = target, method = method, due = now + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(c => ReferenceEquals(c.target, target) && (method == null || c.method == method));
		}

		/// <summary>
		/// Runs the routine to its first yield now; a wait resumes it after that many seconds, anything
		/// else on the next frame. A method that returns null starts nothing.
		/// </summary>
		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return;
			Routine r = new Routine { owner = owner, name = name, routine = routine };
			routines.Add(r);
			Resume(r);
		}

		internal static void StopCoroutine(MonoBehaviour owner, string name)
		{
			routines.RemoveAll(r => ReferenceEquals(r.owner, owner) && r.name == name);
		}

		static void Resume(Routine r)
		{
			if (!r.routine.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.routine.Current as WaitForSeconds;
			r.resume = now + (wait == null ? frameTime / 2f : Math.Max(wait.seconds, frameTime / 2f));
		}

		static MethodInfo Find(Type type, string name, int maxParameters)
		{
			for (; type != null; type = type.BaseType)
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (method.Name == name && method.GetParameters().Length <= maxParameters) return method;
			return null;
		}

		// Unity messages, looked up once for each script.
		static void Message(MonoBehaviour mb, string name)
		{
			if (mb.messages == null) mb.messages = new Dictionary<string, Action>();
			Action call;
			if (!mb.messages.TryGetValue(name, out call))
			{
				MethodInfo method = Find(mb.GetType(), name, 0);
				mb.messages[name] = call = method != null && method.ReturnType == typeof(void) ? (Action)Delegate.CreateDelegate(typeof(Action), mb, method) : null;
			}
			if (call != null) call();
		}

		/// <summary>
		/// Calls a method by its name, private ones included. A GameObject argument is handed to a
		/// parameter that takes a component as that component of it; a number is converted.
		/// </summary>
		internal static object CallByName(MonoBehaviour target, string name, object argument)
		{
			MethodInfo method = Find(target.GetType(), name, 1);
			return method == null ? null : CallMethod(target, method, argument);
		}

		static object CallMethod(MonoBehaviour target, MethodInfo method, object argument)
		{
			ParameterInfo[] parameters = method.GetParameters();
			object[] arguments = null;
			if (parameters.Length == 1)
			{
				Type type = parameters[0].ParameterType;
				GameObject go = argument as GameObject;
				arguments = new[] { go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type)
					: argument is IConvertible && !type.IsInstanceOfType(argument) ? Convert.ChangeType(argument, type) : argument };
			}
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		internal static void SendMessage(GameObject go, string name, object argument)
		{
			bool received = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo method = Find(mb.GetType(), name, 1);
				if (method == null) continue;
				received = true;
				CallMethod(mb, method, argument);
			}
			if (!received) print("SendMessage " + name + " has no receiver!");
		}
	}
}
