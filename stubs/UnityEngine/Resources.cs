// Stands in for the Unity engine: Resources (registered prefabs, JSON data assets, blank art), PlayerPrefs (a JSON file), WWW / WWWForm (real HTTP).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		// Folder holding the data assets as <path>.json.
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, List<Object>> s_Cache = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
		static Dictionary<string, string> s_Files;
		static string s_FilesRoot;

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim().Trim('/'); }

		// Registers a prefab or asset under a path (case-insensitive); a GameObject becomes a prefab (EngineLoop.Prefab).
		public static void Register(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null) EngineLoop.Prefab(go);
			s_Registered[Norm(path)] = asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string p = Norm(path);
			Object o;
			if (s_Registered.TryGetValue(p, out o) && o && type.IsInstanceOfType(o)) return o;
			// Unity hands out the same object each time.
			List<Object> loaded;
			if (!s_Cache.TryGetValue(p, out loaded)) s_Cache[p] = loaded = new List<Object>();
			o = loaded.Find(x => x && type.IsInstanceOfType(x));
			if (o != null) return o;
			o = LoadData(p, type) ?? Placeholder(p, type);
			if (o != null) loaded.Add(o);
			return o;
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static void UnloadUnusedAssets() { }

		internal static void ResetAll()
		{
			s_Registered.Clear();
			s_Cache.Clear();
			s_Files = null;
		}

		// ---- data assets ----

		static string FindFile(string p)
		{
			if (s_Files == null || s_FilesRoot != Root)
			{
				s_Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				s_FilesRoot = Root;
				if (Directory.Exists(Root))
					foreach (string f in Directory.EnumerateFiles(Root, "*.json", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
						s_Files[rel.Substring(0, rel.Length - 5)] = f;
					}
			}
			string file;
			return s_Files.TryGetValue(p, out file) ? file : null;
		}

		// The data asset type: the one asked for, else "$type" in the file, else a ScriptableObject type
		// named like the folder or the file name's prefix ("MapData/MapData_1011", "Data/EnemyParamData_01").
		static Type DataType(string p, Type asked, string json)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(asked) && !asked.IsAbstract && asked != typeof(ScriptableObject)) return asked;
			if (!asked.IsAssignableFrom(typeof(ScriptableObject))) return null;
			List<string> names = new List<string>();
			try
			{
				JToken t = JObject.Parse(json)["$type"];
				if (t != null) names.Add(t.ToString().Split(',')[0]);
			}
			catch (JsonException) { }
			string[] parts = p.Split('/');
			string file = parts[parts.Length - 1];
			int cut = file.IndexOfAny(new[] { '_', '.' });
			names.Add(cut > 0 ? file.Substring(0, cut) : file);
			for (int i = parts.Length - 2; i >= 0; i--) names.Add(parts[i]);
			foreach (string n in names)
			{
				Type t = FindScriptableType(n);
				if (t != null) return t;
			}
			return null;
		}
		static Type FindScriptableType(string name)
		{
			return EngineLoop.FindTypeWhere(t => (t.Name == name || t.FullName == name) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);
		}

		static Object LoadData(string p, Type asked)
		{
			string file = FindFile(p);
			if (file == null) return null;
			string json = File.ReadAllText(file);
			Type t = DataType(p, asked, json);
			if (t == null) return null;
			ScriptableObject o = ScriptableObject.CreateInstance(t);
			try { JsonConvert.PopulateObject(json, o, UnitySerializer.Settings); }
			catch (Exception e) { Debug.LogException(e); }
			string[] parts = p.Split('/');
			o.name = parts[parts.Length - 1];
			return o;
		}

		// Missing art: a blank asset of the asked type (an untyped load gives a Texture2D under UI/, an AudioClip under Sound/, else a prefab).
		static Object Placeholder(string p, Type type)
		{
			if (type == typeof(Object))
			{
				if (p.StartsWith("UI/", StringComparison.OrdinalIgnoreCase)) type = typeof(Texture2D);
				else if (p.StartsWith("Sound", StringComparison.OrdinalIgnoreCase)) type = typeof(AudioClip);
				else type = typeof(GameObject);
			}
			string[] parts = p.Split('/');
			string name = parts[parts.Length - 1];
			Object o;
			if (type == typeof(GameObject))
			{
				GameObject go = new GameObject(name, false);
				go.m_Asset = true;
				o = go;
			}
			else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D();
			else if (type == typeof(AudioClip)) o = new AudioClip();
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else if (type == typeof(AnimationClip)) o = new AnimationClip();
			else return null;
			o.name = name;
			return o;
		}
	}

	// Fills objects as Unity's serializer does: public and [SerializeField] instance fields, no properties,
	// no Dictionary fields, no references to engine objects.
	internal sealed class UnitySerializer : DefaultContractResolver
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnitySerializer(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Ignore,
		};

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			List<MemberInfo> list = new List<MemberInfo>();
			for (Type t = objectType; t != null && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					Type ft = f.FieldType;
					if (typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft)) continue;
					if (typeof(IDictionary).IsAssignableFrom(ft) || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(Dictionary<,>))) continue;
					list.Add(f);
				}
			return list;
		}
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty p = base.CreateProperty(member, memberSerialization);
			p.Readable = true;
			p.Writable = true;
			return p;
		}
	}

	// Kept in a JSON file (FilePath), read on first use, written on Save().
	public static class PlayerPrefs
	{
		public static string FilePath = Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

		static Dictionary<string, object> s_Data;
		static string s_LoadedFrom;

		static Dictionary<string, object> Data
		{
			get
			{
				if (s_Data != null && s_LoadedFrom == FilePath) return s_Data;
				s_Data = new Dictionary<string, object>();
				s_LoadedFrom = FilePath;
				try
				{
					if (File.Exists(FilePath))
						foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(FilePath)))
						{
							JToken v = p.Value;
							if (v.Type == JTokenType.Integer) s_Data[p.Key] = (int)(long)v;
							else if (v.Type == JTokenType.Float) s_Data[p.Key] = (float)(double)v;
							else if (v.Type == JTokenType.String) s_Data[p.Key] = (string)v;
						}
				}
				catch (Exception e) { Debug.LogException(e); }
				return s_Data;
			}
		}

		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Data.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { Data.Remove(key); }
		public static void Save()
		{
			JObject o = new JObject();
			foreach (KeyValuePair<string, object> p in Data) o[p.Key] = JToken.FromObject(p.Value);
			try
			{
				string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
				if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
				File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
			}
			catch (Exception e) { Debug.LogException(e); }
		}
		// Forgets what was read (the next use reads the file again): unsaved changes are lost, as when the app is killed.
		internal static void ResetCache() { s_Data = null; s_LoadedFrom = null; }
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// A real HTTP POST of a form on a background task. Error is null on a 2xx answer, else the status or
	// the connection failure. A coroutine may yield it.
	public class WWW
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task m_Task;
		volatile bool m_Done;
		string m_Text = "", m_Error;

		public WWW(string url, WWWForm form)
		{
			HttpContent content = new FormUrlEncodedContent(form != null ? form.m_Fields : new List<KeyValuePair<string, string>>());
			m_Task = Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await s_Client.SendAsync(req).ConfigureAwait(false))
				{
					byte[] b = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					m_Text = System.Text.Encoding.UTF8.GetString(b);
					m_Error = res.IsSuccessStatusCode ? null : (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
			}
			finally { m_Done = true; }
		}

		// Waits (real time, at most the given seconds) for the answer; true when done.
		internal bool WaitDone(float seconds)
		{
			if (!m_Done) { try { m_Task.Wait(TimeSpan.FromSeconds(seconds)); } catch (Exception) { } }
			return m_Done;
		}

		public string text { get { return m_Done ? m_Text : ""; } }
		public string error { get { return m_Done ? m_Error : null; } }
	}
}
