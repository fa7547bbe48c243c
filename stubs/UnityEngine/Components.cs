// Stands in for the Unity engine: the built-in components as value holders (Camera with a plain orthographic
// mapping, renderers, colliders, Rigidbody, ParticleEmitter, Animation), and the Animator state machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		// Normalized viewport rectangle.
		public Rect rect = new Rect(0, 0, 1, 1);

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float aspect { get { Rect r = pixelRect; return r.height > 0 ? r.width / r.height : 1f; } }

		// Plain orthographic mapping around the camera's position (its rotation is not used).
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 rel = p - transform.position;
			Rect r = pixelRect;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3(r.x + (rel.x / halfW * 0.5f + 0.5f) * r.width, r.y + (rel.y / halfH * 0.5f + 0.5f) * r.height, rel.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Rect r = pixelRect;
			Vector3 c = transform.position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3(c.x + ((s.x - r.x) / r.width - 0.5f) * 2f * halfW, c.y + ((s.y - r.y) / r.height - 0.5f) * 2f * halfH, c.z + s.z);
		}
		public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), Vector3.forward); }

		// Only handed to shaders, which draw nothing here.
		public Matrix4x4 cameraToWorldMatrix { get { return new Matrix4x4(); } }
		public Matrix4x4 worldToCameraMatrix { get { return new Matrix4x4(); } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material m_SharedMaterial;
		bool m_Instanced;

		// This renderer's own copy of the shared material, made on first use.
		public Material material
		{
			get
			{
				if (!m_Instanced)
				{
					m_SharedMaterial = m_SharedMaterial != null ? (Material)m_SharedMaterial.CopyAsset() : new Material((Shader)null);
					m_Instanced = true;
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; m_Instanced = true; }
		}

		// A clone shares the original's material until it asks for its own.
		internal override void OnCloned(Component original) { m_Instanced = false; }
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider { }

	public class Rigidbody : Component { }

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
	}

	// ---- Animation (legacy) ----

	public enum WrapMode { Loop = 2 }
	public enum PlayMode { StopAll = 4 }

	public class AnimationClip : Object
	{
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public float time, normalizedTime;
	}

	// The scene gives no legacy clips: none is found and none plays.
	public class Animation : Behaviour
	{
		public AnimationState this[string name] { get { return null; } }
		public AnimationClip GetClip(string name) { return null; }
		public bool Play(string name, PlayMode mode) { return false; }
		public void CrossFade(string name, float fadeLength) { }
		public void Stop() { }
	}

	// ---- Animator ----

	public struct AnimatorStateInfo
	{
		internal string m_FullName;
		internal float m_Time;
		public int nameHash { get { return Animator.StringToHash(m_FullName); } }
		public float normalizedTime { get { return m_Time; } }
	}

	// A plain state machine: controller maps each bool parameter to a state's full name; the current state
	// is the state of the first true bool (insertion order), else defaultState. The state follows the bools
	// at the animator's update after the scripts' Update, as in Unity. normalizedTime grows by
	// deltaTime * speed / 1 s from entering the state, past 1 too.
	public class Animator : Behaviour, IFrameTicker
	{
		public Dictionary<string, string> controller = new Dictionary<string, string>();
		public string defaultState = "Base Layer.Wait";
		public float speed = 1f;
		Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		string m_State;
		float m_Time;

		// FNV-1a: stable across runs.
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
				return (int)h;
			}
		}

		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			if (m_State == null) m_State = Wanted();
			return new AnimatorStateInfo { m_FullName = m_State, m_Time = m_Time };
		}

		string Wanted()
		{
			foreach (KeyValuePair<string, string> p in controller)
				if (GetBool(p.Key)) return p.Value;
			return defaultState;
		}

		void IFrameTicker.Tick(float dt, float unscaled)
		{
			if (m_State == null) m_State = Wanted();
			else m_Time += dt * speed;
			string w = Wanted();
			if (w != m_State) { m_State = w; m_Time = 0f; }
		}

		// Deactivating the object resets the animator (state and parameters), as Unity does.
		internal void ResetState()
		{
			m_Bools.Clear();
			m_State = null;
			m_Time = 0f;
		}
		internal override void OnCloned(Component original)
		{
			m_Bools = new Dictionary<string, bool>(((Animator)original).m_Bools);
		}
	}
}
