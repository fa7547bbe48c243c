/*
 * Detects horizontal swipes that start on this object and forwards them to Owner through
 * SendMessage, using configurable method names. OnTouchBegan raycasts the GUI layer and arms
 * detection only when the hit object has this object's name, ignoring "(Clone)". OnTouchMoved
 * fires at most one swipe per touch once the horizontal travel exceeds SwipeLength. OnTouchEnded
 * disarms detection and reports whether a swipe happened.
 */
using UnityEngine;

public class SwipePanel : EX2D_GUIController
{
	public EX2D_GUIController Owner;

	public string LeftMethodInvoke = "LeftSwipe";
	public string RightMethodInvoke = "RightSwipe";
	public string UpMethodInvoke = "UpSwipe";
	public string DownMethodInvoke = "DownSwipe";

	public float SwipeLength = 30f;

	private bool isSwipeDetectorBegan;
	private bool isSwipeExecuted;
	private Vector3 detectBeganPos = Vector3.zero;

	public void Clear()
	{
		isSwipeDetectorBegan = false;
		isSwipeExecuted = false;
		detectBeganPos = Vector3.zero;
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);

		if (animationName.Equals("Default"))
		{
			// The "Default" animation has no motion here. The opened and closed callbacks run
			// immediately.
			OnOpened();
		}
	}
	
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);

		if (animationName.Equals("Default"))
		{
			OnClosed();
		}
	}

	protected override bool OnTouchBegan()
	{
		// Both flags are reset on each new touch, so a swipe from an earlier touch cannot leak
		// into this one.
		isSwipeDetectorBegan = false;
		isSwipeExecuted = false;

		Vector3 pos;
		if (Input.touchCount > 0)
		{
			pos = Input.GetTouch(0).position;
		}
		else
		{
			pos = Input.mousePosition;
		}

		Ray ray = GetCamera().ScreenPointToRay(pos);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000, GUILayerMask.value))
		{
			GameObject obj = hit.collider.gameObject;
			if (obj != null)
			{
				// The "(Clone)" suffix is removed from both names, so an instantiated copy still
				// matches its own collider.
				string targetName = obj.name.Replace("(Clone)", string.Empty);
				string ownerName = gameObject.name.Replace("(Clone)", string.Empty);

				if (targetName == ownerName)
				{
					isSwipeDetectorBegan = true;

					if (Input.touchCount > 0)
					{
						detectBeganPos = Input.GetTouch(0).position;
					}
					else
					{
						detectBeganPos = Input.mousePosition;
					}
				}
			}
		}

		return true;
	}

	protected override bool OnTouchMoved()
	{
		if (isSwipeDetectorBegan && !isSwipeExecuted)
		{
			Vector3 current;
			if (Input.touchCount > 0)
			{
				current = Input.GetTouch(0).position;
			}
			else
			{
				current = Input.mousePosition;
			}

			// diff is the start position minus the current one. For example, starting at x=100 and
			// moving to x=140 gives -40, which is below -30 and calls Left.
			Vector3 diff = detectBeganPos - current;
			if (diff.x < -SwipeLength)
			{
				isSwipeDetectorBegan = false;
				isSwipeExecuted = true;

				Left();
			}
			else if (diff.x > SwipeLength)
			{
				isSwipeDetectorBegan = false;
				isSwipeExecuted = true;

				Right();
			}
		}
		return true;
	}

	protected override bool OnTouchEnded()
	{
		// Returns false after a swipe has fired and true otherwise. Both paths clear the flags.
		if (isSwipeExecuted)
		{
			isSwipeDetectorBegan = false;
			isSwipeExecuted = false;
			return false;
		}
		else
		{
			isSwipeDetectorBegan = false;
			isSwipeExecuted = false;
			return true;
		}
	}

	private void Left()
	{
		if (Owner != null)
		{
			Owner.SendMessage(LeftMethodInvoke);
		}
	}

	private void Right()
	{
		if (Owner != null)
		{
			Owner.SendMessage(RightMethodInvoke);
		}
	}
}
