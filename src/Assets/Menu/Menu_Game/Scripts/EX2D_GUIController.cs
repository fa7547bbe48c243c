/*
 * Base class for GUI screens that keeps an open/close State and turns touch or mouse input into
 * button callbacks. While ControllerEnabled, each frame reads touch 0 or the mouse and raycasts
 * GUICamera into GUILayerMask to find an EX2D_Button. The pressed button is scaled up. On release
 * its callback fires only if the same button is under the pointer, its CallBackClass has this
 * object's name and no transition is running. Open and Close with "None" switch state at once;
 * other names go through the PlayOpenAnimation and PlayCloseAnimation hooks. In this class, only
 * OnOpened re-enables input after an animated open. Escape sends a dummy back button to
 * OnButtonPressed.
 */
using UnityEngine;

/// <summary>
/// GUIコントローラクラス
/// </summary>
public class EX2D_GUIController : MonoBehaviour {
	/// 状態の宣言
	public enum State
	{
		Idle,		// アイドル状態
		Opening,
		Opened,
		Closing,
		Closed
	}
	private	Camera					GUICamera;						// カメラ
	public 	LayerMask				GUILayerMask;					// GUIルートレイ
	public bool						ControllerEnabled  = false;		// 操作有効判定
	public bool						BackKeyEnabled  = false;		// 操作有効判定
	public bool						CurrentFlag  = false;
	/// <summary>
	/// Starts Closed; only Open, Close and the hooks below change it.
	/// </summary>
	private State					currentState = State.Closed;	// 状態
	private GameObject				dummyBackKeyButton;				// ダミーバックキー

	// ペイロード
	protected Object				payloadObject	= null;				// ペイロードオブジェクト

	protected Vector3				mBeginInputPosition;				// タッチの開始時の位置
	/// <summary>
	/// Last pointer position, used to detect mouse movement between frames.
	/// </summary>
	protected Vector3				mPrevInputPosition;					// タッチの位置
	/// <summary>
	/// Name of the button hit when the touch began, or empty; the release test compares names, not
	/// references.
	/// </summary>
	protected string				mBeginInputButton;					// タッチ開始時のボタン
	protected EX2D_Button			mPressedButton		= null;			// 押され続けているボタン
	/// <summary>
	/// The press enlarges the button by 5%, and the release divides by the same factors to undo it.
	/// </summary>
	private	static	Vector3			mPressedScale		= new Vector3 ( 1.05f, 1.05f, 1f );

	public State GetState ( ) {
		return currentState;
	}

	/// <summary>
	/// 遷移中フラグの取得
	/// </summary>
	/// <returns>
	/// true:遷移中 false:遷移中でない
	/// </returns>
	protected bool IsMoving ( ) { return currentState == State.Opening || currentState == State.Closing; }
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake () {
		// GUIカメラを取得
		GUICamera = EL_Singleton<GUIManager>.GetInstance().GetCamera();

		// Runs after the camera is fetched, so overrides can use GetCamera.
		Initialize();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start () {
		// ダミー作成
		dummyBackKeyButton = new GameObject ( "ButtonBack" );
		// The dummy is parented under this controller with CallBackClass set to it, so OnEscape
		// can pass it to OnButtonPressed under the name "ButtonBack".
		EX2D_Button dummy = dummyBackKeyButton.AddComponent< EX2D_Button >( );
		dummy.CallBackClass = gameObject;
		dummyBackKeyButton.transform.parent = gameObject.transform;
	}
	
	/// <summary>
	/// 更新前処理
	/// </summary>
	private void Update () {
		// Runs every frame. Touch handling and OnUpdateSub run only while ControllerEnabled, and
		// so does the Escape check.
		OnUpdateMain( );

		if ( !ControllerEnabled ) { return; }
		// タッチ情報の更新
		CheckTouch( );

		// 個別の処理
		OnUpdateSub();
		
	}

	/// <summary>
	/// タッチ情報更新
	/// </summary>
	protected void CheckTouch() {
		
		// タッチの情報
		Vector3 touchpos;
		// Stationary is the "nothing happened" default, which matches none of the branches below.
		TouchPhase touchphase = TouchPhase.Stationary;
		
		// インプットの情報取得
		if ( Input.touchCount > 0 ) {
			// タッチした座標
			touchpos = Input.GetTouch( 0 ).position;
			// タッチした状態
			touchphase = Input.GetTouch ( 0 ).phase;
		} else {
			// マウスのボタン状態を取得
			if ( Input.GetMouseButtonDown ( 0 ) ) {
				touchphase = TouchPhase.Began;
				mPrevInputPosition = Input.mousePosition;
			}
			// Later checks override earlier ones, so a mouse-up in the same frame becomes Ended.
			// Began stores the position, so it is not turned into Moved that frame. Moved also
			// fires when the mouse moves with no button held.
			if ( mPrevInputPosition != Input.mousePosition ) { touchphase = TouchPhase.Moved; }
			if ( Input.GetMouseButtonUp ( 0 ) ) { touchphase = TouchPhase.Ended; }
			touchpos = Input.mousePosition;
		}
		
		// タッチ開始
		if ( touchphase == TouchPhase.Began ) {
			mBeginInputPosition = touchpos;
			mBeginInputButton = string.Empty;

			// レイ生成
			Ray ray = GUICamera.ScreenPointToRay( touchpos );
			// インスタンス
			RaycastHit hit = new RaycastHit();
			// レイ発射
			if( Physics.Raycast( ray, out hit, 1000.0f, GUILayerMask.value ) ) {
				// ボタンクラスが含まれていたら
				EX2D_Button ins = hit.collider.gameObject.GetComponent<EX2D_Button> ( );
				if ( ins != null ) {
					// ボタンの識別用文字列保存
					mBeginInputButton = ins.name;
					// ボタンプレス保存
					mPressedButton = ins;
					// サイズ保存
					Vector3 sc = mPressedButton.gameObject.transform.localScale; 
					// ボタンのサイズ変更
					mPressedButton.gameObject.transform.localScale = new Vector3 ( sc.x * mPressedScale.x, sc.y * mPressedScale.y, sc.z * mPressedScale.z );
					// ボタンがもつ呼び出すクラスが存在し、かつそのクラスが含まれているオブジェクトがこのスクリプトが含まれているオブジェクトと同じならタッチしたボタンのコールバック呼び出し
					if ( mPressedButton.CallBackClass != null && mPressedButton.CallBackClass.name == gameObject.name ) {
						mPressedButton.OnTouchBeganCallBack ( );
					}
				}
			}

			OnTouchBegan();

		} else if ( touchphase == TouchPhase.Moved ) {
			mPrevInputPosition = touchpos;
			OnTouchMoved();
		} else if ( touchphase == TouchPhase.Ended || touchphase == TouchPhase.Canceled ) {
			// 単純なOnButttonPressedでやりたかったけど、
			// 下にアイテムとかあると正常に判定ができない。
			
			// ボタン処理
			// ボタンが押された状態で
			bool IsEnabled = OnTouchEnded();
			if ( IsEnabled && touchphase == TouchPhase.Ended ) {
				// レイ生成
				Ray ray = GUICamera.ScreenPointToRay( touchpos );
				// インスタンス
				RaycastHit hit = new RaycastHit();
				// レイ発射
				if( Physics.Raycast( ray, out hit, 1000.0f, GUILayerMask.value ) ){
					// ボタンクラス
					EX2D_Button button	= hit.collider.gameObject.GetComponent<EX2D_Button> ( );
					// Fires only if the release lands on the same-named button, the button
					// component is enabled, no open or close is in progress, and the button
					// targets this controller.
					if ( button != null 		// ボタンクラスがあるか
						&& button.name == mBeginInputButton	// ボタンのヒット判定
						&& button.CallBackClass != null
						&& !IsMoving ( )
						&& button.enabled
						&& button.CallBackClass.name == gameObject.name ) {
						button.InvokeCallBack ( );	// コールバック呼び出し
					}
				}
			}
			
			// ボタンが押されていない状態にする
			if( mPressedButton ) {
				// ボタンのサイズを戻す
				Vector3 sc = mPressedButton.gameObject.transform.localScale;
				// Division by the same factors restores the pre-press scale, even if the release
				// landed elsewhere.
				mPressedButton.gameObject.transform.localScale = new Vector3 ( sc.x / mPressedScale.x, sc.y / mPressedScale.y, sc.z / mPressedScale.z );
			}
			mPressedButton = null;
		}
		// Escape is read inside CheckTouch, so it is ignored while ControllerEnabled is false.
		if(Input.GetKeyUp( KeyCode.Escape )){
			OnEscape();
		}

	}

	/// <summary>
	/// 遷移状態に応じて、状態を変更
	/// </summary>
	private void CheckTransition () {
		switch ( currentState ) {
			case State.Opening :		// 遷移中なら遷移終了しているか判定
				break;
			case State.Closing :		// 遷移中なら遷移終了しているか判定
				break;
			default :
				break;
		}
	}

	/// <summary>
	/// GUIを開く
	/// </summary>
	/// <param name="animationName">アニメーションの名前</param>
	public virtual void Open ( string animationName ) {
		gameObject.SetActive ( true );

		AssignLocalizedStrings ( );

		// "None" skips the animation: the state becomes Opened and input is enabled immediately.
		if ( animationName.Equals ( "None" ) == true ) {

			currentState = State.Opened;

			ControllerEnabled = true;

			OnOpened ( );
		} else {
			PlayOpenAnimation ( animationName );
		}
	}

	/// <summary>
	/// GUIを開く
	/// </summary>
	/// <param name="animationName">アニメーションの名前</param>
	public virtual void Open ( string animationName, Object payload ) {
		// The payload belongs to this controller from here on, because Close destroys it.
		payloadObject = payload;
		Open ( animationName );
	}

	/// <summary>
	/// GUIを閉じる
	/// </summary>
	/// <param name="animationName">アニメーションの名前</param>
	public virtual void Close ( string animationName ) {
		if( payloadObject != null ) {
			// Destroyed on every Close, animated or not.
			UnityEngine.Object.Destroy( payloadObject );
			payloadObject = null;
		}
		
		if ( animationName.Equals ( "None" ) == true ) {
			currentState = State.Closed;
			ControllerEnabled = false;

			OnClosed ( );

			gameObject.SetActive ( false );

		} else {
			// Input stops at once even while the close animation runs; PlayCloseAnimation sets
			// Closing.
			ControllerEnabled = false;
			PlayCloseAnimation( animationName );
		}
	}

	/// <summary>
	/// 翻訳を当てる
	/// </summary>
	protected virtual void AssignLocalizedStrings ( ) {
		// 継承後処理を記述

	}

	/// <summary>
	/// GUIを開くアニメーションを開始。継承先で処理を記述。
	/// </summary>
	/// <param name="animationName">アニメーションの名前</param>
	protected virtual void PlayOpenAnimation ( string animationName ) {
		// 継承後処理を記述
		currentState = State.Opening;
	}

	/// <summary>
	/// GUIを閉じるアニメーションを開始。継承先で処理を記述
	/// </summary>
	/// <param name="animationName">アニメーションの名前</param>
	protected virtual void PlayCloseAnimation ( string animationName ) {
		// 継承後処理を記述
		currentState = State.Closing;
	}

	/// <summary>
	/// 開いた時の処理
	/// </summary>
	public virtual void OnOpened ( ) {
		// 継承後処理を記述
		currentState = State.Opened;
		// The only place, besides the "None" open, where this class re-enables input.
		ControllerEnabled = true;
	}

	/// <summary>
	/// 閉じた時の処理
	/// </summary>
	public virtual void OnClosed ( ) {
		// 継承後処理を記述
		currentState = State.Closed;
		ControllerEnabled = false;
		// Closing deactivates the object, which stops Update until the next Open.
		gameObject.SetActive ( false );
	}

	/// <summary>
	/// ボタンが押されたときの処理
	/// </summary>
	/// <param name="iButton">押されたボタン</param>
	public virtual void OnButtonPressed ( EX2D_Button iButton ) {
		// 継承後処理を記述
	}
	
	/// <summary>
	/// Updateの前に呼ばれる
	/// </summary>
	protected virtual void OnUpdateMain ( ) {
	}

	/// <summary>
	/// Updateの中で呼ばれる
	/// </summary>
	protected virtual void OnUpdateSub ( ) {
	}
	
	/// <summary>
	/// タッチ開始時
	/// </summary>
	/// <returns>
	///	処理有効フラグ
	/// </returns>
	protected virtual bool OnTouchBegan ( ) {
		// The default accepts; the result of this call is not used by CheckTouch.
		return true;
	}
	
	/// <summary>
	/// タッチ中
	/// </summary>
	protected virtual bool OnTouchMoved ( ) {
		return true;
	}
	
	/// <summary>
	/// タッチ終了時
	/// </summary>
	protected virtual bool OnTouchEnded ( ) {
		// Returning false here prevents the release from invoking the button callback.
		return true;
	}

	/// <summary>
	/// ボタンタッチ時の処理
	/// </summary>
	/// <param name="iButton">タッチされたボタン</param>
	public virtual void OnButtonTouched ( EX2D_Button iButton ) {
		// 継承後処理を記述
	}

	/// <summary>
	/// 初期化処理（使わない場合はオーバーライドしない）
	/// </summary>
	public virtual void Initialize ( ) {
		// 継承後処理を記述
	}

	/// <summary>
	/// エスケープキー処理
	/// </summary>
	public virtual void OnEscape ( ) {
		// Back is handled only when fully Opened with input and back key enabled. OnButtonPressed
		// receives the dummy, not a real button.
		if( ControllerEnabled && BackKeyEnabled && !IsMoving() && currentState == State.Opened) {
			OnButtonPressed( dummyBackKeyButton.GetComponent< EX2D_Button > ());
		}
	}

	/// <summary>
	/// カメラの取得
	/// </summary>
	/// <returns>
	/// カメラオブジェクト
	/// </returns>
	public Camera GetCamera ( ) { return GUICamera; }
}
