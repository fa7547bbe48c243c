/*
 * Ranking screen with a fixed row for the player in the footer and a scrollable list of ranked
 * rows. Open creates the player's row, slides the parts in, and requests daily data from
 * RankingController. UpdateRanking takes the result: it fills the player's row, destroys the old
 * list rows and builds new ones from the prefab. Each frame, OnUpdateMain turns the scroll bar's
 * Percent into the list's offset. The daily and weekly tab buttons request the matching data and
 * swap which tab sprite is highlighted. Close destroys the list rows, and ChangeCloseComplete
 * destroys the player's row and moves on to stage select.
 */
using System.Collections.Generic;
using ex2D;
using UnityEngine;

public class Menu_Ranking : EX2D_GUIController {
    /// <summary>
    /// Vertical spacing between list rows. It is also the local y offset of the player's row inside
    /// the footer.
    /// </summary>
    private const float SCORE_BOARD_MARGINE = 70f;
    [SerializeField] private GameObject rank_score_prefab;
    /// <summary>
    /// Holds the list rows created by CreateRankingPanel until DestroyRankingPanel destroys them
    /// and empties the list.
    /// </summary>
    private List<RankingScore> score_list = new List<RankingScore>(Property.RANKING_MAX_LIMIT);
    /// <summary>
    /// Player's own row. A new one is instantiated on every Open and destroyed in
    /// ChangeCloseComplete.
    /// </summary>
    private RankingScore my_score;
    private ScrollBar scroll_bar;
    private Transform layer_10;
    private Transform layer_20;
    private Transform ranking_list;
    public GameObject HeaderObject;
    public GameObject FooterObject;
    public GameObject ButtonDaylyObject;
    public GameObject ButtonDaylySelectButton;
    public GameObject ButtonDaylyNotSelectButton;
    public GameObject ButtonWeeklyObject;
    public GameObject ButtonWeeklySelectButton;
    public GameObject ButtonWeeklyNotSelectButton;
    public GameObject RankingListObject;
    public GameObject ScrollBarObject;
    public UIPosition HeaderPosition;
    public UIPosition FooterPosition;
    public UIPosition DaylyPosition;
    public UIPosition WeeklyPosition;
    public UIPosition RankingPosition;
    public UIPosition ScrollBarPosition;
    /// <summary>
    /// Local position of the row that sits at the list origin when the scroll bar is at its end. It
    /// is zero when the list does not scroll.
    /// </summary>
    private Vector3 last_page_pos;

    public override void Initialize() {
        // Children are found by name. The four tab sprites found here replace any values assigned
        // in the inspector.
        layer_10 = transform.FindChild("Layer_10");
        layer_20 = transform.FindChild("Layer_20");
        ranking_list = transform.FindChild("RankingList");
        scroll_bar = transform.FindChild("ScrollBar").gameObject.GetComponent<ScrollBar>();
        ButtonDaylySelectButton = ButtonDaylyObject.transform.FindChild("Button_Dayly").gameObject;
        ButtonDaylyNotSelectButton = ButtonDaylyObject.transform.FindChild("Grey_Dayly").gameObject;
        ButtonWeeklySelectButton = ButtonWeeklyObject.transform.FindChild("Button_Weekly").gameObject;
        ButtonWeeklyNotSelectButton = ButtonWeeklyObject.transform.FindChild("Grey_Weekly").gameObject;
    }

    /// <summary>
    /// Row i (0-based) is placed at y = 200 - 70*i, so row 0 is at 200 and row 9 at -430. Its name
    /// and rank text are 1-based ("RankingScore_1", "1").
    /// </summary>
    private void CreateRankingPanel(int count) {
        const float start_y = 200f;
        for (int i = 0; i < count; i++) {
            RankingScore obj = null;
            obj = ((GameObject) Object.Instantiate(rank_score_prefab)).GetComponent<RankingScore>();
            obj.CacheTrans.parent = ranking_list;
            obj.CacheTrans.localPosition = new Vector3(0f, start_y - (SCORE_BOARD_MARGINE * i), 0f);
            obj.name = "RankingScore_" + (i + 1);
            obj.SetRank((i + 1).ToString());
            score_list.Add(obj);
        }
        // With fewer than 8 rows, the list does not scroll and the bar is hidden. Otherwise the
        // scroll target is row count-4; for 10 rows that is row 6, at y = 200 - 420 = -220.
        if (count < 8) {
            last_page_pos = new Vector3(0f, 0f, 0f);
            scroll_bar.gameObject.SetActive(false);
        }
        else {
            last_page_pos = score_list[count - 4].CacheTrans.localPosition;
            scroll_bar.gameObject.SetActive(true);
        }
        // For 10 rows this is Init(200, -220). For fewer than 8 rows it is Init(200, 0).
        scroll_bar.Init(start_y, last_page_pos.y);
    }

    /// <summary>
    /// my_rank is 1-based, and list must hold at least my_rank entries. For rank 3 the points come
    /// from list[2]. A rank of 0 or less, or above RANKING_MAX_LIMIT, shows the out-of-rank state
    /// with empty points.
    /// </summary>
    public void UpdateRanking(int my_rank, List<RankingController.RankingData> list) {
        var GUI = EL_Singleton<GUIManager>.GetInstance();
        string pt = GUI.GetMessage(Message.Common_msg.RANKING_PT);
        string lv = GUI.GetMessage(Message.Common_msg.RANKING_LV);
        if (0 < my_rank && my_rank <= Property.RANKING_MAX_LIMIT) {
            my_score.SetRank(my_rank.ToString());
            my_score.SetPoint(list[my_rank - 1].score + pt);
            my_score.SetRankScale(true);
        }
        else {
            my_score.SetRankOut();
            my_score.SetPoint(string.Empty);
        }
        my_score.SetName(SaveData.save_field.user_name);
        // The displayed level is the saved level plus one, as in Open.
        my_score.SetLV(lv + (SaveData.save_field.level + 1));
        // Rows are rebuilt on every call, so switching tabs replaces the whole list rather than
        // updating it.
        DestroyRankingPanel();
        CreateRankingPanel(list.Count);
        for (int i = 0; i < list.Count; i++) {
            score_list[i].SetLV(lv + list[i].lv);
            score_list[i].SetPoint(list[i].score + pt);
            score_list[i].SetName(list[i].name);
        }
    }

    private void DestroyRankingPanel() {
        for (int i = 0; i < score_list.Count; i++) {
            Object.Destroy(score_list[i].gameObject);
        }
        score_list.Clear();
    }

    public override void Open(string animationName) {
        // The player's row is created before base.Open. Until UpdateRanking runs, it holds only
        // the level, the name, the bare points unit and an empty rank.
        my_score = ((GameObject) Object.Instantiate(rank_score_prefab)).GetComponent<RankingScore>();
        if (my_score != null) {
            my_score.CacheTrans.parent = FooterObject.transform;
            my_score.CacheTrans.localPosition = new Vector3(0f, SCORE_BOARD_MARGINE, -1f);
            GUIManager GUI = EL_Singleton<GUIManager>.GetInstance();
            string pt = GUI.GetMessage(Message.Common_msg.RANKING_PT);
            string lv = GUI.GetMessage(Message.Common_msg.RANKING_LV);
            my_score.SetLV(lv + (SaveData.save_field.level + 1));
            my_score.SetName(SaveData.save_field.user_name);
            my_score.SetPoint(pt);
            my_score.SetRank(string.Empty);
        }
        base.Open(animationName);
        // The screen always opens on the daily tab, with its sprites set to match.
        EL_Singleton<RankingController>.GetInstance().getDataDaily();
        ButtonDaylySelectButton.SetActive(true);
        ButtonDaylyNotSelectButton.SetActive(false);
        ButtonWeeklySelectButton.SetActive(false);
        ButtonWeeklyNotSelectButton.SetActive(true);
    }

    public override void Close(string animationName) {
        // List rows are destroyed as soon as the close starts; the player's row stays until
        // ChangeCloseComplete.
        DestroyRankingPanel();
        base.Close(animationName);
    }

    protected override void OnUpdateMain() {
        // Vector3.Lerp clamps Percent to 0..1. At 1 with last_page_pos y = -220, the list moves up
        // by 220, putting row 6 at the list's origin. With no scrolling, last_page_pos is zero and
        // the list stays put.
        ranking_list.localPosition = Vector3.Lerp(Vector3.zero, -last_page_pos, scroll_bar.Percent);
        base.OnUpdateMain();
    }

    protected override void AssignLocalizedStrings() {
        EL_Singleton<GUIManager>.GetInstance().SetCommonTitleBarText(EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.TITLE_RANKING));
    }

    protected override void PlayOpenAnimation(string animationName) {
        base.PlayOpenAnimation(animationName);
        if (animationName.Equals("Default")) {
            SoundManager.FadeBGM("UI_BGM_2", 1f);
            EL_Singleton<GUIManager>.GetInstance().Open("Menu_Common", "TitleBar2");
            EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(gameObject, "ApplyBackButton", true);
            Common.UIOpen(HeaderObject, HeaderPosition, gameObject, true, 0.5f, 0f, "OnOpened");
            Common.UIOpen(FooterObject, FooterPosition, gameObject, false, 0.5f, 0f, "OnOpened");
            Common.UIOpen(ButtonDaylyObject, DaylyPosition, gameObject, false, 0.5f, 0f, "OnOpened");
            Common.UIOpen(ButtonWeeklyObject, WeeklyPosition, gameObject, false, 0.5f, 0f, "OnOpened");
            Common.UIOpen(RankingListObject, RankingPosition, gameObject, false, 0.5f, 0f, "OnOpened");
            Common.UIOpen(ScrollBarObject, ScrollBarPosition, gameObject, false, 0.5f, 0f, "OnOpened");
        }
    }

    protected override void PlayCloseAnimation(string animationName) {
        base.PlayCloseAnimation(animationName);
        if (animationName.Equals("ChangeClose")) {
            EL_Singleton<GUIManager>.GetInstance().Close("Menu_Common", "TitleBar2");
            // Only the header's tween names ChangeCloseComplete, so the handoff runs once; every
            // part uses the same 0.5 second duration.
            Common.UIClose(HeaderObject, HeaderPosition, gameObject, true, 0.5f, 0f, "ChangeCloseComplete");
            Common.UIClose(FooterObject, FooterPosition, gameObject, false, 0.5f, 0f, "OnClosed");
            Common.UIClose(ButtonDaylyObject, DaylyPosition, gameObject, false, 0.5f, 0f, "OnClosed");
            Common.UIClose(ButtonWeeklyObject, WeeklyPosition, gameObject, false, 0.5f, 0f, "OnClosed");
            Common.UIClose(RankingListObject, RankingPosition, gameObject, false, 0.5f, 0f, "OnClosed");
            Common.UIClose(ScrollBarObject, ScrollBarPosition, gameObject, false, 0.5f, 0f, "OnClosed");
        }
    }

    public override void OnButtonPressed(EX2D_Button iButton) {
        if (GameManager.CheckForce()) {
            return;
        }
        switch (iButton.name) {
            case "ButtonBack":
                ApplyBackButton();
                break;
            // The highlighted and the grey daily sprites behave the same: both request daily data
            // again and mark daily as selected.
            case "Button_Dayly":
                EL_Singleton<RankingController>.GetInstance().getDataDaily();
                ButtonDaylySelectButton.SetActive(true);
                ButtonDaylyNotSelectButton.SetActive(false);
                ButtonWeeklySelectButton.SetActive(false);
                ButtonWeeklyNotSelectButton.SetActive(true);
                break;
            case "Grey_Dayly":
                EL_Singleton<RankingController>.GetInstance().getDataDaily();
                ButtonDaylySelectButton.SetActive(true);
                ButtonDaylyNotSelectButton.SetActive(false);
                ButtonWeeklySelectButton.SetActive(false);
                ButtonWeeklyNotSelectButton.SetActive(true);
                break;
            // The weekly tab requests data through getDataTotal.
            case "Button_Weekly":
                EL_Singleton<RankingController>.GetInstance().getDataTotal();
                ButtonDaylySelectButton.SetActive(false);
                ButtonDaylyNotSelectButton.SetActive(true);
                ButtonWeeklySelectButton.SetActive(true);
                ButtonWeeklyNotSelectButton.SetActive(false);
                break;
            case "Grey_Weekly":
                EL_Singleton<RankingController>.GetInstance().getDataTotal();
                ButtonDaylySelectButton.SetActive(false);
                ButtonDaylyNotSelectButton.SetActive(true);
                ButtonWeeklySelectButton.SetActive(true);
                ButtonWeeklyNotSelectButton.SetActive(false);
                break;
        }
    }

    private void ApplyBackButton() {
        if (GameManager.CheckForce()) {
            return;
        }
        SoundManager.PlaySE("DECIDE");
        EL_Singleton<GUIManager>.GetInstance().SetCommonBackButton(null, string.Empty, false);
        Close("ChangeClose");
    }

    private void ChangeCloseComplete() {
        // Destroyed here because the next Open instantiates a new player row.
        Object.Destroy(my_score.gameObject);
        EL_Singleton<GUIManager>.GetInstance().SetChangeMenuKind(GUIManager.CHANGE_MENU_KIND.STAGE_SELECT);
        OnClosed();
        GUIManager.ChangeOpen();
    }
}
