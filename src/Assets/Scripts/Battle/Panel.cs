/*
 * Places one grid panel in the world from its PanelIndex and moves it to new indices, either with
 * an iTween tween or with a hand-driven accelerating fall that Update advances each frame. When a
 * move finishes, a non-blank panel inside the grid raises RequestSearchSameColor for whoever polls
 * it. Erase moves EraseState to ERASING and, after a coroutine wait, to ERASED. Fall drops the
 * panel out of view and sets isFall, which blocks further moves, completion handlers and Update
 * until Initialize runs again. Shake wobbles the child visual, and is_Damage keeps Update from
 * snapping it back meanwhile.
 */
using System;
using System.Collections;
using UnityEngine;

public class Panel : MonoBehaviour
{
	/// <summary>
	/// State for the hand-driven move run by Move_Fall: where it started, the time elapsed, the
	/// wait before motion begins, a speed factor that keeps growing, and req, which marks the move
	/// as active.
	/// </summary>
	private class FallInfo
	{
		public Vector3 start_pos;
		public float timer;
		public float delay;
		public float acceleration;
		public bool req;
	}
	
	private bool m_RequestSearchSameColor = false;
	private bool m_NowMoving = false;
	/// <summary>
	/// Set only by Fall and cleared only by Initialize.
	/// </summary>
	private bool isFall = false;
	
	private ERASE_STATE m_EraseState = ERASE_STATE.NONE;
	
	private MeshRenderer cache_render;
	private Transform child_trans;
	private Transform cache_trans;
	
	public enum ERASE_STATE
	{
		NONE = 0,
		/// <summary>
		/// NON_ERASE and NORMAL are aliases with the same value as NONE, so all three compare
		/// equal.
		/// </summary>
		NON_ERASE = NONE, NORMAL = NONE,
		ERASING,
		ERASED,
		
		MAX_NUM,
	}
	
	public enum TYPE
	{
		BLANK = -1,
		
		FIRE = 0,
		HP = 1,
		ICE = 2,
		THUNDER = 3,
		/// <summary>
		/// Counts the four basic colours and shares the value 4 with FIRE_SP.
		/// </summary>
		MAX_NORMAL_PANEL_NUM,
		
		FIRE_SP = 4,
		CURE_SP = 5,
		ICE_SP = 6,
		THUNDER_SP = 7,
		
		MAX_NUM,
	}
	
	public bool RequestSearchSameColor
	{
		get { return m_RequestSearchSameColor; }
		set { m_RequestSearchSameColor = value; }
	}
	public bool NowMoving
	{
		get { return m_NowMoving; }
		set { m_NowMoving = value; }
	}
	
	public ERASE_STATE EraseState
	{
		get { return m_EraseState; }
	}

	public TYPE Type
	{
		get { return m_Type; }
	}
	
	private TYPE m_Type = TYPE.BLANK;

	public PanelIndex Index
	{
		get { return m_PanelIndex; }
		set { m_PanelIndex = value; }
	}
	
	private PanelIndex m_PanelIndex = new PanelIndex();

	public GameObject internal_panel;
	
	// use for initialize
	void Awake()
	{
		cache_trans = gameObject.transform;
		
		iTween.Init(gameObject);
		iTween.Pause(gameObject);
	}

	static void	SetLayerRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively (child.gameObject, newLayer);
		}
	}

	// use for get out of Pool
	public void	Initialize(PanelIndex index, TYPE type)
	{
		iTween.Init(gameObject);
		
		Index = index;
		m_Type = type;
		
		m_EraseState = ERASE_STATE.NONE;
		
		// The visual child is instantiated only the first time a non-blank panel is initialized.
		// Later reuse keeps the existing child, and blank panels never receive one.
		if (internal_panel != null && cache_render == null && type != TYPE.BLANK)
		{
			GameObject obj = GameObject.Instantiate(internal_panel) as GameObject;
			if (obj != null)
			{
				obj.transform.parent = transform;
				obj.transform.localPosition = Vector3.zero;
				cache_render = obj.GetComponentInChildren<MeshRenderer>();
				child_trans = obj.transform;
			}
		}

		SetLayerRecursively(gameObject, LayerMask.NameToLayer("Panel"));
		
		cache_trans.position = CalcPosition(index, m_Type == TYPE.BLANK);
		isFall = false;
	}
	
	/// <summary>
	/// For example, index (3,5) gives (3,5,0), or (3,5,1) when the panel is blank, which pushes
	/// blank panels one unit back along z.
	/// </summary>
	public static Vector3 CalcPosition(PanelIndex index, bool isBlank = false)
	{
		float z = 0f;
		if (isBlank)
		{
			z = 1f;
		}
		return new Vector3((float)index.x, (float)index.y, z);
	}
	
	private FallInfo fall_info = new FallInfo();

	private void	Move_Fall()
	{
		if (!fall_info.req) {
			return;
		}
		
		// Until the delay has passed, timer counts plain seconds. After that, the speed factor
		// grows by its own value times deltaTime, so motion speeds up. For example, at 60 fps a
		// factor of 1 becomes about 1.017, and timer then advances about 0.017.
		if (fall_info.timer <= fall_info.delay) {
			fall_info.timer += Time.deltaTime;
			return;
		}
		
		fall_info.acceleration += fall_info.acceleration * Time.deltaTime;
		fall_info.timer += fall_info.acceleration * Time.deltaTime;
		
		// Progress runs over 0.3 units of timer past the delay and is clamped at 1, so the last
		// frame lands exactly on the target.
		float dif = ( fall_info.timer-fall_info.delay ) / 0.3f;
		
		if ( dif > 1f ) dif = 1.0f;
		// The target is recomputed every frame, so an index change made during the fall redirects
		// it.
		Vector3 end_pos = CalcPosition(m_PanelIndex, m_Type == TYPE.BLANK);
		cache_trans.position = Vector3.Lerp( fall_info.start_pos, end_pos, dif );
		
		if ( fall_info.timer - fall_info.delay > 0.3f ) {
			fall_info.req = false;
			OnMoveCompleteHandler();
		}
	}
	
	private string itween_id = "panel_move";
	public void Move(PanelIndex next_index, iTween.EaseType ease_type, float time, float delay = 0.0f, bool use_iTween = true)
	{
		if (isFall) {
			return;
		}
		
		m_PanelIndex = next_index;
		
		Vector3 panel_pos = CalcPosition(next_index, m_Type == TYPE.BLANK);

		m_NowMoving = true;
		
		// A tween is used only when one is requested and no manual fall is running. Otherwise a
		// manual fall restarts from the current position toward the new index.
		if (use_iTween && !fall_info.req) {
			iTween.Stop(gameObject);
			
			iTween.MoveTo(gameObject, iTween.Hash(
				"x", panel_pos.x,
				"y", panel_pos.y,
				"delay", delay, 
				"time", time, 
				"id", itween_id + next_index.x.ToString() + next_index.y.ToString() , 
				"easetype", ease_type, 
				"oncomplete", "OnMoveCompleteHandler"));
		} else {
			fall_info.start_pos = cache_trans.position;
			fall_info.timer = 0f;
			fall_info.delay = delay;
			fall_info.acceleration = 1f;
			fall_info.req = true;
		}
	}

	public void Fall()
	{
		isFall = true;
		
		iTween.Stop(gameObject);
		
		iTween.MoveTo(gameObject, iTween.Hash(
			"y", -2f,
			"delay", 0.03f,
			"time", 0.3f, 
			"id", "fall", 
			"easetype", iTween.EaseType.easeInCubic));
	}

	private void OnMoveCompleteHandler()
	{
		if (isFall)
		{
			return;
		}

		m_NowMoving = false;
		
		// Only non-blank panels in rows below GRID_HEIGHT ask for a same-colour search after
		// landing.
		if (m_Type != TYPE.BLANK && m_PanelIndex.y < PanelController.GRID_HEIGHT)
		{
			m_RequestSearchSameColor = true;
		}
		
		iTween.Pause(gameObject);
	}
	
	public IEnumerator EraseWait(float time)
	{
		yield return new WaitForSeconds(time);
		OnEraseCompleteHandler();
	}
	
	public void Erase(float panel_delay_time = 0.3f, float panel_erase_time = 0.3f, iTween.EaseType ease_type = iTween.EaseType.easeInCubic)
	{
		// Without a visual child, no coroutine starts, so this method leaves the panel in ERASING.
		if (cache_render != null)
		{
			StartCoroutine(EraseWait(panel_delay_time + panel_erase_time));
		}
		
		m_EraseState = ERASE_STATE.ERASING;
	}

	public void OnEraseCompleteHandler()
	{
		if (isFall)
		{
			return;
		}
		m_EraseState = ERASE_STATE.ERASED;
		iTween.Pause(gameObject);
	}

	// Update is called once per frame
	void Update ()
	{
		if (isFall) {
			return;
		}
		
		if (cache_render != null)
		{
			// Panels in row GRID_HEIGHT or higher stay in the scene but are not drawn.
			cache_render.enabled = m_PanelIndex.y < PanelController.GRID_HEIGHT;
		}
		
		Move_Fall();
		
		// Outside a shake, the child is pinned to the panel origin every frame.
		if ( is_Damage == false && child_trans != null ) {
			child_trans.localPosition = Vector3.zero;
		}
	}
	
	bool is_Damage = false;
	
	IEnumerator Shake_impl ()
	{
		is_Damage = true;

		float time_limit = 0.28f;
		float timer = 0f;
		
		while (timer <= time_limit) 
		{
			timer += Time.deltaTime;
			
			float t = Mathf.Min (time_limit, timer);
			
			// sin(t*70) over 0.28 s covers about 3.1 cycles, which moves the child up to 0.1 units
			// to each side.
			float offset_x = Mathf.Sin (t * 70f) * 0.1f;

			if ( child_trans != null ) {
				child_trans.localPosition = new Vector3( offset_x, 0f, 0f );
			}

			yield return null;
		}

		if ( child_trans != null ) {
			child_trans.localPosition = Vector3.zero;
		}

		is_Damage = false;
	}
	
	public void	Shake()
	{
		// The coroutine is started by its name string.
		StartCoroutine("Shake_impl");
	}
}
