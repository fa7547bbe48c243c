/*
 * Singleton that indexes menu and popup GameObjects by name and opens and closes them through
 * their EX2D_GUIController, tracking one current menu. It also runs the full-screen fade overlays
 * and relays requests to the in-game Menu_Game menu. Initialize builds the dictionaries, loads the
 * language message data and finds the fade objects; Start then relies on those dictionaries to
 * position and hide every menu and popup. Each fade starts a tween whose completion callback sets
 * a flag that IsFade reads, which is how game states wait for fades.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager : EL_Singleton<GUIManager>
{
	public const float CommonBoardTopDelay = 0.25f;
	public const float CommonTitleBarDelay = 0.5f;
	public const float CommonUIDelay       = 0.75f;

	public const float CommonBoardTopTime = 0.4f;
	public const float CommonTitleBarTime = 0.4f;
	public const float CommonUITime = 0.4f;

	/// <summary>
	/// While AdsTopFlag is true, GetAdsCompensation returns AdsTop, so Start places every menu and
	/// popup at (0, -70, 0).
	/// </summary>
	static bool AdsTopFlag = true;
	public static Vector3 AdsBotton = new Vector3(0, 0, 0);
	public static Vector3 AdsTop = new Vector3(0, -70, 0);

	// Menu inspector data
	public GameObject[] menuList;
	public GameObject[] popupList;
	public exAtlas CommonAtlas;
    public EX2D_Button CommonBackButton;
    public EX2D_Button CommonItemButton;
    public EX2D_Button CommonMenuButton;
    public exSpriteFont CommonTitleBarText;
	public GameObject CommonDialog;
	public GameObject UIBackGround;

	public GameObject TestAdsPrefabs;

    public Camera GUICamera
    {
        get { return guiCamera; }
    }
	
	/// <summary>
	/// Keyed by the GameObject name, so callers such as SwitchMenu must pass the exact object name.
	/// </summary>
	private Dictionary<string, EX2D_GUIController> menuDict;
	private Dictionary<string, EX2D_GUIController> popupDict;
	private bool m_Pause;
	private GameObject m_FadeIn;
	private GameObject m_FadeOut;

	private bool FadeInFlag;
	private bool FadeOutFlag;

	private CHANGE_MENU_KIND ChangeMenuKind;

	public enum CHANGE_MENU_KIND
	{
		NONE		= 0,
		FRIEND		= 1,
		SHOP		= 2,
		STAGE_SELECT= 3,
		HELP		= 4,
		OPTION		= 5,
		RANKING		= 6,
		NUM			= 7,
	}

	public enum DIALOG_KIND
	{
		MESSAGE = 0,
		CHECK,
		SELECT,
		NUM,
	}

	public UIPosition FadePos;
	private Camera guiCamera;
    [SerializeField]
    private GameObject finger_icon;

    [SerializeField]
    private GameObject four_piece_blackpnael_prefab;

	[SerializeField]
	private GameObject five_piece_blackpnael_prefab;
	
	private MessageData message;
	/// <summary>
	/// Holds the name of the menu SwitchMenu treats as current, or an empty string when there is
	/// none.
	/// </summary>
	private string currentOpend;

    public GameObject CreateFingerIcon()
    {
        return Instantiate(finger_icon) as GameObject;
    }

    public GameObject CreateFourBlackPanel()
    {
        return Instantiate(four_piece_blackpnael_prefab) as GameObject;
    }

	public GameObject CreateFiveBlackPanel()
	{
		return Instantiate(five_piece_blackpnael_prefab) as GameObject;
	}
	
	public string GetMessage(Message.Common_msg msg)
	{
		return message.GetString ((int)msg);
	}
	
	protected override void Initialize()
	{
		// 参照取得
        guiCamera = GetComponent<Camera>();
		
		// function for building menu and popup dictionaries
		System.Func<GameObject[], Dictionary<string, EX2D_GUIController>> initList = delegate(GameObject[] objects) {
			// Null entries and objects without an EX2D_GUIController are skipped. Two objects with
			// the same name make Dictionary.Add throw, which stops Initialize.
			Dictionary<string, EX2D_GUIController> dict = new Dictionary<string, EX2D_GUIController>();

			for (int i = 0; i < objects.Length; ++i) {
				if (objects[i] == null) {
					continue;
				}
				string key = objects[i].name;
				EX2D_GUIController controller = objects[i].GetComponent<EX2D_GUIController>();
			
				if (key != null && controller != null) {
					dict.Add(key, controller);
					// Each registered controller starts with its controls disabled.
					controller.ControllerEnabled = false;
				}
			}
			return dict;
		};
		
		// initialize menu and popup dictionaries
		menuDict  = initList(menuList);
		popupDict = initList(popupList);
		
		// init other data
		currentOpend = string.Empty;

		string path;
		path="UI/Text/Common_" + MessageData.GetCurrentSuffix(Property.Language) + ".msg";
		message = (MessageData)Resources.Load(path,typeof(MessageData));

		// GameObject.Find returns only active objects, so both fade overlays must be active when
		// this runs; FadeClear then hides them.
		m_FadeIn  = GameObject.Find("GUI/Layer_100/FadeIn");
		m_FadeOut = GameObject.Find("GUI/Layer_100/FadeOut");
		FadeClear();


		// In non-release builds a test ads object is added under Layer_100 at local position (0,
		// 360, -40).
		if(Property.release == false) {
			GameObject ads = Instantiate(TestAdsPrefabs) as GameObject;
			if(ads != null) {
				Transform trans = GameObject.Find("GUI/Layer_100").transform;
				ads.transform.parent = trans;
				ads.transform.localPosition = new Vector3(0, 360, -40);
			}
		}

	}

	/// <summary>
	/// m_Pause is cleared every frame and set only when Menu_Game exists and reports pause, so
	/// CheckPause reflects the latest Update.
	/// </summary>
	void Update () {
		// Pause
		EX2D_GUIController guiGame = null;
		Menu_Game menuGame = null;

		m_Pause = false;

		guiGame = GetMenu("Menu_Game");
		if(guiGame != null) {
			menuGame = guiGame.GetComponent<Menu_Game>();
		}
		if(menuGame != null && menuGame.CheckPause()) {
			m_Pause = true;
		}
	}
	
	void Start()
	{
		// function for enabling or disabling menu dictionaries
		System.Action<Dictionary<string, EX2D_GUIController> > setActive = delegate(Dictionary<string, EX2D_GUIController> dict) {
			foreach (EX2D_GUIController g in dict.Values) {
				g.gameObject.transform.localPosition = GetAdsCompensation();
				g.gameObject.SetActive(false);
			}
		};
		
		// disable all menus and popups at for this instance
	   	setActive(menuDict);
	   	setActive(popupDict);
	}	
	
	/////////////////////////////////////////////////////
	// Anim Callbacks
	/////////////////////////////////////////////////////
	
	public void Open(string name, string animationName) {
		if (! menuDict.ContainsKey(name)) {
			return;
		}
		if (menuDict[name].CurrentFlag == true) {
			currentOpend = name;
		}

		menuDict[name].Open(animationName);
	}
	
	public void Close(string name, string animationName) {
		if (! menuDict.ContainsKey(name)) {
			return;
		}
		// currentOpend is cleared only when it names this menu.
		if (currentOpend == name) currentOpend = string.Empty;

		menuDict[name].Close(animationName);
	}
	
	public void OpenPopup(string popupName, string animationName) {
		if (! popupDict.ContainsKey(popupName)) {
			return;
		}
		popupDict[popupName].Open(animationName);
	}
	
	public void ClosePopup(string popupName, string animationName = "Default") {
		if (! popupDict.ContainsKey(popupName)) {
			return;
		}
		popupDict[popupName].Close(animationName);
	}
	
	/////////////////////////////////////////////////////
	/////////////////////////////////////////////////////
	

	public EX2D_GUIController GetMenu(string menuName) {
		if (! menuDict.ContainsKey(menuName)) {
			return null;
		}
		return menuDict[menuName];
	}
	public EX2D_GUIController GetPopup(string popupName) {
		if (! popupDict.ContainsKey(popupName)) {
			return null;
		}
		return popupDict[popupName];
	}

	public void SetCommonTitleBarText(string text)
    {
        CommonTitleBarText.text = text;
    }

    public void SetCommonBackButton(GameObject obj = null, string invoke = "", bool act = false)
    {
        CommonBackButton.CallBackClass = obj;
        CommonBackButton.MethodToInvoke = invoke;
        CommonBackButton.ButtonEnable = act;
    }

    public void SetCommonItemButton(GameObject obj = null, string invoke = "", bool act = false)
    {
        CommonItemButton.CallBackClass = obj;
        CommonItemButton.MethodToInvoke = invoke;
        CommonItemButton.ButtonEnable = act;
    }

    public void SetCommonMenuButton(GameObject obj = null, string invoke = "", bool act = false)
    {
        CommonMenuButton.CallBackClass = obj;
        CommonMenuButton.MethodToInvoke = invoke;
        CommonMenuButton.ButtonEnable = act;
    }

	/// <summary>
	/// Ignores unknown names and the menu that is already current. With "Menu_Shop" current,
	/// SwitchMenu("Menu_Help") closes the shop with "Default" and then opens help.
	/// </summary>
	public static void SwitchMenu(string toName, string animationName = "Default")
	{
		GUIManager instance = EL_Singleton<GUIManager>.GetInstance();
		
		if (! instance.menuDict.ContainsKey(toName)) {
			return;
		}
		if (instance.currentOpend.Equals (toName)) {
			return;
		}
		// reference old menu
		if (instance.currentOpend != string.Empty) {
			if (Property.debugLog) {
				Debug.Log ("instance.currentOpend  " + instance.currentOpend);
			}
			instance.Close(instance.currentOpend, "Default");
		}
		// open new menu
		instance.Open(toName, animationName);
	}

	public string GetCurrent()
	{
		return currentOpend;
	}

	/// <summary>
	/// Stores the target kind and closes the current menu with "ChangeClose"; ChangeOpen later
	/// opens the menu that matches the stored kind.
	/// </summary>
	public static void ChangeClose(CHANGE_MENU_KIND kind)
	{
		GUIManager instance = EL_Singleton<GUIManager>.GetInstance();
		instance.SetChangeMenuKind(kind);

		instance.Close(instance.GetCurrent(), "ChangeClose");
	}

	/// <summary>
	/// NONE and NUM match no branch, so nothing opens.
	/// </summary>
	public static void ChangeOpen()
	{
		GUIManager instance = EL_Singleton<GUIManager>.GetInstance();
		CHANGE_MENU_KIND kind = instance.GetChangeMenuKind();

		if(kind == CHANGE_MENU_KIND.FRIEND) {
			instance.Open("Menu_Friend", "Default");
		}
		if(kind == CHANGE_MENU_KIND.SHOP)		{
			instance.Open("Menu_Shop", "Default");
		}
		if(kind == CHANGE_MENU_KIND.HELP)		{
			instance.Open("Menu_Help", "Default");
		}
		if(kind == CHANGE_MENU_KIND.OPTION)		{
			instance.Open("Menu_Option", "Default");
		}
		if(kind == CHANGE_MENU_KIND.RANKING)	{
			instance.Open("Menu_Ranking", "Default");
		}
		if(kind == CHANGE_MENU_KIND.STAGE_SELECT)	{
			instance.Open("Menu_StageSelect", "Default");
		}
	}
	
	/*=========================================================================
		フェード関連
	==========================================================================*/

	// get
    public Camera GetCamera()
    {
        if (guiCamera != null)
        {
            return guiCamera;
        }

        guiCamera = GetComponent<Camera>();

        return guiCamera;
    }
	public void FadeIn(float time = 0.0f)
	{
		if(m_FadeOut != null) {
			m_FadeOut.SetActive(false);
		}
		if(m_FadeIn != null) {
			// Both flags are cleared so IsFade reports the new fade as running until its callback
			// fires.
			FadeInFlag	= false;
			FadeOutFlag = false;

			m_FadeIn.transform.localPosition = Vector3.zero;
			m_FadeIn.SetActive(true);

            Vector3 from = FadePos.Default;
            Vector3 to = FadePos.Open;
            // The start x is mirrored; for example, a Default x of 640 starts the slide at -640.
            from.x = -from.x;
			// FadeInFlag becomes true only in FadeInComplete, whose name is passed here along with
			// this object.
			Common.UIClose(m_FadeIn, from, to, gameObject, true, 0.3f, 0.0f, "FadeInComplete");
		}
	}
	
	public void FadeOut(float time = 0.0f)
	{
		if(m_FadeIn != null) {
			m_FadeIn.SetActive(false);
		}
		if(m_FadeOut != null) {
			FadeInFlag = false;
			FadeOutFlag = false;

			m_FadeOut.transform.localPosition = Vector3.zero;
			m_FadeOut.SetActive(true);

			Common.UIOpen(m_FadeOut, FadePos, gameObject, true, 0.3f, 0.0f, "FadeOutComplete");
		}
	}
	
	/// <summary>
	/// Both overlays are hidden here, so IsFade returns false after a fade-in. A fade-out instead
	/// leaves m_FadeOut active and covering the screen.
	/// </summary>
	private void FadeInComplete()
	{
		FadeInFlag = true;
		m_FadeIn.SetActive(false);
		m_FadeOut.SetActive(false);
	}

	private void FadeOutComplete()
	{
		FadeOutFlag = true;
	}

	/// <summary>
	/// With anim true, an active overlay counts as fading until its flag is set. With anim false,
	/// any active overlay counts. After a completed fade-out, IsFade() is false and IsFade(false)
	/// is true.
	/// </summary>
	public bool IsFade(bool anim = true)
	{
		// function for checking fading flags
		System.Func<GameObject, bool, bool, bool> check = delegate(GameObject obj, bool fadeFlag, bool swicth_active) {
			if (obj == null) {
				return false;
			}
			if (obj.activeSelf) {
				if (anim && fadeFlag == true) {
					return false;
				}else{
					return true;
				}
			}
			return false;
		};
		return check(m_FadeIn, FadeInFlag, true) || check(m_FadeOut, FadeOutFlag, false);
	}

	public void FadeClear()
	{
		if(m_FadeIn  != null) { m_FadeIn.SetActive(false);  }
		if(m_FadeOut != null) { m_FadeOut.SetActive(false); }
	}

	public CHANGE_MENU_KIND GetChangeMenuKind()
	{
		return ChangeMenuKind;
	}
	public void SetChangeMenuKind(CHANGE_MENU_KIND kind)
	{
		ChangeMenuKind = kind;
	}

	/// <summary>
	/// True if any popup is active in the hierarchy.
	/// </summary>
	public bool IsDialog()
	{
		for(int i=0; i<popupList.Length; i++) {
			if(popupList[i] != null && popupList[i].activeInHierarchy == true) {
				return true;
			}
		}
		return false;
	}

	/*=========================================================================
		共通ダイアログ
	==========================================================================*/

	public int DialogSelectIndex = -1;
	public string DialogHeaderTextSelect = string.Empty;
	public string DialogMessageTextSelect = string.Empty;
	public string DialogButtonOkTextSelect = string.Empty;
	public string DialogButtonNoTextSelect = string.Empty;

	public void SetDialogSelect(int num)
	{
		DialogSelectIndex = num;
	}

	public int GetDialogSelect()
	{
		return DialogSelectIndex;
	}

	/// <summary>
	/// The call is dropped when Menu_Game is not registered.
	/// </summary>
	public void SetChainCount(Vector3 pos, int count)
	{
		EX2D_GUIController guiGame = null;
		Menu_Game menuGame = null;

		guiGame = GetMenu("Menu_Game");
		if(guiGame != null) {
			menuGame = guiGame.GetComponent<Menu_Game>();
		}
		if(menuGame != null) {
			menuGame.SetChainCount(pos,count);
		}
	}


	public bool CheckPause()
	{
		return m_Pause;
	}

	public static Vector3 GetAdsCompensation()
	{
		if(AdsTopFlag == true) {
			return AdsTop;
		}else{
			return AdsBotton;
		}
	}

	/// <summary>
	/// Returns false without changes while the common dialog is already active. Otherwise it stores
	/// the texts for the popup to read and opens it, using mode as the animation name.
	/// </summary>
	public static bool ReqCmnDialog(string mode, string title="", string message="", string ok="", string no="")
	{
		EX2D_GUIController instance = EL_Singleton<GUIManager>.GetInstance().GetPopup("Popup_CommonDialog");
		if (instance.gameObject.activeSelf) {
			return false;
		}

		EL_Singleton <GUIManager>.GetInstance ().DialogSelectIndex = -1;
		EL_Singleton <GUIManager>.GetInstance ().DialogHeaderTextSelect = title;
		EL_Singleton <GUIManager>.GetInstance ().DialogMessageTextSelect = message;
		EL_Singleton <GUIManager>.GetInstance ().DialogButtonOkTextSelect = ok;
		EL_Singleton <GUIManager>.GetInstance ().DialogButtonNoTextSelect = no;
		EL_Singleton <GUIManager>.GetInstance ().OpenPopup ("Popup_CommonDialog", mode);

		return true;
	}

	/// <summary>
	/// Only acts while Menu_Game is active; it sets the count before starting BattleCountAuto.
	/// </summary>
	public static bool ReqBattleCount(int count)
	{
		EX2D_GUIController instance = EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game");
		Menu_Game gameMenu = null;
		if (!instance.gameObject.activeSelf) {
			return false;
		}

		gameMenu = instance.GetComponent<Menu_Game>();
		if (gameMenu == null) {
			return false;
		}

		gameMenu.BattleGameCount = count;
		gameMenu.PlayAnim("BattleCountAuto", true);

		return true;
	}

	public static bool ReqBossAlert()
	{
		EX2D_GUIController instance = EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game");
		Menu_Game gameMenu = null;
		if (!instance.gameObject.activeSelf) {
			return false;
		}

		gameMenu = instance.GetComponent<Menu_Game>();
		if (gameMenu == null) {
			return false;
		}

		gameMenu.PlayAnim("BossAlert", true);

		return true;
	}
	
	public static bool ReqEnemyStatus()
	{
		EX2D_GUIController instance = EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game");
		Menu_Game gameMenu = null;
		if (!instance.gameObject.activeSelf) {
			return false;
		}
		
		gameMenu = instance.GetComponent<Menu_Game>();
		if (gameMenu == null) {
			return false;
		}
		
		// Called with false, whereas PUZZLE_START_01 plays EnemyStatus with true.
		gameMenu.PlayAnim("EnemyStatus", false);
		
		return true;
	}
}
