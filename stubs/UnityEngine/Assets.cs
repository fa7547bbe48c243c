// Stands in for the Unity engine: assets (ScriptableObject, Shader, Material, Texture, AudioClip), AudioSource, AudioListener.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs here, which may be non-public; Unity's CreateInstance also
		/// calls Awake and OnEnable on the new object.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Empty in this stub, so no global shader value is stored, unlike Unity, which sets the
		/// matrix for all shaders.
		/// </summary>
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { }
	}

	// Named colours and textures; renderer.material hands out a per-renderer copy.
	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetColor(string name, Color c) { m_Colors[name] = c; }
		public Texture GetTexture(string name) { Texture t; m_Textures.TryGetValue(name, out t); return t; }
		public void SetTexture(string name, Texture t) { m_Textures[name] = t; }
		public void CopyPropertiesFromMaterial(Material m)
		{
			m_Colors = new Dictionary<string, Color>(m.m_Colors);
			m_Textures = new Dictionary<string, Texture>(m.m_Textures);
		}
		internal override Object CopyAsset()
		{
			Material m = (Material)base.CopyAsset();
			m.CopyPropertiesFromMaterial(this);
			return m;
		}
	}

	public class Texture : Object { }
	public class Texture2D : Texture
	{
		/// <summary>
		/// Only this internal constructor exists here, unlike Unity, whose Texture2D has public
		/// constructors that take a width and a height.
		/// </summary>
		internal Texture2D() { }
	}

	// ---- audio ----

	// A clip: name and length (blank clips last 1 s).
	public class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip() { }
	}

	// Plays nothing: keeps the values; play time passes with the frames (real time, times the pitch).
	public class AudioSource : Behaviour, IFrameTicker
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f, pitch = 1f;
		bool m_Playing, m_Paused;
		float m_Time;
		List<float> m_OneShots = new List<float>();

		public bool isPlaying { get { return (m_Playing && !m_Paused) || m_OneShots.Count > 0; } }

		public void Play() { m_Playing = clip != null; m_Paused = false; m_Time = 0f; }
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_OneShots.Clear(); }
		public void Pause() { m_Paused = true; }
		/// <summary>
		/// volumeScale is ignored in this stub; only the clip's length is kept, to time the
		/// one-shot. In Unity the value scales the volume of that one-shot.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) m_OneShots.Add(c.length); }

		void IFrameTicker.Tick(float dt, float unscaled)
		{
			if (AudioListener.pause) return;
			float step = unscaled * Math.Abs(pitch);
			for (int i = m_OneShots.Count - 1; i >= 0; i--)
			{
				m_OneShots[i] -= step;
				if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i);
			}
			if (!m_Playing || m_Paused) return;
			if (clip == null) { m_Playing = false; return; }
			m_Time += step;
			if (m_Time >= clip.length)
			{
				if (loop && clip.length > 0f) m_Time %= clip.length;
				else { m_Playing = false; m_Time = 0f; }
			}
		}
		internal override void OnCloned(Component original)
		{
			m_Playing = m_Paused = false;
			m_Time = 0f;
			m_OneShots = new List<float>();
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
