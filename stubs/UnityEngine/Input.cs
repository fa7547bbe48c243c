// Stands in for the Unity engine: Time, Input (one finger / mouse and the back key, set by the host through EngineLoop), Physics.Raycast, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		static float s_DeltaTime = EngineLoop.FrameTime, s_Unscaled = EngineLoop.FrameTime, s_TimeScale = 1f;
		static int s_Frame;

		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_Unscaled; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
		public static int frameCount { get { return s_Frame; } }

		internal static void Advance()
		{
			s_Frame++;
			s_Unscaled = EngineLoop.FrameTime;
			// Time.deltaTime here is a fixed 1/30 s times timeScale, unlike Unity, which measures
			// the real length of each frame.
			s_DeltaTime = EngineLoop.FrameTime * s_TimeScale;
			s_Time += s_DeltaTime;
		}
		internal static void ResetClock()
		{
			s_Time = 0; s_Frame = 0; s_TimeScale = 1f;
			s_DeltaTime = EngineLoop.FrameTime; s_Unscaled = EngineLoop.FrameTime;
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { Escape = 27, Mouse0 = 323 }

	public static class Input
	{
		struct PointerState { public bool down; public Vector2 pos; public GameObject target; }

		static readonly Queue<PointerState> s_Queue = new Queue<PointerState>();
		static PointerState s_Cur, s_Prev;
		static bool s_EscapeQueued, s_Escape;
		static Touch s_Touch;
		static int s_TouchCount;

		public static int touchCount { get { return s_TouchCount; } }
		public static Touch GetTouch(int index)
		{
			if (index != 0 || s_TouchCount == 0) throw new ArgumentException("Index out of bounds.");
			return s_Touch;
		}

		public static Vector3 mousePosition { get { return new Vector3(s_Cur.pos.x, s_Cur.pos.y, 0f); } }
		/// <summary>
		/// This stub reports only button 0, while Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_Cur.down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Cur.down && !s_Prev.down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Cur.down && s_Prev.down; }

		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Escape ? s_Escape : key == KeyCode.Mouse0 && GetMouseButtonUp(0); }

		// What Physics.Raycast hits this frame: the target while the pointer is down, and on the release frame.
		internal static GameObject RaycastTarget
		{
			get
			{
				if (s_Cur.down) return s_Cur.target;
				if (s_Prev.down) return s_Cur.target ?? s_Prev.target;
				return null;
			}
		}

		internal static void QueuePointer(bool down, Vector2 pos, GameObject target)
		{
			s_Queue.Enqueue(new PointerState { down = down, pos = pos, target = target });
		}
		internal static void QueueEscape() { s_EscapeQueued = true; }

		// Start of a frame: take the next queued pointer state and work out the touch phase.
		internal static void BeginFrame()
		{
			s_Escape = s_EscapeQueued;
			s_EscapeQueued = false;
			s_Prev = s_Cur;
			if (s_Queue.Count > 0) s_Cur = s_Queue.Dequeue();
			else if (!s_Cur.down) s_Cur.target = null;
			if (!s_Cur.down && !s_Prev.down) { s_TouchCount = 0; return; }
			Touch t = new Touch();
			t.fingerId = 0;
			// tapCount is always 1 here, unlike Unity, which counts quick successive taps.
			t.tapCount = 1;
			t.deltaTime = Time.deltaTime;
			t.position = s_Cur.pos;
			if (s_Cur.down && !s_Prev.down) { t.phase = TouchPhase.Began; t.deltaPosition = Vector2.zero; }
			else
			{
				t.deltaPosition = s_Cur.pos - s_Prev.pos;
				if (!s_Cur.down) t.phase = TouchPhase.Ended;
				else t.phase = t.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
			}
			s_Touch = t;
			s_TouchCount = 1;
		}

		internal static void ResetState()
		{
			s_Queue.Clear();
			s_Cur = new PointerState();
			s_Prev = new PointerState();
			s_EscapeQueued = s_Escape = false;
			s_TouchCount = 0;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{

		// The host's pointer target is the only thing there is to hit.
		static bool Hit(float maxDistance, int layerMask, out RaycastHit hit)
		{
			// The ray, maxDistance and the Linecast ends are ignored here; the hit point is the
			// object's position and the distance is always 1, unlike Unity, which tests the ray
			// against collider geometry.
			hit = new RaycastHit();
			GameObject go = Input.RaycastTarget;
			if (go == null || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) return false;
			Collider col = null;
			foreach (Collider c in go.GetComponents<Collider>())
				if (c.enabled) { col = c; break; }
			if (col == null) return false;
			hit.collider = col;
			hit.point = go.transform.position;
			hit.distance = 1f;
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Hit(maxDistance, layerMask, out hitInfo); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			RaycastHit h;
			return Hit(maxDistance, layerMask, out h) ? new[] { h } : new RaycastHit[0];
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Hit(0f, layerMask, out hitInfo); }
	}

	public struct LayerMask
	{
		static readonly string[] s_Names = new string[32];
		static LayerMask()
		{
			s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water";
			s_Names[5] = "UI"; s_Names[8] = "GUI"; s_Names[9] = "Panel"; s_Names[10] = "Battle"; s_Names[11] = "Effect"; s_Names[12] = "Puzzle";
		}

		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
	}
}
