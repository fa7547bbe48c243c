/*
 * Destroys its own game object destroyTime seconds after Start runs.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour {
	
	public float destroyTime = 5f;
	void Start ()
	{
		Destroy(gameObject, destroyTime);
	}

}
