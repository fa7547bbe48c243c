// Stand-in for the Unity editor's scene and prefab files: small helpers the host's scene builder uses
// to make the objects, components and inspector values that the scene held.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

static class Kit
{
	public const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	// Finds or makes the chain of children "a/b/c" under parent (a root when parent is null); returns the last.
	public static GameObject Obj(string path, Transform parent = null, params Type[] comps)
	{
		GameObject go = null;
		foreach (string name in path.Split('/')) {
			Transform t = parent != null ? parent.FindChild(name) : null;
			if (t == null) {
				go = new GameObject(name);
				if (parent != null) go.transform.parent = parent;
			} else go = t.gameObject;
			parent = go.transform;
		}
		foreach (Type c in comps) Comp(go, c);
		return go;
	}

	public static T Add<T>(string path, Transform parent = null) where T : Component
	{
		return (T)Comp(Obj(path, parent), typeof(T));
	}

	// The component of that type on go, added when missing.
	public static Component Comp(GameObject go, Type type)
	{
		Component c = go.GetComponent(type);
		return c != null ? c : go.AddComponent(type);
	}

	// A button as the menus' raycast finds it: EX2D_Button + BoxCollider on the GUI layer.
	// With method null the owner's OnButtonPressed gets it (MethodToInvoke ""), else owner.SendMessage(method).
	public static EX2D_Button Button(string path, Transform parent, GameObject owner, string method = null)
	{
		GameObject go = Obj(path, parent, typeof(BoxCollider));
		go.layer = LayerMask.NameToLayer("GUI");
		EX2D_Button b = (EX2D_Button)Comp(go, typeof(EX2D_Button));
		b.CallBackClass = owner;
		b.MethodToInvoke = method ?? "";
		return b;
	}

	// Sets a field (public or private, base classes too) as the inspector did.
	public static void Set(object target, string field, object value)
	{
		MustField(target.GetType(), field).SetValue(target, value);
	}

	public static object Get(object target, string field)
	{
		return MustField(target.GetType(), field).GetValue(target);
	}

	// A field of the type or its base classes (null when none).
	public static FieldInfo Field(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		return null;
	}

	public static FieldInfo MustField(Type type, string name)
	{
		FieldInfo f = Field(type, name);
		if (f == null) throw new MissingFieldException(type.Name, name);
		return f;
	}

	// What Unity's serializer keeps: public fields and [SerializeField] ones.
	public static bool Serialized(FieldInfo f)
	{
		return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
	}

	// Makes a prefab (an asset), registered under a resource path when one is given.
	public static GameObject Prefab(GameObject go, string resourcePath = null)
	{
		EngineLoop.Prefab(go);
		if (resourcePath != null) Resources.Register(resourcePath, go);
		return go;
	}

	// As Unity's serializer leaves none null: every still-null serialized field of the game's components
	// under root gets a blank object of its type (components on a blank child), [Serializable] classes a
	// new instance, strings "".
	public static void FillBlanks(GameObject root)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true)) {
			if (mb.GetType().Assembly != typeof(GameManager).Assembly) continue;
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly)) {
					if (!Serialized(f)) continue;
					if (f.IsInitOnly || f.IsLiteral) continue;
					object v = f.GetValue(mb);
					if (v is UnityEngine.Object uo ? uo != null : v != null) continue;
					object blank = Blank(f.FieldType, mb.transform, f.Name);
					if (blank != null) f.SetValue(mb, blank);
				}
		}
	}

	static object Blank(Type type, Transform owner, string name)
	{
		if (type == typeof(string)) return "";
		if (type == typeof(GameObject)) return Prefab(new GameObject(name));
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) {
			return Comp(Obj("_" + name, owner), type);
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			return Activator.CreateInstance(type);
		if (type.IsClass && !type.IsArray && type.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			return Activator.CreateInstance(type);
		return null;
	}
}
