// Stand-in for the Unity scene's menus and popups and their prefabs: the objects, buttons and inspector values
// the menu scripts find (FindChild paths, OnButtonPressed names, popup buttons' methods); art is blank.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class GameScene
{
	// The popups built like Popup_CommonDialog: background, frame, check / message / select modes with their
	// texts and buttons; each part is made where the popup has that field.
	static readonly string[] DialogParts = { "BackGround=BackGround", "Frame=PopupFrame",
		"Frame/CheckMode=CheckDialog", "Frame/MessageMode=MessageDialog", "Frame/SelectMode=SelectDialog",
		"*Frame/CheckMode/ButtonOK:CheckButtonOk=ButtonOK", "*Frame/SelectMode/ButtonYes:SelectButtonYes=ButtonYes",
		"*Frame/SelectMode/ButtonNo:SelectButtonNo=ButtonNo", "Frame/CheckMode/TitleText=HeaderTextCheck",
		"Frame/CheckMode/MessageText=MessageTextCheck", "Frame/CheckMode/ButtonOK/Text=ButtonOkTextCheck",
		"Frame/MessageMode/TitleText=HeaderTextMessage", "Frame/MessageMode/MessageText=MessageTextMessage",
		"Frame/SelectMode/TitleText=HeaderTextSelect", "Frame/SelectMode/MessageText=MessageTextSelect",
		"Frame/SelectMode/ButtonYes/Text=ButtonOkTextSelect", "Frame/SelectMode/ButtonNo/Text=ButtonNoTextSelect" };

	/// <summary>
	/// Makes each menu with Menu, then adds the parts that need loops or values set afterwards.
	/// Several later steps use FindChild on paths that the part lists above them created, so the
	/// order of these statements matters.
	/// </summary>
	static void BuildMenus()
	{
		((Menu_Title)Menu("Menu_Title", typeof(Menu_Title), true, false)).TitleMaterial = new Material((Shader)null);
		Menu("Menu_Opening", typeof(Menu_Opening), true, false);

		EX2D_GUIController common = Menu("Menu_Common", typeof(Menu_Common), false, true, "*BoardTop/MenuButton", "*BoardTop/RevivalItem",
			"BoardTop/CPFrame", "BoardTop/HitPointText", "BoardTop/HitPointTimeText", "BoardTop/HitPointLimitText", "BoardTop/StoneText",
			"*TitleBar/ButtonBack=BackButton", "TitleBar/TitleText#exSpriteFont", "TitleBar/CompleteObj", "UIBackGround", "BlackObj", "MenuBack");
		// Splitting on spaces gives six names. For "Config" this makes the button "*Menu/Config"
		// and its text "Menu/Config/ConfigText", which also creates the "Menu" child that is moved
		// below.
		foreach (string b in "Config Help Shop Friend Ranking Brinono".Split(' '))
			Parts(common, common.transform, "*Menu/" + b, "Menu/" + b + "/" + b + "Text");
		// The slide-out menu: off the screen until MenuButton opens it.
		((Menu_Common)common).MenuBarPos = new UIPosition { Default = new Vector3(Screen.width, 0f, 0f), Open = Vector3.zero };
		// FindChild("Menu") only finds something because the loop above made it. The bar starts at
		// Default, which is Screen.width to the right.
		common.transform.FindChild("Menu").localPosition = ((Menu_Common)common).MenuBarPos.Default;
		// "CPBar0" + i gives CPBar00 through CPBar09, ten bars under CPFrame.
		for (int i = 0; i < 10; i++) Parts(common, common.transform, "BoardTop/CPFrame/CPBar0" + i + "#exSpriteBorder");
		// GUIManager gets direct references to Menu_Common's shared title bar and board buttons.
		// Each FindChild needs its path in Menu_Common's part list, or GetComponent is called on
		// null.
		GUIManager gm = GuiRoot.GetComponent<GUIManager>();
		gm.CommonAtlas = CommonAtlas;
		gm.CommonBackButton = common.transform.FindChild("TitleBar/ButtonBack").GetComponent<EX2D_Button>();
		gm.CommonItemButton = common.transform.FindChild("BoardTop/RevivalItem").GetComponent<EX2D_Button>();
		gm.CommonMenuButton = common.transform.FindChild("BoardTop/MenuButton").GetComponent<EX2D_Button>();
		gm.CommonTitleBarText = common.transform.FindChild("TitleBar/TitleText").GetComponent<exSpriteFont>();

		// With current and back both true, this menu takes the back key, unlike Menu_Title and
		// Menu_Opening.
		Menu_StageSelect select = (Menu_StageSelect)Menu("Menu_StageSelect", typeof(Menu_StageSelect), true, true,
			"StageFrontPanel", "*StageArrowLeft", "*StageArrowRight", "ChapterName", "StageName", "ChapterAccountText",
			"*MenuStage/AreaArrowLeft", "*MenuStage/AreaArrowRight", "MenuStage/PageArround1/Forcus", "MenuStage/PageArround2/Forcus",
			"MenuStage/PageArround3/Forcus", "MenuStage/PageArround4/Forcus",
			"*MenuScore/CancelButton", "MenuScore/CancelButton/BackText", "*MenuScore/GoButton", "MenuScore/GoButton/GoText",
			"*MenuScore/RankingButton", "MenuScore/RankingButton/RankingSendText", "MenuScore/Star01On", "MenuScore/Star02On", "MenuScore/Star03On");
		// Parts is given the MenuScore transform, which exists only because the part list above
		// made children under it.
		Parts(select, select.transform.FindChild("MenuScore"), "TimeText", "ClearRankText", "MaxComboText", "MaxComboCountText",
			"HighScoreText", "HighScoreCountText", "RankingPtText", "RankingCountText");
		// The stage list and the score view swap places: off the screen at Default, on it at Open.
		select.MenuStagePos = new UIPosition { Default = new Vector3(Screen.width, 0f, 0f), Open = Vector3.zero };
		select.AreaPanelNum = 7;
		select.AreaPanelWidth = 90f;
		// The chained assignment also keeps the prefab in GameScene, where BuildMenuResult reads
		// it. This therefore has to run before that method.
		select.StagePanelPrefab = StagePanelPrefab = Template("StagePanel", typeof(SwipePanel), typeof(exSprite));
		select.AreaPanelPrefab = Template("AreaPanel", typeof(AreaPanelControl), typeof(EX2D_Button),
			"Lock", "New", "StarOff1/StarOn", "StarOff2/StarOn", "StarOff3/StarOn", "NumberText1#exSprite", "NumberText2#exSprite");
		// Template created the AreaPanelControl on the prefab root, so GetComponent finds it
		// there.
		AreaPanelControl area = select.AreaPanelPrefab.GetComponent<AreaPanelControl>();
		area.CommonAtlas = CommonAtlas;
		area.NewScaleStart = new UIPosition();
		area.NewScaleLoop = new UIPosition();
		area.GetComponent<EX2D_Button>().MethodToInvoke = "";
		// Kept in GameScene for the result screen too, as with StagePanelPrefab. No second
		// component is passed, so Template adds only the renderer and script.
		select.CharacterStatusPrefs = CharacterStatusPrefab = Template("CharacterStatus", typeof(PlayerStatus), null,
			"BackGround/HP/BarFrame/Bar#exSpriteBorder", "BackGround/HP/HPText#exSpriteFont", "BackGround/HP/HPText/Text#exSpriteFont",
			"BackGround/Another/ExpFrame/Bar#exSpriteBorder", "BackGround/NextExpText#exSpriteFont", "BackGround/NextExpText/Text#exSpriteFont",
			"BackGround/AtkLine/BarFrame/Bar#exSpriteBorder", "BackGround/AtkLine/Title#exSpriteFont", "BackGround/AtkLine/Title/Text#exSpriteFont",
			"BackGround/Another/Lv#CountGraphics", "BackGround/Another/Lv/Count1/Text#exSprite", "BackGround/Another/Lv/Count2/Text#exSprite",
			"BackGround/Another/Lv/Count3/Text#exSprite", "BackGround/Another/Lv/Count4/Text#exSprite", "BackGround/LevelUp", "BackGround/ClassChange");

		EX2D_GUIController option = Menu("Menu_Option", typeof(Menu_Option), true, true, "MenuFrame");
		foreach (string b in "Bgm Se Sleep Vibe".Split(' ')) {
			// For "Bgm", up is "MenuFrame/BGM" and the buttons are
			// "*MenuFrame/BGM_ON_GREY=BgmOnGrey" and "*MenuFrame/BGM_OFF_GREY=BgmOffGrey".
			string up = "MenuFrame/" + b.ToUpper();
			Parts(option, option.transform, "MenuFrame/" + b + "Text", "MenuFrame/" + b + "OnRed", "MenuFrame/" + b + "OffBlue",
				"*" + up + "_ON_GREY=" + b + "OnGrey", "*" + up + "_OFF_GREY=" + b + "OffGrey");
			// The lit side's picture, as show prints it.
			Kit.Add<exSpriteFont>("MenuFrame/" + b + "OnRed", option.transform).text = "on";
			// Kit.Add finds the child that Parts already made, so the text lands on that same
			// object.
			Kit.Add<exSpriteFont>("MenuFrame/" + b + "OffBlue", option.transform).text = "off";
		}

		Menu_Help help = (Menu_Help)Menu("Menu_Help", typeof(Menu_Help), true, true, "*ArrowLeft", "*ArrowRight");
		help.HelpAtlasMat = new Material((Shader)null);
		help.HelpList = new SwipePanel[3];
		// i + 1 numbers the pages Help01 to Help03. The middle page shows "help page 2 / 3".
		for (int i = 0; i < help.HelpList.Length; i++) {
			help.HelpList[i] = Kit.Add<SwipePanel>("HelpList/Help0" + (i + 1), help.transform);
			// Without the collider and GUI layer, SwipeOn's finger and the menu's raycast could
			// not hit the page.
			Clickable(help.HelpList[i]);
			help.HelpList[i].Owner = help;
			// The page's picture, as show prints it.
			Kit.Add<exSpriteFont>("Picture", help.HelpList[i].transform).text = "help page " + (i + 1) + " / " + help.HelpList.Length;
		}

		Menu("Menu_Shop", typeof(Menu_Shop), true, true,
			"*MenuStoneFrame/STONE_BUY1", "MenuStoneFrame/STONE_BUY1/MenuStoneButton3", "*MenuStoneFrame/STONE_BUY3",
			"MenuStoneFrame/STONE_BUY3/MenuStoneButton9", "*MenuStoneFrame/STONE_BUY9", "MenuStoneFrame/STONE_BUY9/MenuStoneButton12",
			"MenuStoneFrame/MenuStoneName", "MenuStoneFrame/MenuStoneMessage",
			"*MenuAdsFrame/ADS_BUY", "MenuAdsFrame/ADS_BUY/MenuAdsButton", "MenuAdsFrame/MenuAdsName", "MenuAdsFrame/MenuAdsMessage");

		Menu("Menu_Friend", typeof(Menu_Friend), true, true, "Background=BackGround",
			"Background/TextRemainNumber=m_FriendCountText", "*Background/ButtonInvite", "*Background/ButtonID");

		Menu_Ranking ranking = (Menu_Ranking)Menu("Menu_Ranking", typeof(Menu_Ranking), true, true, "Layer_10", "Layer_20",
			"RankingList=RankingListObject", "ScrollBar/point", "ScrollBar/bar#exSpriteBorder", "ScrollBar=ScrollBarObject#ScrollBar",
			"Header=HeaderObject", "Footer=FooterObject", "ButtonDayly=ButtonDaylyObject", "*ButtonDayly/Button_Dayly", "*ButtonDayly/Grey_Dayly",
			"ButtonWeekly=ButtonWeeklyObject", "*ButtonWeekly/Button_Weekly", "*ButtonWeekly/Grey_Weekly");
		// Kit.Set also reaches non-public fields. It throws MissingFieldException when
		// Menu_Ranking has no field of that name.
		Kit.Set(ranking, "rank_score_prefab", Template("RankingScore", typeof(RankingScore), null, "lv#exSpriteFont", "name#exSpriteFont",
			"point#exSpriteFont", "rank#exSpriteFont", "rank_1#exSprite", "rank_2#exSprite", "rank_3#exSprite"));
	}

	/// <summary>
	/// Builds every popup first and only then runs Bind over Menus and Popups. Binding earlier
	/// would miss children that later Parts calls make.
	/// </summary>
	static void BuildPopups()
	{
		foreach (Type t in new[] { typeof(Popup_CommonDialog), typeof(Popup_PauseDialog), typeof(Popup_LevelUpDialog),
			typeof(Popup_ClassChangeDialog), typeof(Popup_UnLockChapterDialog), typeof(Popup_ChapterCompleteDialog) }) {
			// Every type in this array shares the Popup_CommonDialog layout, filtered per type
			// below.
			EX2D_GUIController p = Popup(t.Name, t);
			foreach (string spec in DialogParts)
				if (Kit.Field(t, spec.Substring(spec.IndexOf('=') + 1)) != null) Parts(p, p.transform, spec);
		}
		Popup("Popup_InviteRewardsDialog", typeof(Popup_InviteReward), "BackGround=background", "Frame=frame", "*Frame/ButtonOK");
		EX2D_GUIController login = Popup("Popup_LoginBonus", typeof(Popup_LoginBonus), "*BackGround#exSprite", "Frame", "*Frame/ButtonOK:CheckButtonOk");
		// Frame01 to Frame07, the same paths Show checks for stamped days.
		for (int i = 1; i <= 7; i++) Parts(login, login.transform, "Frame/Frame0" + i + "/Stamp");

		// Fields nothing above named: a child of that name (under the check mode in dialogs).
		foreach (GameObject go in Menus) Bind(go.GetComponent<EX2D_GUIController>(), go.transform);
		foreach (GameObject go in Popups) {
			// Dialogs that have a check mode bind their loose fields under it. The others bind
			// from the popup root.
			Transform mode = go.transform.FindChild("Frame/CheckMode");
			Bind(go.GetComponent<EX2D_GUIController>(), mode != null ? mode : go.transform);
		}
	}

	// A menu under GUI/Layer_500, as GUIManager lists it.
	static EX2D_GUIController Menu(string name, Type type, bool current, bool back, params string[] parts)
	{
		// Kit.Obj reuses "Layer_500" once it exists under GuiRoot and adds the script. The cast
		// throws if the type does not derive from EX2D_GUIController.
		EX2D_GUIController c = (EX2D_GUIController)Kit.Obj("Layer_500/" + name, GuiRoot, type).GetComponent(type);
		c.CurrentFlag = current;
		c.BackKeyEnabled = back;
		c.GUILayerMask = GuiMask;
		Parts(c, c.transform, parts);
		// Only controllers listed here are bound later in BuildPopups.
		Menus.Add(c.gameObject);
		return c;
	}

	// A popup under GUI/Layer_600; the back key closes it.
	static EX2D_GUIController Popup(string name, Type type, params string[] parts)
	{
		// Popups leave CurrentFlag unset, unlike menus.
		EX2D_GUIController c = (EX2D_GUIController)Kit.Obj("Layer_600/" + name, GuiRoot, type).GetComponent(type);
		c.BackKeyEnabled = true;
		c.GUILayerMask = GuiMask;
		Parts(c, c.transform, parts);
		Popups.Add(c.gameObject);
		return c;
	}

	// A prefab: root with the script (and a second component), a renderer and its children; a collider on the
	// GUI layer when the script is a touch controller.
	static GameObject Template(string name, Type script, Type second, params string[] parts)
	{
		// The template is a root object, not under GuiRoot. It becomes a prefab at the end.
		GameObject go = Kit.Obj(name, null, typeof(MeshRenderer), script);
		if (second != null) Kit.Comp(go, second);
		Parts(null, go.transform, parts);
		EX2D_GUIController c = go.GetComponent<EX2D_GUIController>();
		// Only a script deriving from EX2D_GUIController gets the collider and GUI layer.
		if (c != null) Clickable(c);
		return Kit.Prefab(go);
	}

	// A swipe panel the finger can hit.
	static void Clickable(EX2D_GUIController c)
	{
		// Kit.Comp adds a component only when it is missing, so calling this again on the same
		// object adds no duplicates.
		Kit.Comp(c.gameObject, typeof(MeshRenderer));
		Kit.Comp(c.gameObject, typeof(BoxCollider));
		// Shell's Buttons and Tap need a collider on this layer for the finger to reach the
		// object.
		c.gameObject.layer = LayerMask.NameToLayer("GUI");
		c.GUILayerMask = GuiMask;
	}
}
