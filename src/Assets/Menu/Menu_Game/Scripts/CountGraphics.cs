/*
 * Draws an integer as up to four digit sprites from an atlas, naming each frame "num_" plus the
 * digit. Init collects the Count1 to Count4 children into a packed array and stores the atlas.
 * SetCount and AddCount change only the target m_Count. Each unpaused Update copies the target
 * into m_NowCount and redraws. WidthCompareFlag decides which end of the slot array the digits
 * fill from.
 */
using UnityEngine;
using System;

/// <summary>
/// カウントクラス
/// </summary>
public class CountGraphics : MonoBehaviour {
	private const float BumpupTime = 0.3f;
	
	/// <summary>
	/// Digit placement. When false, the leftmost digit goes to the last found slot: 42 with four
	/// slots puts '4' in slot 3 and '2' in slot 2. When true, the units digit goes to slot 0 and
	/// '4' to slot 1.
	/// </summary>
	public	bool			WidthCompareFlag = false;
	private bool			m_Pause;			// ポーズフラグ
	private int				m_Length;			// オブジェクト配列長さ
	private int				m_Count;			// カウント
	private int				m_NowCount;			// カウント
	private exSprite[] 		m_CountObj			// オブジェクト配列
		= new exSprite[ 4];
	private exSprite 		m_Count1Obj;		// 1の位
	private exSprite 		m_Count2Obj;		// 10の位
	private exSprite 		m_Count3Obj;		// 100の位
	private exSprite 		m_Count4Obj;		// 1000の位
	private exAtlas 		m_Atlas;			// Atlas
	private float			m_BumpupTime;		// バンプアップ時間

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init ( exAtlas atlas ) {
		Transform Obj = null;
		do {
			// 表示オブジェクト数保存しながら配列登録
			Obj = transform.FindChild( "Count1/Text" );
			// Only the sprites actually found are stored, so the array stays packed: if Count2 is
			// missing, Count3 lands at index 1 and m_Length is 3.
			m_Length = 0;
			if ( Obj != null ) { 
				m_Count1Obj = Obj.GetComponent<exSprite>(); 
				if ( m_Count1Obj != null ) {
					m_CountObj[ m_Length ] = m_Count1Obj;
					m_Length++;
				}
			}

			Obj = transform.FindChild( "Count2/Text" );
			if ( Obj != null ) { 
				m_Count2Obj = Obj.GetComponent<exSprite>(); 
				if ( m_Count2Obj != null ) {
					m_CountObj[ m_Length ] = m_Count2Obj;
					m_Length++;
				}
			}

			Obj = transform.FindChild( "Count3/Text" );
			if ( Obj != null ) { 
				m_Count3Obj = Obj.GetComponent<exSprite>(); 
				if ( m_Count3Obj != null ) {
					m_CountObj[ m_Length ] = m_Count3Obj;
					m_Length++;
				}
			}

			Obj = transform.FindChild( "Count4/Text" );
			if ( Obj != null ) { 
				m_Count4Obj = Obj.GetComponent<exSprite>(); 
				if ( m_Count4Obj != null ) {
					m_CountObj[ m_Length ] = m_Count4Obj;
					m_Length++;
				}
			}
		} while ( false );

		m_Atlas = atlas;
		// Clear draws 0 at once, so the display is valid before the first Update.
		Clear();
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear () {
		m_Count = 0;
		m_NowCount = 0;
		// 更新
		UpdateCount();
	}

	/// <summary>
	/// ポーズ切り替え
	/// </summary>
	/// <param name='pause'>
	/// Pause.
	/// </param>
	public void SetPause ( bool pause ) { m_Pause = pause; }
	
	/// <summary>
	/// 更新
	/// </summary>	
	private void Update ()
	{
		// ポーズチェック
		if ( m_Pause ) { return; }

		// The shown value jumps straight to the target each frame; there is no gradual count.
		m_NowCount = m_Count;
		// 更新
		UpdateCount();
	}

	/// <summary>
	/// カウント更新
	/// </summary>
	public void UpdateCount() {
		String 		NumStr = String.Empty;
		int			CountStrLength = 0;
		int			MaxLength = m_Length - 1;
		exSprite 	NumSprite = null;
		
		// 全オブジェクト消去
		for ( int i = 0 ; i < m_Length ; i++ ) {
			// Every slot is hidden first, so slots beyond the digit count stay hidden.
			m_CountObj[ i ].gameObject.SetActive( false );
		}

		// With no atlas or no slots found, nothing is shown.
		if ( !m_Atlas ) { return; }
		if ( MaxLength < 0 ) { return; }
		// 現在の表示文字列取得
		CountStrLength = m_NowCount.ToString().Length;

		// Stops at whichever is smaller, the slot count or the digit count. For 12345 with four
		// slots, false mode draws "1234" and true mode draws "2345".
		for( int i = 0 ; i <= MaxLength && i < CountStrLength ; i++ ) {
			if ( MaxLength - i < 0 ) { break; }
			if ( !WidthCompareFlag ) {
				NumSprite = m_CountObj[ MaxLength - i ];
			} else {
				NumSprite = m_CountObj[ i ];
			}
			if( NumSprite == null ) { break; }
			if ( !WidthCompareFlag ) {
				// False mode reads digits left to right; true mode reads them right to left
				// through CountStrLength-(i+1).
				NumStr = (String.Empty + m_NowCount).Substring( ( i ), 1 );
			} else {
				NumStr = (String.Empty + m_NowCount).Substring( ( CountStrLength - ( i + 1 ) ), 1 );
			}
			NumSprite.SetSprite ( m_Atlas, m_Atlas.GetIndexByName ( "num_" + NumStr ), false );
			NumSprite.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// カウントセット
	/// </summary>
	public void SetCount( int count ) {
		m_Count = count;
	}

	/// <summary>
	/// カウント加算
	/// </summary>
	public void AddCount( int count ) {
		// AddCount clamps the result to 0..9999; SetCount stores its value unclamped.
		m_Count += count;
		if ( m_Count < 0 ) { m_Count = 0; }
		if ( m_Count > 9999 ) { m_Count = 9999; }
	}

	/// <summary>
	/// カウント
	/// </summary>
	public int GetCount() { return m_Count ; }
	/// <summary>
	/// Returns the value last drawn, which lags GetCount until the next unpaused Update.
	/// </summary>
	public int GetNowCount() { return m_NowCount; }
}
