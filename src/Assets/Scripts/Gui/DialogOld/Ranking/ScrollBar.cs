/*
 * Moves a scroll indicator between the top and bottom edges of its bar according to
 * current_percent, which runs from 0 to 1. Touch drags add velocity in percent per second, scaled
 * by the list height passed to Init. Without drag input the velocity decays toward zero by
 * break_value per second. Update integrates the velocity, stops at either end, and repositions the
 * point every frame.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour
{
	private Transform point;
	private exSpriteBorder bar;

	private float start_y;
	private float end_y;

	private float current_percent;

	private float List_Top_Y;
	private float List_Under_Y;

	[SerializeField] private float speed = 0.02f;
	[SerializeField] private float max_speed = 1.0f;
	[SerializeField] private float break_value = 0.1f;
	private struct TouchInfo
	{
		/// <summary>
		/// Velocity in percent per second. A positive value moves the point from start_y toward
		/// end_y, that is, downward.
		/// </summary>
		public float verocity;
		public bool is_moving;
	}

	private TouchInfo touch_info = new TouchInfo();
	
	// Use this for initialization
	void Awake ()
	{
		current_percent = 0.0f;
		ClearTouchInfo();
		
		point = transform.FindChild("point");
		
		Transform tmp = transform.FindChild("bar");
		
		if (tmp != null)
		{
			bar = tmp.gameObject.GetComponent<exSpriteBorder>();
		}
		
		if (bar != null)
		{
			// For example, a bar 200 units high centred at y=0 gives start_y=100 and end_y=-100,
			// so 25 percent places the point at y=50.
			float half = bar.height * 0.5f;
			start_y = bar.transform.localPosition.y + half;
			end_y = bar.transform.localPosition.y - half;
		}
		
		// Awake dereferences point, so a "point" child is required.
		point.transform.localPosition = new Vector3 (0.0f, GetPointY(), -5.0f);	
	}
	
	void ClearTouchInfo ()
	{
		touch_info.verocity = 0.0f;
		touch_info.is_moving = false;
	}
	
	float GetPointY ()
	{
		return Mathf.Lerp (start_y, end_y, current_percent);
	}
	
	float CalcDeltaPercent (float delta_y)
	{
		// Converts a drag distance into a fraction of the list span given to Init. For example, 10
		// units over a 500-unit span gives 0.02.
		return delta_y / (List_Top_Y - List_Under_Y);
	}
	
	public void Init (float list_top, float list_bottom)
	{
		List_Top_Y = list_top;
		List_Under_Y = list_bottom;
		
		current_percent = 0.0f;
		
		ClearTouchInfo();
	}
	
	public float Percent
	{
		get {
			return current_percent;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		current_percent = 0.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( 0.0f < Mathf.Abs(touch_info.verocity) ) {
			current_percent += touch_info.verocity * Time.deltaTime;
			current_percent = Mathf.Min(current_percent, 1.0f);
			
			// Hitting either end clamps the percent and kills the velocity, so there is no bounce.
			if (current_percent <= 0.0f) {
				current_percent = 0.0f;
				touch_info.verocity = 0.0f;
			} else if (1.0f <= current_percent) {
				current_percent = 1.0f;
				touch_info.verocity = 0.0f;
			}
		}
		
		point.transform.localPosition = new Vector3 (0.0f, GetPointY(), -5.0f);
		
		EL_InputManager.Touch touch = default(EL_InputManager.Touch);
		bool is_trigger = EL_InputManager.GetTouch (ref touch);
		
		// With no touch or no vertical movement, the velocity shrinks by break_value*deltaTime
		// each frame. For example, with 0.1 at 60 fps it shrinks by about 0.0017. Once the
		// velocity is within one step of zero it snaps to zero, so it cannot oscillate around
		// zero.
		if (is_trigger == false || Mathf.Abs(touch.deltaPosition.y) < Mathf.Epsilon) {
			if (Mathf.Epsilon < touch_info.verocity) {
				touch_info.verocity -= break_value * Time.deltaTime;
			} else if (touch_info.verocity < -Mathf.Epsilon) {
				touch_info.verocity += break_value * Time.deltaTime;
			}
			
			if ( Mathf.Abs(touch_info.verocity) <= break_value * Time.deltaTime ) {
				touch_info.verocity = 0.0f;
			}
		} else {
			if (touch.phase == TouchPhase.Moved) {
				// Dragging adds velocity rather than setting it, so repeated flicks accumulate up
				// to ±max_speed.
				touch_info.verocity += CalcDeltaPercent (touch.deltaPosition.y) * speed * Time.deltaTime;
				touch_info.verocity = Mathf.Clamp (touch_info.verocity, -max_speed, max_speed);
			}
		}
	}
}
