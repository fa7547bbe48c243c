// Stand-in for the Unity player loop: the part of the engine the host drives (frames, input, messages).
// Not Unity API: only the host and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Engine components that advance with the frames (Animator, AudioSource).
	internal interface IFrameTicker { void Tick(float deltaTime, float unscaledDeltaTime); }

	public static class EngineLoop
	{
		// Fixed frame time used for Time.deltaTime (scaled by Time.timeScale).
		public const float FrameTime = 1f / 30f;

		// True while the host builds the scene: AddComponent then defers Awake until EndLoad(),
		// as Unity runs Awake only after the scene's fields are deserialized.
		public static bool Loading;

		// Drops every object, registered resource, pending input and log line; time back to 0.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Tickers.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			Loading = false;
			QuitRequested = false;
			LogLines.Clear();
			Time.ResetClock();
			Input.ResetState();
			Resources.ResetAll();
			PlayerPrefs.ResetCache();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
		}

		// Ends loading: runs the deferred Awakes of active objects in creation order.
		public static void EndLoad()
		{
			Loading = false;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && !mb.m_Awoken && mb.m_GameObject.activeInHierarchy && !mb.m_GameObject.m_Transform.IsAsset)
					DoAwake(mb);
		}

		// Marks a hierarchy as an asset (a prefab): not in the scene, never found, gets no messages;
		// Instantiate of it makes scene objects. Returns go.
		public static GameObject Prefab(GameObject go)
		{
			if (go != null) go.m_Asset = true;
			return go;
		}

		// One frame: pending Starts (creation order), Update of enabled behaviours on active objects
		// (creation order), coroutines, animators and sounds, then deferred Destroys;
		// Time advances by FrameTime.
		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();

			MonoBehaviour[] list = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
				if (!mb.m_Started && mb.m_Awoken && Runs(mb))
				{
					mb.m_Started = true;
					IEnumerator e = CallMethod(mb, "Start", null, false) as IEnumerator;
					if (e != null) StartCoroutine(mb, e);
				}
			list = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
				if (mb.m_Started && Runs(mb)) CallMethod(mb, "Update", null, false);

			RunCoroutines();

			foreach (Component c in s_Tickers.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (!c.m_Destroyed && (b == null || b.m_Enabled) && c.m_GameObject.activeInHierarchy && !c.m_GameObject.m_Transform.IsAsset)
					((IFrameTicker)c).Tick(Time.deltaTime, Time.unscaledDeltaTime);
			}

			RunDestroys();
			Cleanup();
		}

		// Sends a message (OnApplicationPause, OnApplicationQuit) to every behaviour on active objects.
		public static void Broadcast(string method, object arg = null)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy && !mb.m_GameObject.m_Transform.IsAsset)
					CallMethod(mb, method, arg, arg != null);
		}

		// The pointer (finger / mouse) for the frames that follow: down or up, where on the screen,
		// and the object Physics.Raycast reports while it is down (null: none).
		// Calls made between two frames are queued: each frame takes the next one (a down then an up
		// given at once make a Began frame and then an Ended frame). On the release frame the raycast
		// reports the release's target, or the last target when the release gives none.
		public static void SetPointer(bool down, Vector2 screenPos, GameObject target) { Input.QueuePointer(down, screenPos, target); }
		// Escape (the back key) is reported by Input.GetKeyUp during the next frame.
		public static void PressEscape() { Input.QueueEscape(); }

		// Application.Quit sets it; the host ends its loop.
		public static bool QuitRequested;

		// Every Debug.Log / LogWarning / LogError / LogException line, in order; OnLog is called for each too.
		public static readonly List<string> LogLines = new List<string>();
		public static Action<string> OnLog;

		// Longest real time a coroutine's frame waits for a pending WWW answer (so that an answer from a
		// local server arrives on the next frame, whatever the speed of the machine).
		public static float WwwWaitSeconds = 10f;

		// ================= internals =================

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Component> s_Tickers = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

		class DestroyEntry { public Object obj; public double due; }
		static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy && !mb.m_GameObject.m_Transform.IsAsset;
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void Register(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) s_Behaviours.Add(mb);
			if (c is IFrameTicker) s_Tickers.Add(c);
		}

		internal static IEnumerable<GameObject> SceneGameObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && !go.m_Transform.IsAsset) yield return go;
		}

		// Components (or GameObjects) of a type on active scene objects, in creation order.
		internal static IEnumerable<Object> SceneObjects(Type type)
		{
			foreach (GameObject go in SceneGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- lifecycle messages ----

		internal static void DoAwake(MonoBehaviour mb)
		{
			if (mb.m_Awoken) return;
			mb.m_Awoken = true;
			CallMethod(mb, "Awake", null, false);
		}

		// A fresh clone: Awake of its active behaviours at once.
		internal static void ActivateTree(GameObject root)
		{
			if (Loading || root.m_Transform.IsAsset || !root.activeInHierarchy) return;
			ActiveChanged(root, true);
		}

		// The object's activeInHierarchy changed: Awake (the first time) or stopped coroutines down the active part of the tree.
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.m_Transform.IsAsset) return;
			List<GameObject> tree = new List<GameObject>();
			CollectActiveTree(go, tree);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					if (c.m_Destroyed) continue;
					if (!nowActive && c is Animator) ((Animator)c).ResetState();
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (!nowActive) StopCoroutines(mb);
					else if (!mb.m_Awoken && !Loading) DoAwake(mb);
				}
			}
		}
		static void CollectActiveTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform ch in go.m_Transform.m_Children.ToArray())
				if (!ch.m_Destroyed && ch.m_GameObject.m_ActiveSelf) CollectActiveTree(ch.m_GameObject, list);
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float t)
		{
			s_Destroys.Add(new DestroyEntry { obj = obj, due = Time.s_Time + Math.Max(0f, t) });
		}

		static void RunDestroys()
		{
			if (s_Destroys.Count == 0) return;
			DestroyEntry[] due = s_Destroys.FindAll(d => d.due <= Time.s_Time + 1e-5).ToArray();
			s_Destroys.RemoveAll(d => d.due <= Time.s_Time + 1e-5);
			foreach (DestroyEntry d in due) DestroyNow(d.obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour) Farewell((MonoBehaviour)c);
				if (go.m_Transform.m_Parent != null) Object.RemoveRef(go.m_Transform.m_Parent.m_Children, go.m_Transform);
				go.m_Transform.m_Parent = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components) KillComponent(c);
					g.m_Destroyed = true;
				}
				return;
			}
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is MonoBehaviour) Farewell((MonoBehaviour)comp);
				KillComponent(comp);
				Object.RemoveRef(comp.m_GameObject.m_Components, comp);
				return;
			}
			obj.m_Destroyed = true;
		}
		static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform ch in go.m_Transform.m_Children.ToArray()) CollectTree(ch.m_GameObject, list);
		}
		// OnDestroy, for behaviours that were awake.
		static void Farewell(MonoBehaviour mb)
		{
			if (!mb.m_Destroyed && mb.m_Awoken) CallMethod(mb, "OnDestroy", null, false);
		}
		static void KillComponent(Component c)
		{
			c.m_Destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			StopCoroutines(mb);
		}

		static void Cleanup()
		{
			s_Objects.RemoveAll(o => o.m_Destroyed);
			s_Behaviours.RemoveAll(o => o.m_Destroyed);
			s_Tickers.RemoveAll(o => o.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- reflection: messages ----

		static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();

		// Instance methods of that name, most derived class first, stopping at the engine's own classes.
		static MethodInfo[] MethodsNamed(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + "|" + name;
			MethodInfo[] result;
			if (s_Methods.TryGetValue(key, out result)) return result;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			result = list.ToArray();
			s_Methods[key] = result;
			return result;
		}

		// The method a message reaches: with a value, one taking that value, else one taking nothing;
		// without one, one taking nothing, else one taking one (given its default).
		static MethodInfo PickMethod(Type type, string name, object value, bool hasValue)
		{
			MethodInfo[] ms = MethodsNamed(type, name);
			if (ms.Length == 0) return null;
			if (hasValue && value != null)
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && p[0].ParameterType.IsInstanceOfType(value)) return m;
				}
			foreach (MethodInfo m in ms)
				if (m.GetParameters().Length == 0) return m;
			return ms[0];
		}

		// Calls the message on one behaviour; exceptions are logged. Returns what the method returned.
		internal static object CallMethod(MonoBehaviour target, string name, object value, bool hasValue)
		{
			MethodInfo m = PickMethod(target.GetType(), name, value, hasValue);
			if (m == null) return null;
			return Invoke(target, m, value);
		}

		static object Invoke(object target, MethodInfo m, object value)
		{
			ParameterInfo[] p = m.GetParameters();
			object[] args = null;
			if (p.Length == 1)
			{
				Type pt = p[0].ParameterType;
				object a = value;
				if (a == null || !pt.IsInstanceOfType(a))
				{
					try { a = a != null && a is IConvertible && pt.IsPrimitive ? Convert.ChangeType(a, pt) : null; } catch { a = null; }
					if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
				}
				args = new object[] { a };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// SendMessage to one object: every MonoBehaviour on it that has the method. True when any had it.
		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo m = PickMethod(mb.GetType(), name, value, true);
				if (m == null) continue;
				any = true;
				Invoke(mb, m, value);
			}
			return any;
		}

		// A type of a loaded assembly; failing that, of the assemblies the program references (not loaded yet).
		internal static Type FindTypeWhere(Func<Type, bool> match)
		{
			for (int pass = 0; pass < 2; pass++)
			{
				if (pass == 1) LoadReferences();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type x in types)
						if (x != null && match(x)) return x;
				}
			}
			return null;
		}
		static void LoadReferences()
		{
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry == null) return;
			HashSet<string> seen = new HashSet<string>();
			Queue<Assembly> queue = new Queue<Assembly>();
			queue.Enqueue(entry);
			while (queue.Count > 0)
				foreach (AssemblyName n in queue.Dequeue().GetReferencedAssemblies())
				{
					if (!seen.Add(n.FullName) || n.Name.StartsWith("System") || n.Name.StartsWith("Microsoft")) continue;
					try { queue.Enqueue(Assembly.Load(n)); } catch (Exception) { }
				}
			// Also the program's own folder (a test runner's entry doesn't reference the game).
			foreach (string f in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				string n = System.IO.Path.GetFileNameWithoutExtension(f);
				if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n.StartsWith("Newtonsoft") || n.StartsWith("testhost")) continue;
				try { Assembly.Load(new AssemblyName(n)); } catch (Exception) { }
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = mb };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
				if (c.m_Done) return;
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { c.m_Stack.Push(nested); continue; }
				c.m_Wait = y;
				c.m_YieldFrame = Time.frameCount;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) c.m_WaitUntil = Time.s_Time + w.m_Seconds;
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				MonoBehaviour mb = c.m_Owner;
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) { c.m_Done = true; continue; }
				if (!mb.m_Enabled) continue; // paused while disabled
				if (Ready(c)) Advance(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.m_Wait;
			if (w is WaitForSeconds) return Time.frameCount > c.m_YieldFrame && Time.s_Time >= c.m_WaitUntil - 1e-5;
			WWW www = w as WWW;
			if (www != null) return www.WaitDone(WwwWaitSeconds);
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_Done;
			return Time.frameCount > c.m_YieldFrame;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == (object)mb) c.m_Done = true;
		}
	}
}
