/*
 * Runs a shop menu screen. Opening it shows the shared board and title bar, deactivates the
 * ad-removal frame when Native.IsAdsRemoveEnable returns false, and slides both frames in. A back
 * press slides them out and hands off to stage select. Button presses are routed by the button
 * object's name to purchase requests with product indices 0 to 3, to back navigation, or to a
 * drink-use dialog. That dialog does not block: ApplyItemButton opens it and sets UseDrinkFlag,
 * and OnUpdateMain polls the selection each update until YES or NO clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;//<KEY, VALUE>

public class Menu_Shop : EX2D_GUIController {
	//------------------------------
	// POSITION
	//------------------------------
	public GameObject				MenuStoneFrame;							// 蘇生石購入
	public GameObject				MenuAdsFrame;							// お得なキャッシュパック
	public exSpriteFont				MenuStoneName;							// 名前
	public exSpriteFont				MenuStoneMessage;						// メッセージ
	public exSpriteFont				MenuStoneButton3;						// 蘇生石3個
	public exSpriteFont				MenuStoneButton9;						// 蘇生石9個
	public exSpriteFont				MenuStoneButton12;						// 蘇生石12個
	public exSpriteFont				MenuAdsName;							// 名前
	public exSpriteFont				MenuAdsMessage;							// メッセージ
	public exSpriteFont				MenuAdsButton;							// 広告消し
	[SerializeField]
	public UIPosition					MenuStoneFramePos;						// 蘇生石購入ポジション
	public UIPosition					MenuAdsFramePos;						// お得なキャッシュパック ポジション

	/// <summary>
	/// Set to true only by ApplyItemButton after it opens the dialog. While it is true,
	/// OnUpdateMain polls the dialog result, and a YES or NO answer sets it back to false.
	/// </summary>
	public bool						UseDrinkFlag;							// 栄養ドリンク使用フラグ


	//--------------------------------------------------------------
	// METHODS
	//--------------------------------------------------------------
	//----------------------------------
	// オープン処理　　　　
	//----------------------------------
	public override void Open(string animationName) {
		base.Open(animationName);

		EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "BoardTop");
		EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "TitleBar");

		// 広告消しが購入済みの場合非表示
		if (Native.IsAdsRemoveEnable() == false) {
			// Nothing in this class reactivates the frame. PlayOpenAnimation still passes it to
			// Common.UIOpen whether or not it is active.
			MenuAdsFrame.SetActive(false);
		}

		// BGM
		SoundManager.FadeBGM("UI_BGM_2", 1.0f);
	}

	//----------------------------------
	// クローズ処理　　　　
	//----------------------------------
	public override void Close(string animationName) {
		base.Close(animationName);

		EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "BoardTop");
		EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar");
	}

	//----------------------------------
	// 文字列設定　　　　
	//----------------------------------
	protected override void AssignLocalizedStrings() {
		// タイトル
		EL_Singleton<GUIManager>.GetInstance().SetCommonTitleBarText(EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.TITLE_SHOP));

		// 蘇生石購入
		MenuStoneName.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REBORN_STONE);
		MenuStoneMessage.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REBORN_STONE_MESSAGE);
		MenuStoneButton3.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REBONE_DRINK1);
		MenuStoneButton9.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REBONE_DRINK3);
		MenuStoneButton12.text	= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.REBONE_DRINK9);

		// お得なキャッシュパック
		MenuAdsName.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.ADS_REMOVE);
		MenuAdsMessage.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.ADS_REMOVE_MESSAGE);
		MenuAdsButton.text		= EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.ADS_REMOVE_BUTTON);
	}

	//----------------------------------
	// 開始時処理　　　　
	//----------------------------------
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		
		// Only the "Default" name enables the external shop button and starts the slide-ins. The
		// stone frame waits 0.9s and the ads frame waits 0.75s, so the ads frame starts moving
		// first. Both name OnOpened as their completion callback.
		if (animationName.Equals("Default"))			// 通常
		{
			// 外部ボタン設定
			Native.SetShopMenuButton(true);

			//------------------------------
			// MENU1
			//------------------------------
			Common.UIOpen
			(
				 MenuStoneFrame
				,MenuStoneFramePos
				,base.gameObject
				,true
				,0.4f			// 移動時間
				,0.9f			// 始まりのディレイ
				,"OnOpened"		// 終了コールバック
			);

			//------------------------------
			// MENU2
			//------------------------------
			Common.UIOpen
			(
				 MenuAdsFrame
				,MenuAdsFramePos
				,base.gameObject
				,false
				,0.4f			// 移動時間
				,0.75f			// 始まりのディレイ
				,"OnOpened"		// 終了コールバック
			);
		}
	}
	
	//----------------------------------
	// オープン終了時処理　　　　
	//----------------------------------
	public override void OnOpened() {
		base.OnOpened();

		// The handlers are registered by method name as strings, so renaming ApplyBackButton or
		// ApplyItemButton would silently break these buttons.
		EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(this.gameObject, "ApplyBackButton", true);
		EL_Singleton<GUIManager>.GetInstance().SetCommonItemButton(this.gameObject, "ApplyItemButton", true);
	}
	
	//----------------------------------
	// クローズ終了時の処理 　　
	//----------------------------------
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		
		// Only "ChangeClose", which ApplyBackButton passes, disables the shop button and runs the
		// slide-outs. The stone frame (0.3s delay) finishes into ChangeCloseComplete, while the
		// ads frame (0.25s delay) finishes into OnClosed.
		if (animationName.Equals("ChangeClose"))		// 選択決定後のクローズ
		{
			// 外部ボタン設定
			Native.SetShopMenuButton(false);

			//------------------------------
			// MENU1
			//------------------------------
			Common.UIClose
			(
				 MenuStoneFrame
				,MenuStoneFramePos
				,base.gameObject
				,true
				,0.4f			// 移動時間
				,0.3f				// 始まりのディレイ
				,"ChangeCloseComplete"		// 終了コールバック
			);

			//------------------------------
			// MENU2
			//------------------------------
			Common.UIClose
			(
				 MenuAdsFrame
				,MenuAdsFramePos
				,base.gameObject
				,false
				,0.4f			// 移動時間
				,0.25f				// 始まりのディレイ
				,"OnClosed"		// 終了コールバック
			);
		}
	}
	
	//----------------------------------
	// クローズ終了時処理　　　　
	//----------------------------------
	public override void OnClosed() {
		base.OnClosed();
	}

	//----------------------------------
	// ボタンが押された時の処理　　　　
	//----------------------------------
	public override void OnButtonPressed(	EX2D_Button iButton		// イベントが発生したボタン
									) {
		// 金の無駄遣い強制中は操作を受け付けない
		if (GameManager.CheckForce() == true) {
			return;
		}

		// The match is on the GameObject name of the pressed button, so renaming a button in the
		// scene changes which case runs. Unlisted names fall through to default and do nothing.
		switch(iButton.name) {
			//--------------------
			// フレーム
			//--------------------
			case("ButtonBack"):
			{
				ApplyBackButton();
			}
			break;

			//--------------------
			// 広告消し購入
			//--------------------
			case("ADS_BUY"):
			{
				// Product index 0 is the ad-removal purchase. Indices 1, 2 and 3 are the drink
				// packs below.
				Native.RequestPurchase(0);
			}
			break;

			//--------------------
			// 蘇生石1個購入
			//--------------------
			case("STONE_BUY1"):
			{
				// When Property.release is false, drinks are added to the save right away and the
				// purchase is still requested afterwards. This call passes 99 as the second
				// argument, while the use path passes SaveData.MaxDrink.
				if (Property.release == false) {
					SaveData.AddDrink(1, 99);
				}
				Native.RequestPurchase(1);
			}
			break;
			//--------------------
			// 蘇生石3個購入
			//--------------------
			case("STONE_BUY3"):
			{
				if (Property.release == false) {
					SaveData.AddDrink(3, 99);
				}
				Native.RequestPurchase(2);
			}
			break;

			//--------------------
			// 蘇生石9個購入
			//--------------------
			case("STONE_BUY9"):
			{
				if (Property.release == false) {
					SaveData.AddDrink(9, 99);
				}
				Native.RequestPurchase(3);
			}
			break;
		
			//--------------------
			// 回復アイテム
			//--------------------
			case("RevivalItem"):
			{
				ApplyItemButton();
			}
			break;
		
			default:
			break;
		}
	}

	//--------------------------------
	// 戻るボタンを押したときの処理
	//--------------------------------
	private void ApplyBackButton() {
		// 金の無駄遣い強制中は操作を受け付けない
		if (GameManager.CheckForce() == true) {
			// This method is also reached through the common back button registered in OnOpened,
			// which bypasses OnButtonPressed, so it repeats the force check.
			return;
		}

		// SE 再生
		SoundManager.PlaySE("DECIDE");

		// The common back button registration is cleared before the close starts, so another press
		// does not call this method again during the close animation.
		EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(null, string.Empty, false);

		// 関数呼び出しクローズ
		this.Close("ChangeClose");
	}

	//--------------------------------
	// ChangeClose完了時処理
	//--------------------------------
	void ChangeCloseComplete() {
		// Stage select is recorded as the next menu before the transition starts. OnClosed is
		// called directly because this callback takes its place for the stone frame's slide-out.
		EL_Singleton<GUIManager>.GetInstance().SetChangeMenuKind(GUIManager.CHANGE_MENU_KIND.STAGE_SELECT);
		OnClosed();
		
		// 演出
		GUIManager.ChangeOpen();
	}

	//--------------------------------
	// アップデートメインクロージャー
	//--------------------------------
	protected override void OnUpdateMain() {
		// 栄養ドリンク使用
		if (UseDrinkFlag == true) {
			// Any result other than YES or NO leaves UseDrinkFlag set, so polling continues on the
			// next update. Both answers also clear the force state through
			// GameManager.SetForce(false).
			int command = EL_Singleton<GUIManager>.GetInstance().GetDialogSelect();
			
			// はい
			if (command == (int)MessageDialog.COMMAND.YES) {
				// A YES answer removes one drink and adds 5 command points. For example, 2 drinks
				// and 10 points become 1 drink and 15 points, subject to whatever limits
				// AddCommandPoint applies.
				UseDrinkFlag = false;
				GameManager.SetForce(false);

				// 栄養ドリンク減らす
				SaveData.AddDrink(-1, SaveData.MaxDrink);

				// コマンドポイント回復
				SaveData.AddCommandPoint(5);
				
				//SE
				SoundManager.PlaySE("HP_RECOVERY");
			}
			
			// いいえ
			if (command == (int)MessageDialog.COMMAND.NO) {
				UseDrinkFlag = false;
				GameManager.SetForce(false);
			}
		}
	}

	//--------------------------------
	// 回復アイテムボタンの処理
	//--------------------------------
	private void ApplyItemButton() {
		// 金の無駄遣い強制中は操作を受け付けない
		if (GameManager.CheckForce() == true) {
			return;
		}

		// レベル最大時は処理しない
		if (SaveData.GetDrink() > 0 && SaveData.GetCommandPoint() < SaveData.CommandPointMax) {
			// The dialog opens only when at least one drink remains and command points are below
			// CommandPointMax. With 0 drinks, or with points already at the maximum, the press
			// does nothing and UseDrinkFlag stays false.
			GUIManager.ReqCmnDialog("Select", EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK), EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.DIA_DRINK_MSG), EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.USE), EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.NON_USE));
			UseDrinkFlag = true;
		}
	}
}
