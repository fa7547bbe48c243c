// Stands in for the Unity engine: Transform (hierarchy and local/world position, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		internal bool IsAsset { get { return root.m_GameObject.m_Asset; } }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}
		/// <summary>
		/// Multiplies the scales axis by axis and ignores every parent rotation; Unity derives
		/// lossyScale from the world matrix, so under a rotated, non-uniformly scaled parent the
		/// two differ.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return m_Parent != null ? m_Parent.TransformPoint(q) : q;
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_Parent != null ? m_Parent.InverseTransformPoint(p) : p;
			q = Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition);
			return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Translate(Vector3 t, Space relativeTo)
		{
			if (relativeTo == Space.World) position += t;
			else position += rotation * t;
		}


		// ---- hierarchy ----

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent { get { return m_Parent; } set { SetParent(value); } }
		void SetParent(Transform p)
		{
			if ((object)p == (object)m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("Can't parent a transform under itself"); return; }
			bool wasActive = m_GameObject.activeInHierarchy;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 oldParentScale = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
			if (m_Parent != null) RemoveRef(m_Parent.m_Children, this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			Vector3 ps = p != null ? p.lossyScale : Vector3.one;
			if (ps != oldParentScale)
			{
				Vector3 ws = Vector3.Scale(oldParentScale, m_LocalScale);
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			position = wp;
			rotation = wr;
			if (wasActive != m_GameObject.activeInHierarchy) EngineLoop.ActiveChanged(m_GameObject, !wasActive);
		}

		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public int GetChildCount() { return m_Children.Count; }
		public Transform GetChild(int index) { return m_Children[index]; }

		// Path of child names ("a/b"); inactive children are found too.
		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform ch in cur.m_Children)
					if (!ch.m_Destroyed && ch.m_GameObject.m_Name == part) { next = ch; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// Enumerates a copy of the child list taken at the call, so children added, removed or
		/// reparented during the loop do not change it; Unity's enumerator reads the live children
		/// by index instead.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
	}
}
