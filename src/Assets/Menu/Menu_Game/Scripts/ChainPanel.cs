/*
 * Shows a pooled "chain" popup with a count near a world position, then floats it up and returns
 * it to its owner's pool. Init must run first: it finds the child CountGraphics, binds it to the
 * atlas and hides the renderer and digits. SetCount clamps the position, picks the singular or
 * plural sprite and starts the move. Each unpaused Update then raises the panel 32 units and grows
 * its scale over one second. After that it hides itself and enqueues itself on
 * owner.ChainPanelQueue.
 */
using UnityEngine;

/// <summary>
/// Chainパネルクラス
/// </summary>
public class ChainPanel : MonoBehaviour {
	public exAtlas Atlas;
	private bool Pause;							// ポーズフラグ
	private CountGraphics Count;				// ダメージ数
	/// <summary>
	/// Seconds since SetCount started the current rise; reset to 0 both at the start and at the
	/// end.
	/// </summary>
	private float MoveTime;
	private bool MoveFlag;
	public Menu_Game owner;
	private Vector3 Scale = new Vector3 (1f, 1f, 1f);
	private Vector3 ScaleNow = new Vector3 ( 1.2f, 1.2f, 1f );
	/// <summary>
	/// Clamped start position that the rise interpolates from, stored by SetCount.
	/// </summary>
	private Vector3 Position = Vector3.zero;

	/// <summary>
	/// 初期化前処理
	/// </summary>
	private void Awake() {
		// 変数初期化
		Count = null;
		MoveTime = 0f;
		MoveFlag = false;
		Position = Vector3.zero;
	}

	// Use this for initialization
	public void Init ( Menu_Game _owner ) {
		owner = _owner;
		Transform Obj = null;

		// 子オブジェクトの検索
		do {
			Obj = transform.FindChild( "Count" );
			gameObject.SetActive( true );
			if ( Obj != null ) { Count = Obj.GetComponent<CountGraphics>(); }
		} while ( false );

		if ( Count != null ) { Count.Init( Atlas ); }

		// Starts hidden. The GameObject stays active from the search above, so Update runs but
		// returns early while MoveFlag is false.
		renderer.enabled = false;
		if ( Count != null ) { Count.gameObject.SetActive( false ); }
	}
	
	/// <summary>
	/// 更新
	/// </summary>	
	private void Update ()
	{
		// ポーズチェック
		if ( Pause ) { return; }

		// 移動したらなんかする
		do {
			float MoveLimit = 1f;
			float LerpTime = 0f;

			if ( !MoveFlag ) { break; }
			MoveTime += Time.deltaTime;
			// Scale progress is offset by half a second, so the scale is already halfway at the
			// start. For example, MoveTime 0.25 gives LerpTime 0.75 and a scale of 1.15, and it
			// reaches ScaleNow after 0.5 s.
			LerpTime = ( MoveTime + 0.5f ) / MoveLimit;
			if ( LerpTime >= 1f ) { LerpTime = 1f; }
			// Position uses MoveTime without the offset, so the 32-unit rise spans the full
			// second; Vector3.Lerp clamps t at 1.
			transform.localPosition = Vector3.Lerp ( Position, Position + Vector3.up * 32  , MoveTime / MoveLimit );
			transform.localScale = Vector3.Lerp ( Scale, ScaleNow, LerpTime );
			if ( MoveTime < MoveLimit ) { break; }
			MoveFlag = false;
			MoveTime = 0f;
			renderer.enabled = false;
			gameObject.SetActive( false );
			// Back to the owner's pool for reuse, which requires owner set by Init.
			owner.ChainPanelQueue.Enqueue( this );
		} while ( false );
	}

	/// <summary>
	/// ポーズ関連
	/// </summary>
	public void SetPause ( bool pause )					{ Pause = pause; }


	public void SetCount ( Vector3 pos, int count ) {
		// A zero or negative count shows nothing and leaves any running move untouched.
		if ( count <= 0 ) { return; }
		MoveTime = 0f;
		MoveFlag = true;
		pos = Common.GetScreenPosition( pos, 0f, 0f );
		pos.z = 0f;
		// Keeps the popup inside the ±200 by ±360 screen area; for example, x = 250 becomes 200.
		if ( pos.x >= 200f ) { pos.x = 200f; }
		if ( pos.x <= -200f ) { pos.x = -200f; }
		if ( pos.y >= 360f ) { pos.y = 360f; }
		if ( pos.y <= -360f ) { pos.y = -360f; }
		transform.localPosition = pos;
		transform.localScale = Scale;
		Position = pos;
		gameObject.SetActive ( true );
		if ( Count != null ) { Count.SetCount ( count ); }
		// Counts above 1 use the plural sprite name.
		if ( count > 1 ) {
			transform.GetComponent<exSprite>().SetSprite ( Atlas, Atlas.GetIndexByName( "chains" ), false );
		} else {
			transform.GetComponent<exSprite>().SetSprite ( Atlas, Atlas.GetIndexByName( "chain" ), false );
		}
		renderer.enabled = true;
		if ( Count != null ) { Count.gameObject.SetActive( true ); }
	}

}
