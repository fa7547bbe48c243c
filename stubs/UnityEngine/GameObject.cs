// Stands in for the Unity engine: GameObject (components, active state, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Asset;
		internal int m_Layer;
		internal string m_Tag = "Untagged";

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			m_Name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			EngineLoop.Register(this);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineLoop.Register(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		/// <summary>
		/// A tag that is not defined is stored as given in this stub, unlike Unity, which throws
		/// when the tag is not defined in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		/// <summary>
		/// No OnEnable or OnDisable is sent here, unlike Unity. A change in activeInHierarchy only
		/// leads EngineLoop.ActiveChanged to run the first Awake, or, on deactivation, to stop
		/// coroutines and reset Animators.
		/// </summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
		}

		// ---- components ----

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			if (type == typeof(Transform)) return m_Transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			// Only Awake runs on the new behaviour in this stub. Unity also calls OnEnable right
			// after Awake when the behaviour is enabled on an active object.
			if (mb != null && activeInHierarchy && !m_Transform.IsAsset && !EngineLoop.Loading)
				EngineLoop.DoAwake(mb);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponents(typeof(T))) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform ch in m_Transform.m_Children.ToArray())
			{
				if (ch.m_Destroyed || (!includeInactive && !ch.m_GameObject.m_ActiveSelf)) continue;
				c = ch.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, true);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool top)
		{
			if (!includeInactive && (top ? !activeInHierarchy : !m_ActiveSelf)) return;
			list.AddRange(GetComponents(type));
			foreach (Transform ch in m_Transform.m_Children.ToArray())
				if (!ch.m_Destroyed) ch.m_GameObject.CollectInChildren(type, includeInactive, list, false);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		// Unity 4 shortcuts.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			if (!EngineLoop.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object value)
		{
			if (!m_ActiveSelf) return false;
			bool any = EngineLoop.Deliver(this, methodName, value);
			foreach (Transform ch in m_Transform.m_Children.ToArray())
				if (!ch.m_Destroyed) any |= ch.m_GameObject.Broadcast(methodName, value);
			return any;
		}

		// ---- finding ----

		// Active scene objects only; "a/b/c" is a path from a root (a leading '/' too).
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineLoop.SceneGameObjects())
			{
				if (go.m_Name != first) continue;
				if (name[0] == '/' && go.m_Transform.m_Parent != null) continue;
				if (slash < 0) { if (go.activeInHierarchy) return go; continue; }
				Transform t = go.m_Transform.Find(path.Substring(slash + 1));
				if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			return null;
		}
	}
}
