using UnityEngine;

/// <summary>
/// Round shadow under a unit (player, enemy)
/// </summary>
public class CircleShadow : MonoBehaviour
{
	private const string SHADOW_NAME = "Shadow";

	//===========================================================================
	// Shows or hides the shadow: the "Shadow" child if any, else own renderer
	//===========================================================================
	public void SetShadowActive(bool active)
	{
		Transform shadow = transform.FindChild(SHADOW_NAME);
		if(shadow != null)
		{
			shadow.gameObject.SetActive(active);
		}
		else if(renderer != null)
		{
			renderer.enabled = active;
		}
	}
}
