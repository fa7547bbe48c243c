using UnityEngine;

// Small helpers on engine types (pause of an object tree, transform shortcuts).
public static class UnityEnginetypeExtension
{
	//===========================================================================
	// Stops (false) or resumes (true) an object and its children:
	// behaviours (states, iTween ...) and animators; trails hear SetPause.
	//===========================================================================
	public static void SetUpdateEnable(this GameObject obj, bool enable)
	{
		// tell the trails while their helpers are still enabled
		if(!enable)
		{
			obj.BroadcastMessage("SetPause", true, SendMessageOptions.DontRequireReceiver);
		}

		foreach(MonoBehaviour behaviour in obj.GetComponentsInChildren<MonoBehaviour>())
		{
			behaviour.enabled = enable;
		}
		foreach(Animator animator in obj.GetComponentsInChildren<Animator>())
		{
			animator.enabled = enable;
		}

		if(enable)
		{
			obj.BroadcastMessage("SetPause", false, SendMessageOptions.DontRequireReceiver);
		}
	}

	//===========================================================================
	// Sets only the world x
	//===========================================================================
	public static void SetX(this Transform trans, float x)
	{
		Vector3 pos = trans.position;
		pos.x = x;
		trans.position = pos;
	}

	//===========================================================================
	// Local position 0, no rotation, scale 1
	//===========================================================================
	public static void ClearLocal(this Transform trans)
	{
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}
}
