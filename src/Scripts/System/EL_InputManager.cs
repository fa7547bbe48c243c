using UnityEngine;

// The primary finger, or the mouse when no finger touches: one answer per frame.
public static class EL_InputManager
{
	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;		// screen pixels
		public Vector2 deltaPosition;	// screen pixels since the last frame
	}

	private static int cache_frame = -1;
	private static bool cache_result;
	private static Touch cache_touch;
	private static Vector2 last_mouse_position;

	// True on the Began, Moved/Stationary and Ended frames.
	public static bool GetTouch(ref Touch touch)
	{
		if (cache_frame != Time.frameCount) {
			cache_frame = Time.frameCount;
			cache_result = ReadTouch(ref cache_touch);
		}
		if (cache_result) {
			touch = cache_touch;
		}
		return cache_result;
	}

	private static bool ReadTouch(ref Touch touch)
	{
		if (Input.touchCount > 0) {
			UnityEngine.Touch t = Input.GetTouch(0);
			touch.phase = t.phase;
			touch.position = t.position;
			touch.deltaPosition = t.deltaPosition;
			return true;
		}

		Vector2 mouse = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			touch.phase = TouchPhase.Began;
			touch.deltaPosition = Vector2.zero;
		} else if (Input.GetMouseButtonUp(0)) {
			touch.phase = TouchPhase.Ended;
			touch.deltaPosition = mouse - last_mouse_position;
		} else if (Input.GetMouseButton(0)) {
			touch.deltaPosition = mouse - last_mouse_position;
			touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
		} else {
			return false;
		}
		touch.position = mouse;
		last_mouse_position = mouse;
		return true;
	}
}
