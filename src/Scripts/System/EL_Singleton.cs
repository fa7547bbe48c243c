using UnityEngine;

// Base of the scene's single components (GUIManager, GameManager, GameData ...).
// GetInstance never creates one: it returns the scene's T, or null when there is none.
public abstract class EL_Singleton<T> : MonoBehaviour where T : EL_Singleton<T>
{
	// Kept while the object's scene root is inactive; found again once it was destroyed.
	private static T instance;

	[System.NonSerialized]
	private bool initialized;

	public static T GetInstance()
	{
		if (instance == null) {
			instance = FindObjectOfType(typeof(T)) as T;
			if (instance == null) {
				return null;
			}
		}
		// Asked before its own Awake: initialize it now.
		instance.InitializeOnce();
		return instance;
	}

	protected virtual void Awake()
	{
		instance = (T)this;
		InitializeOnce();
	}

	private void InitializeOnce()
	{
		if (initialized) {
			return;
		}
		initialized = true;
		Initialize();
	}

	protected virtual void Initialize()
	{
	}
}
