// Stands in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, messages), yield instructions, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
		/// the project.
		/// </summary>
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		// Engine components fix their own state after Instantiate copied the fields.
		internal virtual void OnCloned(Component original) { }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }

		// Unity 4 shortcut.
		public Renderer renderer { get { return m_GameObject.renderer; } }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		/// <summary>
		/// Only the flag changes in this stub; Unity also sends OnEnable or OnDisable to a
		/// MonoBehaviour when this value flips.
		/// </summary>
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = EngineLoop.CallMethod(this, methodName, value, true);
			IEnumerator e = r as IEnumerator;
			if (e == null) return null;
			return EngineLoop.StartCoroutine(this, e);
		}
	}

	public class YieldInstruction { }

	// A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal double m_WaitUntil;
		internal int m_YieldFrame;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// ---- attributes ----

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
