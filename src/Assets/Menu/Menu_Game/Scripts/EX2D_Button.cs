/*
 * Marks a collider object as a button for EX2D_GUIController's raycasts. Start binds two delegates
 * to the EX2D_GUIController on CallBackClass, but only when MethodToInvoke is an empty string. On
 * release, InvokeCallBack plays an optional sound, then calls the bound OnButtonPressed or sends
 * MethodToInvoke by name. OnTouchBeganCallBack forwards the touch start to OnButtonTouched.
 */
using UnityEngine;

/// <summary>
/// UI ボタンクラス
/// </summary>
public class EX2D_Button : MonoBehaviour {
	
	public bool						ButtonEnable = true;						// ボタン有効判定
	/// <summary>
	/// Object that receives callbacks. For delegate binding it must carry an EX2D_GUIController,
	/// because the GetComponent result is used directly.
	/// </summary>
	public GameObject 				CallBackClass			= null;				// CallBackを呼び出すクラス名
	public string 					MethodToInvoke			= null;				// 呼び出すメソッド名
	private OnButtonPressedDelegate MethodDelegate			= null;				// 呼び出すイベントのデリゲート
	private OnButtonTouchedDelegate OnTouchedDelegate		= null;				// 呼び出すイベントのデリゲート(毎フレーム通信用)	
	public Object					PayloadObject			= null;				// ペイロードオブジェクト
	public string					AliasName				= null;				// 識別用文字列
	public bool						UseClickSound			= false;			// クリック音利用フラグ
	public string					ClickSoundName			= null;				// クリック音名
	public int						id						= 0;				// クリック音ID

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start ( ) {
		// 呼び出す側のコントローラがセットされたら
		if ( CallBackClass != null && MethodToInvoke == string.Empty ) {
			// A null MethodToInvoke fails the equality test above, so no delegates are bound.
			MethodDelegate = ( CallBackClass.GetComponent<EX2D_GUIController> ( ).OnButtonPressed );	// 関数を登録
			OnTouchedDelegate = ( CallBackClass.GetComponent<EX2D_GUIController> ( ).OnButtonTouched );	// 関数を登録(毎フレーム通信用)
		}
	}
	
	/// <summary>
	/// Update
	/// </summary>
	private void Update ( ) {
	}

	/// <summary>
	/// コールバック呼び出し
	/// </summary>
	public void InvokeCallBack ( ) {
		// A disabled button skips both the click sound and the callbacks.
		if ( !ButtonEnable ) { return; }
		// SE再生
		if ( UseClickSound && ClickSoundName != string.Empty ) {
			SoundManager.PlaySE( ClickSoundName, -1, 0.0f, false);
		}
		// クラスが設定してあった場合
		if ( MethodDelegate != null && ( MethodToInvoke == string.Empty || MethodToInvoke == null ) ) {
			MethodDelegate ( this );	// デリゲートを通して登録した関数を呼ぶ
		} else if ( CallBackClass != null && MethodToInvoke != null && MethodToInvoke != string.Empty ) {
			CallBackClass.SendMessage ( MethodToInvoke, this, SendMessageOptions.DontRequireReceiver );	// 登録したメソッド名を呼ぶ
		}
	}

	/// <summary>
	/// コールバック呼び出し
	/// </summary>
	public void OnTouchBeganCallBack () {
		if ( !ButtonEnable ) { return; }
		// クラスが設定してあった場合
		if ( OnTouchedDelegate != null ) {
			// Bound only in Start, so no touch callback fires if binding did not happen.
			OnTouchedDelegate ( this );	// デリゲートを通して登録した関数を呼ぶ
		}
	}
}
