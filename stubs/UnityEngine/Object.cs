// Stands in for the Unity engine: UnityEngine.Object (identity, == null after Destroy, Destroy, Instantiate, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int m_InstanceID;
		internal string m_Name = "";
		// Set once the object is really destroyed (end of frame): it then compares == null.
		internal bool m_Destroyed;

		public Object() { m_InstanceID = ++s_NextId; }

		public string name
		{
			get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
			set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceID; }
		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object o)
		{
			if (o != null && !(o is Object)) return false;
			return Compare(this, (Object)o);
		}

		// Removes by reference (List.Remove would use the == null semantics of destroyed objects).
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			for (int i = 0; i < list.Count; i++)
				if (ReferenceEquals(list[i], item)) { list.RemoveAt(i); return; }
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return (object)o != null && !o.m_Destroyed; }
		static bool Compare(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an && bn) return true;
			if (an || bn) return false;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) { return Compare(a, b); }
		public static bool operator !=(Object a, Object b) { return !Compare(a, b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		// Destroy: at the end of the frame (or after t seconds).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored and an asset is destroyed like any other object,
			// whereas Unity refuses to destroy an asset unless that argument is true.
			if (Alive(obj)) EngineLoop.DestroyNow(obj);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.SceneObjects(type))
				return o;
			return null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>(EngineLoop.SceneObjects(type));
			Array arr = Array.CreateInstance(type.IsSubclassOf(typeof(Object)) || type == typeof(Object) ? type : typeof(Object), list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return arr as Object[] ?? list.ToArray();
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) return original.CopyAsset();
			GameObject src = go ?? comp.m_GameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneHierarchy(src, map);
			clone.m_Transform.m_LocalPosition = src.m_Transform.position;
			clone.m_Transform.m_LocalRotation = src.m_Transform.rotation;
			clone.m_Name = src.m_Name + "(Clone)";
			EngineLoop.ActivateTree(clone);
			return go != null ? (Object)clone : (Object)map[comp];
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) return Instantiate(original);
			GameObject src = go ?? comp.m_GameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneHierarchy(src, map);
			clone.m_Transform.m_LocalPosition = position;
			clone.m_Transform.m_LocalRotation = rotation;
			clone.m_Name = src.m_Name + "(Clone)";
			EngineLoop.ActivateTree(clone);
			return go != null ? (Object)clone : (Object)map[comp];
		}

		// A copy of a non-GameObject asset (ScriptableObject, Material ...): shallow.
		internal virtual Object CopyAsset()
		{
			// MemberwiseClone leaves list, array and class fields shared with the original, while
			// Unity's Instantiate gives the copy its own serialized data.
			Object o = (Object)MemberwiseClone();
			o.m_InstanceID = ++s_NextId;
			o.m_Destroyed = false;
			o.m_Name = m_Name + "(Clone)";
			return o;
		}

		// Copies the hierarchy without messages; fields copied after every object exists.
		static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
		{
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(src, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				CopyFields(p.Key, p.Value, map);
				p.Value.OnCloned(p.Key);
			}
			return root;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.m_Name, false);
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Layer = src.m_Layer;
			go.m_Tag = src.m_Tag;
			Transform t = go.m_Transform, st = src.m_Transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				go.Attach(nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform ch in st.m_Children.ToArray())
				if (!ch.m_Destroyed) CloneObject(ch.m_GameObject, t, map, pairs);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// Instance fields through base classes, without the engine's bookkeeping (Object, Component, Behaviour, MonoBehaviour).
		internal static FieldInfo[] CopyableFields(Type type)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					list.Add(f);
				}
			result = list.ToArray();
			s_Fields[type] = result;
			return result;
		}

		// Scripts' fields are copied as Unity serializes them: public or [SerializeField] ones; the clone keeps its own
		// initializer for the rest and for plain (non-[Serializable]) class values. Engine components copy all.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			bool script = src.GetType().Assembly != typeof(Object).Assembly;
			foreach (FieldInfo f in CopyableFields(src.GetType()))
			{
				// Public readonly fields pass this filter and are copied, unlike Unity, which does
				// not serialize readonly fields and leaves the clone its initializer value.
				if (script && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
				object v = f.GetValue(src);
				bool keep;
				object nv = CopyValue(v, map, 0, out keep);
				if (script && nv != null && ReferenceEquals(nv, v) && !(v is Object) && !(v is string) && !v.GetType().IsValueType) continue;
				if (!keep) f.SetValue(dst, nv);
			}
		}

		// References into the cloned hierarchy are re-pointed; lists, arrays, dictionaries and [Serializable]
		// class instances are copied; other references are shared. keep: leave the clone's own value.
		static object CopyValue(object v, Dictionary<object, object> map, int depth, out bool keep)
		{
			keep = false;
			// A null field stays null in the clone, whereas Unity's serializer fills a null field
			// of a [Serializable] class type with a new instance.
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsValueType || v is string || depth > 8) return v;
			if (map.TryGetValue(v, out mapped)) return mapped;
			bool k;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				Array a = (Array)v;
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1, out k), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v, nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1, out k));
				return nl;
			}
			// Dictionary and Hashtable fields of scripts are copied entry by entry here, whereas
			// Unity does not serialize them and the clone keeps its own initializer value.
			if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) || t == typeof(Hashtable))
			{
				IDictionary d = (IDictionary)v, nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, depth + 1, out k);
				return nd;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(v is IEnumerable))
			{
				object nv = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				// Recording the copy in map makes two fields that held one instance share one
				// copy, while Unity's serializer stores such instances inline and gives each field
				// its own.
				map[v] = nv;
				foreach (FieldInfo f in CopyableFields(t))
					f.SetValue(nv, CopyValue(f.GetValue(v), map, depth + 1, out k));
				return nv;
			}
			if (v is Delegate || v is IEnumerator) { keep = true; return null; }
			return v;
		}
	}
}
