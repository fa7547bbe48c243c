/// <summary>
/// Waits for the game menu to be free, then starts a stage reset. Update returns early while the
/// owner's CheckPause is true or while a "Menu_StageSelect" menu exists and is active. Otherwise it
/// runs a garbage collection and, outside release builds with the "Auto Debug" flag on, sets the
/// "TIME_SCALE" and "AUTO" flags. It then sets BattleGameCount to 1, clears the stage_new_visible
/// entry for the owner's chapter and stage, and switches the owner to RESET_00. Enter and Exit do
/// nothing.
/// </summary>
public class MenuGame_State_Wait : State<Menu_Game> {
	// コンストラクタ
	public MenuGame_State_Wait() {
	}

	//-----------------------------------------------
	// ステートを開始する
	//-----------------------------------------------
	public override void Enter() {

	}

	//-----------------------------------------------
	// ステートを終了する
	//-----------------------------------------------
	public override void Exit() {

	}

	//-----------------------------------------------
	// 開始
	//-----------------------------------------------
	void Start() {
	}

	//-----------------------------------------------
	// 更新
	//-----------------------------------------------
	void Update() {
		EX2D_GUIController	MenuStageSelect	= null;

		// メニュー画面に入っていたらポーズ扱い
		if( owner.CheckPause() == true ) {
			return;
		}
		// ステージ選択画面が開いていたらポーズ扱い 2014.02.19
		MenuStageSelect	 = EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_StageSelect");
		if( MenuStageSelect != null && MenuStageSelect.gameObject.activeSelf == true ) {
			return;
		}

		Common.GarbageCollection();
		
		if(Property.release == false) {
			if(DebugMenu.GetFlag("Auto Debug")) {
				DebugMenu.SetFlag("TIME_SCALE", true);
				DebugMenu.SetFlag("AUTO", true);
			}
		}
		owner.BattleGameCount = 1;
		SaveData.save_field.stage_new_visible[owner.GetChapterIndex(), owner.GetStageIndex()] = false;
		owner.ChangeState(Menu_Game.STATE.RESET_00);
	}

} // end of class MenuGame_State_Wait
