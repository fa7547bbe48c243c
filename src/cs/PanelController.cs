/*
 * Runs a sliding-panel puzzle board held in a 7-column grid. Rows below GRID_HEIGHT form the
 * playfield and the rows above it hold panels waiting to drop. InitializePanel builds the board
 * with a blank at the centre, and RequestMovePanel slides a line of panels into that blank.
 * EraseSameColorPanel looks for vertical and horizontal runs of one type from flagged panels,
 * starts their erase, spawns effects and updates the chain through CheckChain.
 * DestroyErasedPanelAndFallPanel then recycles erased panels into reserve_panel, compacts each
 * column downward and refills the empty upper rows. The grid, the reserve queue, chain_timer and
 * PuzzleController's ChainNum are shared across these calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelController : MonoBehaviour 
{
    /// <summary>
    /// The grid is GRID_WIDTH columns by GRID_WIDTH + GRID_HEIGHT_MARGINE = 12 rows. Matching,
    /// erasing and Fall only scan rows 0..6, while refills fill rows GRID_HEIGHT..11.
    /// </summary>
    public const int GRID_WIDTH = 7;
    public const int GRID_HEIGHT = 7;
    public const int GRID_HEIGHT_MARGINE = 5;
    /// <summary>
    /// A line of at least three same-type panels along one axis counts as a match. This applies
    /// both when erasing and when rejecting candidates during initial placement.
    /// </summary>
    public const int ERASE_MIN_SAMECOLOR_NUM = 3;
    private const int RESERVE_COUNT = 20;
    /// <summary>
    /// Seconds a chain survives after the last erase. CheckChain counts it down on every call that
    /// erased nothing.
    /// </summary>
    private const float chain_time_limit = 2.0f;

	/// <summary>
	/// Random picks come from types below this value. Types at or above it are skipped by matching
	/// and destroyed rather than recycled.
	/// </summary>
	private Panel.TYPE MAX_PANEL_TYPE_NUM = Panel.TYPE.MAX_NORMAL_PANEL_NUM;
	
	/// <summary>
	/// Both timings are passed straight to Panel.Erase for every matched panel.
	/// </summary>
	public float panel_erase_time = 0.1f;
	public float panel_delay_time = 0.13f;
    public iTween.EaseType ease_type = iTween.EaseType.easeInQuart;
    public Panel[ , ]   grid = new Panel[GRID_WIDTH, GRID_WIDTH + GRID_HEIGHT_MARGINE];
    /// <summary>
    /// Pool of inactive panel objects. It is filled with RESERVE_COUNT new panels at start and with
    /// each erased normal panel, and refills take from it.
    /// </summary>
    public Queue<Panel> reserve_panel = new Queue<Panel>(30);//予約パネル
    public GameObject   blank_panel_prefab;
    public GameObject[] panel_prefab;
    private Transform   panel_folder;
    /// <summary>
    /// Reset to chain_time_limit on each erasing call. When it reaches zero without an erase, the
    /// chain count drops to 0.
    /// </summary>
    public float chain_timer;

    // 消えた時のエフェクト
    public OnCompleteEffect AddPuzzlePower = new OnCompleteEffect(delegate(int erase_type, string arg2)
    {
        // The power arrives as the string CreateEffect produced with ToString, so it is parsed
        // back into a float before being added for the erased type.
        BattleController battle_mgr = EL_Singleton<BattleController>.GetInstance();
        battle_mgr.AddPuzzlePower((Panel.TYPE)erase_type, float.Parse(arg2));
        return;
    });

    /// <summary>
    /// RequestMovePanel maps UP to +y and DOWN to -y, so row 0 is the bottom of the board.
    /// </summary>
    public enum MOVE_DIRECTION
    {
        UP = 0,
        LEFT,
        DOWN,
        RIGHT,

        MAX_NUM
    }
    void  Awake()
    {
        // Every created panel, reserve panels included, is parented under this child transform.
        panel_folder = transform.FindChild("Panels");
    }

    private Panel.TYPE RandomTypeSelect()
    {
        // The integer Random.Range excludes its upper bound, so MAX_PANEL_TYPE_NUM itself is never
        // returned.
        return (Panel.TYPE)Random.Range(0, (int)MAX_PANEL_TYPE_NUM);
    }

    /// <summary>
    /// Clears everything, places the blank, then either builds the tutorial layout or fills every
    /// remaining cell with a type that forms no run of three.
    /// </summary>
    public void InitializePanel()
    {
        ClearAllPanel();

        //ブランクパネルを中央に初期配置
        int center = GRID_WIDTH / 2;
        // center is 7 / 2 = 3, so the blank sits at (3,3). The fill loops skip it because the cell
        // is no longer null.
        grid[center, center] = CreatePanel(new PanelIndex(center, center), Panel.TYPE.BLANK);

        // A tutorial progress of 0 uses the fixed layout instead of random placement.
        if (SaveData.save_field.tutorial_progress == 0)
        {
            CreateTutorialPanel();
            return;
        }

        //予約パネルを作成
        for (int i = 0; i < RESERVE_COUNT; ++i)
        {
            Panel.TYPE type = RandomTypeSelect();
            reserve_panel.Enqueue(CreateReservePanel(type));
        }

        //初期配置
        for (int x = 0; x < GRID_WIDTH; ++x)
        {
            // Cells are filled column by column from the bottom up, so only panels already placed
            // below and to the left can form a run with the candidate.
            for (int y = 0; y < GRID_WIDTH + GRID_HEIGHT_MARGINE; ++y)
            {
                if (grid[x, y] != null)
                {
                    continue;
                }
                Panel.TYPE type = RandomTypeSelect();

                bool[,] memo = null;
                bool[,] same_color = null;
                CreateMemoBuffer(ref same_color);

                // Places the candidate, then counts its vertical run and its horizontal run. It
                // keeps the candidate only if both are under 3. For example, FIRE at (x,2) above
                // FIRE at (x,0) and (x,1) gives a vertical count of 3, so the next type is tried.
                while (true)
                {
                    grid[x, y] = CreatePanel(new PanelIndex(x, y), type);
                    CreateMemoBuffer(ref memo);
                    if (EraseSameColorPanelImpl(new PanelIndex(x, y), type, 0, ref memo, ref same_color, true) < ERASE_MIN_SAMECOLOR_NUM)
                    {
                        // The visited buffer is cleared again so the horizontal search can revisit
                        // cells the vertical pass marked.
                        CreateMemoBuffer(ref memo);
                        if (EraseSameColorPanelImpl(new PanelIndex(x, y), type, 0, ref memo, ref same_color, false) < ERASE_MIN_SAMECOLOR_NUM)
                        {
                            break;
                        }
                    }
                    ++type;
                    if (type >= MAX_PANEL_TYPE_NUM)
                    {
                        // Cycling wraps back to FIRE so the candidate always stays a normal type.
                        type = Panel.TYPE.FIRE;
                    }
                    // The rejected candidate is destroyed and its cell cleared before the next
                    // type is placed.
                    Destroy(grid[x, y].gameObject);
                    grid[x, y] = null;
                }
            }
        }
    }

    //チュートリアル用のパネル生成
    private void CreateTutorialPanel()
    {
        for (int i = 0; i < RESERVE_COUNT; ++i)
        {
            Panel.TYPE type = RandomTypeSelect();
            reserve_panel.Enqueue(CreateReservePanel(type));
        }

        // The table is indexed [row, column] with row 0 at the top of the 12-row grid. Its 7
        // columns match GRID_WIDTH.
        Panel.TYPE[,] tutorial_panel_table = new Panel.TYPE[,]
        {
            {Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.HP, Panel.TYPE.HP, Panel.TYPE.FIRE, Panel.TYPE.THUNDER, Panel.TYPE.THUNDER },
            {Panel.TYPE.HP,  Panel.TYPE.ICE,     Panel.TYPE.FIRE, Panel.TYPE.THUNDER, Panel.TYPE.THUNDER, Panel.TYPE.ICE, Panel.TYPE.THUNDER},
            {Panel.TYPE.FIRE, Panel.TYPE.FIRE,   Panel.TYPE.HP,   Panel.TYPE.FIRE, Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.HP},
            {Panel.TYPE.THUNDER, Panel.TYPE.ICE, Panel.TYPE.FIRE, Panel.TYPE.THUNDER, Panel.TYPE.HP, Panel.TYPE.FIRE, Panel.TYPE.ICE},
            {Panel.TYPE.ICE, Panel.TYPE.FIRE, Panel.TYPE.THUNDER, Panel.TYPE.THUNDER_SP, Panel.TYPE.ICE, Panel.TYPE.ICE, Panel.TYPE.HP},
            {Panel.TYPE.THUNDER, Panel.TYPE.HP,  Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.HP,    Panel.TYPE.FIRE, Panel.TYPE.FIRE},
            {Panel.TYPE.FIRE,    Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.HP, Panel.TYPE.FIRE, Panel.TYPE.FIRE, Panel.TYPE.THUNDER},
            {Panel.TYPE.FIRE, Panel.TYPE.THUNDER, Panel.TYPE.HP, Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.THUNDER, Panel.TYPE.FIRE},
            {Panel.TYPE.ICE,  Panel.TYPE.FIRE, Panel.TYPE.FIRE, Panel.TYPE.BLANK, Panel.TYPE.FIRE, Panel.TYPE.THUNDER, Panel.TYPE.FIRE},
            {Panel.TYPE.FIRE, Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.HP, Panel.TYPE.ICE, Panel.TYPE.ICE, Panel.TYPE.THUNDER},
            {Panel.TYPE.FIRE, Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.HP, Panel.TYPE.ICE, Panel.TYPE.ICE, Panel.TYPE.THUNDER},
            {Panel.TYPE.THUNDER, Panel.TYPE.FIRE, Panel.TYPE.ICE, Panel.TYPE.THUNDER, Panel.TYPE.HP, Panel.TYPE.FIRE, Panel.TYPE.ICE},
        };

        //初期配置
        for (int x = 0; x < GRID_WIDTH; ++x)
        {
            for (int y = 0; y < GRID_WIDTH + GRID_HEIGHT_MARGINE; ++y)
            {
                if (grid[x, y] != null)
                {
                    continue;
                }
                int tutorial_table_index_x = x;
                // Flips the grid's bottom-up y into a top-down row. For example, cell (3,3) reads
                // row 12 - 3 - 1 = 8, column 3, which is BLANK, matching the blank already placed
                // there.
                int tutorial_table_index_y = (GRID_WIDTH + GRID_HEIGHT_MARGINE) - y - 1;
                Panel.TYPE type = tutorial_panel_table[tutorial_table_index_y, tutorial_table_index_x];

                grid[x, y] = CreatePanel(new PanelIndex(x, y), type);
            }
        }
    }

    //予約パネルを生成
    public  Panel CreateReservePanel(Panel.TYPE type)
    {
        // Reserve panels use the prefab indexed by type, start at index (0,0) and are deactivated
        // until a refill takes them.
        GameObject obj = (GameObject)Instantiate(panel_prefab[(int)type]);

        if (obj == null)
        {
            return null;
        }
        Panel panel = obj.GetComponent<Panel>();
        if (panel == null)
        {
            return null;
        }

        panel.transform.parent = panel_folder;
        panel.Initialize(new PanelIndex(0, 0), type);
        // Kept inactive so it stays hidden while it waits in the queue.
        obj.SetActive(false);
        return panel;
    }

    public  Panel CreatePanel(PanelIndex index, Panel.TYPE  type)
    {
        GameObject obj = null;
        // The blank uses its own prefab. Every other type indexes panel_prefab by its integer
        // value.
        if (type == Panel.TYPE.BLANK) 
        {
            obj = (GameObject)Instantiate(blank_panel_prefab);
        } 
        else 
        {
            obj = (GameObject)Instantiate(panel_prefab[(int)type]);
        }

        if(obj == null)
        {
            return null;
        }
        Panel panel = obj.GetComponent<Panel>();
        if(panel == null)
        {
            return null;
        }
        panel.transform.parent = panel_folder;
        panel.Initialize(index, type);
        return panel;
    }

    /// <summary>
    /// Destroys every panel in all 12 rows and empties the reserve queue, leaving the grid fully
    /// null.
    /// </summary>
    public void ClearAllPanel()
    {
        for ( int i = 0;i < GRID_WIDTH;i++ )
        {
            for ( int j = 0;j < GRID_WIDTH + GRID_HEIGHT_MARGINE;j++ )
            {
                if (grid[i, j] != null)
                {
                    Destroy(grid[i, j].gameObject);
                    grid[i, j] = null;
                }
            }
        }
        while (reserve_panel.Count > 0)
        {
            Destroy(reserve_panel.Dequeue().gameObject);
        }
    }

    //動いているパネルが一つでもあるか？
    public bool CheckExistMovingPanel()
    {
        // foreach over the 2D array visits every cell, including the upper rows.
        foreach(Panel panel in grid)
        {
            if(panel == null)
            {
                continue;
            }

            if(panel.NowMoving)
            {
                return true;
            }
        }
        return false;
    }

    //同色パネル探査リクエストされているパネルがあるか？
    public bool CheckSameColorSearchRequest()
    {
        foreach (Panel panel in grid)
        {
            if (panel == null)
            {
                continue;
            }

            // Blank panels are ignored even if their request flag is set.
            if (panel.Type == Panel.TYPE.BLANK)
            {
                continue;
            }

            if (panel.RequestSearchSameColor)
            {
                return true;
            }
        }
        return false;
    }

    //消えてるパネルがあるか？
    public bool CheckErasingPanel()
    {
        foreach (Panel panel in grid)
        {
            if (panel == null)
            {
                continue;
            }

            // Any state other than NON_ERASE counts, so panels mid-erase and already ERASED ones
            // both report true.
            if (panel.EraseState != Panel.ERASE_STATE.NON_ERASE)
            {
                return true;
            }
        }
        return false;
    }

    //すでに消えてしまっているパネルの破棄
    public  void DestroyErasedPanelAndFallPanel()
    {
        // 1:すでに消えてしまっているパネルの破棄
        // Reserveに移動
        for (int x = 0; x < GRID_WIDTH; ++x)
        {
            for (int y = 0; y < GRID_HEIGHT; ++y)
            {
                Panel panel = grid[x, y];
                if (panel == null)
                {
                    continue;
                }

                if (panel.EraseState != Panel.ERASE_STATE.ERASED)
                {
                    continue;
                }

                grid[x, y] = null;
                // Types at or above MAX_NORMAL_PANEL_NUM are destroyed. Normal ones are hidden and
                // appended to the reserve for reuse.
                if (panel.Type >= Panel.TYPE.MAX_NORMAL_PANEL_NUM)
                {
                    Destroy(panel.gameObject);
                    continue;
                }
                panel.gameObject.SetActive(false);
                reserve_panel.Enqueue(panel);
                panel = null;
            }
        }

        // 2:パネルのスライド
        // → 何もない所から出す（上方向から下に来てほしい）
        int slideY = 0;
        for (int x = 0;x < GRID_WIDTH;x++)
        {
            // Row 0 is skipped because nothing can fall below it.
            for (int y = 1; y < GRID_WIDTH + GRID_HEIGHT_MARGINE; ++y)
            {
                Panel target_panel = grid[x, y];
                if (target_panel == null)
                {
                    continue;
                }

                // Searches from the bottom for the first empty cell below y. For example, with a
                // column holding nulls at rows 0 and 2 and panels at 1 and 3, the panel at 1 moves
                // to 0 and the panel at 3 moves to 1.
                for (int index = 0;index < GRID_WIDTH + GRID_HEIGHT_MARGINE;++index)
                {
                    //もとの位置より右に見つからなかったら、ダメ
                    if(index >= y)
                    {
                        break;
                    }

                    //もとの位置より左に見つかったら、移動。
                    if (grid[x, index] == null)
                    {
                        grid[x, index]  = target_panel;
                        grid[x, y]      = null;
                        // The value after the 0.3 grows by 0.03 for each panel already moved in
                        // this column, which staggers the fall. slideY is reset to 0 for every
                        // column.
                        target_panel.Move(new PanelIndex(x, index), iTween.EaseType.easeInCubic, 0.3f, 0.03f * slideY, false);
                        slideY++;
                        break;
                    }
                }
            }
            slideY = 0;
        }

        //  2:新規生成　reserve_panelから取ってくる
        BattleController battle_mgr = EL_Singleton<BattleController>.GetInstance();
        for (int x = 0; x < GRID_WIDTH; ++x)
        {
            // Only the upper rows are refilled. Compaction has already moved panels down, so any
            // gaps are at the top of each column.
            for (int y = GRID_HEIGHT; y < GRID_WIDTH + GRID_HEIGHT_MARGINE; ++y)
            {
                if (grid[x, y] == null)
                {
                    //ここで判定
                    if (battle_mgr.ThunderAttackGauge.IsOverLimit())
                    {
                        battle_mgr.ThunderAttackGauge.ClearValue();
                        grid[x, y] = CreatePanel(new PanelIndex(x, y), Panel.TYPE.THUNDER_SP);
                    }
                    else if (battle_mgr.FireAttackGauge.IsOverLimit())
                    {
                        battle_mgr.FireAttackGauge.ClearValue();
                        grid[x, y] = CreatePanel(new PanelIndex(x, y), Panel.TYPE.FIRE_SP);
                    }
                    else if (battle_mgr.IceAttackGauge.IsOverLimit())
                    {
                        battle_mgr.IceAttackGauge.ClearValue();
                        grid[x, y] = CreatePanel(new PanelIndex(x, y), Panel.TYPE.ICE_SP);
                    }
                    else if (battle_mgr.CureAttackGauge.IsOverLimit())
                    {
                        battle_mgr.CureAttackGauge.ClearValue();
                        grid[x, y] = CreatePanel(new PanelIndex(x, y), Panel.TYPE.CURE_SP);
                    }
                    else
                    {
                        // Moves a random 4 to 14 panels from front to back before taking the next
                        // one. For example, a Count of 4 rotates four panels and then dequeues the
                        // fifth. Queue.Dequeue throws on an empty queue, so the pool must hold
                        // panels here.
                        int Count = UnityEngine.Random.Range(4, 15);
                        Panel panel = null;
                        for ( int index = 0;index < Count;++index )
                        {
                            panel = reserve_panel.Dequeue();
                            reserve_panel.Enqueue(panel);
                        }
                        panel = reserve_panel.Dequeue();

                        panel.gameObject.SetActive(true);
                        // The recycled panel is reinitialised at its new cell with the type it
                        // already has.
                        panel.Initialize(new PanelIndex(x, y), panel.Type);
                        grid[x, y] = panel;
                    }
                }
            }
        }
    }

    private void CreateEffect(Vector3 erase_block_position, Panel.TYPE erase_type, float puzzle_power)
    {
        EffectManager           effectManager   = EL_Singleton<EffectManager>.GetInstance();
        BattleController        battle_mgr      = EL_Singleton<BattleController>.GetInstance();
        // The effect position is moved 3 units along -z from the erased panel.
        erase_block_position += new Vector3(0.0f, 0.0f, -3);

        effectManager.Create(EffectManager.TYPE.PUZZLE_BLUE, erase_block_position);
        // The trail, the power callback and the chain-count display only run for normal types.
        // Other types get only the PUZZLE_BLUE burst.
        if (erase_type < Panel.TYPE.MAX_NORMAL_PANEL_NUM)
        {
            Vector3 player_transform = battle_mgr.GetPlayer().GetTransform().position + new Vector3(0, 1.0f, 0.0f);
            EffectManager.TYPE[] trail_table = new EffectManager.TYPE[]
            {
                EffectManager.TYPE.PUZZLE_TRAIL_ATK,
                EffectManager.TYPE.PUZZLE_TRAIL_AGL,
                EffectManager.TYPE.PUZZLE_TRAIL_STA,
                EffectManager.TYPE.PUZZLE_TRAIL_TIME,
            };

            // The trail table is indexed by the type's integer value. The power travels as a
            // string and is parsed back in AddPuzzlePower.
            effectManager.Create(
                    trail_table[(int)erase_type], 
                    new EffectParam(erase_block_position, player_transform, AddPuzzlePower, ((int)erase_type), puzzle_power.ToString()));
            //チェインカウント表示
            PuzzleController puzzle_controller = EL_Singleton<PuzzleController>.GetInstance();
            // Converts the world position through the puzzle camera so the chain count shows at
            // the erased panel's screen position.
            Vector3 erase_block_screen_position = puzzle_controller.PuzzleCamera.WorldToScreenPoint(erase_block_position);
            EL_Singleton<GUIManager>.GetInstance().SetChainCount(erase_block_screen_position, puzzle_controller.ChainNum);
        }

    }

    //パネルを落とす（期待値）
    public  void FallAllPanel()
    {
        // Only playfield rows below GRID_HEIGHT are asked to fall.
        for (int x = 0; x < GRID_WIDTH; ++x)
        {
            for (int y = 0; y < GRID_HEIGHT; ++y)
            {
                Panel panel = grid[x, y];
                if (panel != null)
                {
                    panel.Fall();
                }
            }
        }

        // The red frame is cleared only when the Menu_Game menu and its component both exist.
        EX2D_GUIController menu = EL_Singleton<GUIManager>.GetInstance().GetMenu("Menu_Game");
        if (menu != null)
        {
            Menu_Game menu_game = menu.gameObject.GetComponent<Menu_Game>();
            if (menu_game != null)
            {
                menu_game.ClearRedFrame();
            }
        }
    }
    //同じ色を数えて、n連消し
    public  void EraseSameColorPanel()
    {
        // For each flagged panel in the 7x7 playfield, erases its vertical run and then its
        // horizontal run, each only if it reaches ERASE_MIN_SAMECOLOR_NUM. Afterwards it clears
        // all flags and updates the chain once for the whole call.
        bool        erased = false;
        const int   MAX_CHAIN = 7;
        for ( int x = 0;x < MAX_CHAIN;x++ )
        {
            for ( int y = 0;y < MAX_CHAIN;y++ )
            {
                Panel panel = grid[x, y];
                if (panel == null)
                {
                    continue;
                }

                if (!panel.RequestSearchSameColor)
                {
                    continue;
                }

                int  count        = 0;
                bool[,] memo = null;
                CreateMemoBuffer(ref memo);

                bool[,] same_color = null;
                CreateMemoBuffer(ref same_color);

                bool x_erased = false;
                                
                // Both buffers start cleared. memo stops cells from being visited twice, and
                // same_color collects the matched cells that are erased below.
                if (EraseSameColorPanelImpl(new PanelIndex(x, y), panel.Type, count, ref memo ,ref same_color, true) >= ERASE_MIN_SAMECOLOR_NUM)
                {
                    erased = true;

                    Panel.TYPE type = Panel.TYPE.HP;
                    Vector3 position = Vector3.zero;
                    
                    int erase_count = 0;
                    for (int i = 0; i < MAX_CHAIN;i++)
                    {
                        for (int j = 0; j < MAX_CHAIN; j++)
                        {
                            if(same_color[i, j] && grid[i, j] != null)
                            {
                                // The effect's type and position come from the last matched cell
                                // in scan order.
                                type = grid[i,j].Type;                               
                                grid[i, j].Erase(panel_delay_time, panel_erase_time, ease_type);
                                position = grid[i, j].transform.position;
                                ++erase_count;
                            }
                        }
                    }

                    // Power is the matched count times the chain bonus. For example, 4 panels at a
                    // bonus of 1.2 gives 4.8.
                    float puzzle_power = (float)erase_count * EL_Singleton<PuzzleController>.GetInstance().GetChainBonus();
                    CreateEffect(position, type, puzzle_power);
                    x_erased = true;
                }

                CreateMemoBuffer(ref memo);
                CreateMemoBuffer(ref same_color);
                
                //横方向消し
                if (EraseSameColorPanelImpl(new PanelIndex(x, y), panel.Type, count, ref memo, ref same_color, false) >= ERASE_MIN_SAMECOLOR_NUM)
                {
                    erased = true;

                    Panel.TYPE type = Panel.TYPE.HP;
                    Vector3 position = Vector3.zero;

                    int erase_count = 0;
                    for (int i = 0; i < MAX_CHAIN; i++)
                    {
                        for (int j = 0; j < MAX_CHAIN; j++)
                        {
                            if (same_color[i, j] && grid[i, j] != null)
                            {
                                type = grid[i, j].Type;
                                grid[i, j].Erase(panel_delay_time, panel_erase_time, ease_type);
                                position = grid[i, j].transform.position;
                                ++erase_count;
                            }
                        }
                    }

                    // When the same panel already produced a vertical match, its horizontal run is
                    // still erased but no second effect is spawned.
                    if(!x_erased)
                    {
                        CreateEffect(position, type, erase_count * EL_Singleton<PuzzleController>.GetInstance().GetChainBonus());
                    }
                }

            }
        }

        //同色探査リクエストをクリア
        for(int x = 0;x < MAX_CHAIN;x++)
        {
            for(int y = 0;y < MAX_CHAIN;y++)
            {
                Panel panel = grid[x, y];
                if (panel == null)
                {
                    continue;
                }
                panel.RequestSearchSameColor = false;
            }
        }

        CheckChain(erased);
    }

    private void CheckChain(bool erased)
    {
        PuzzleController puzzle_controller = EL_Singleton<PuzzleController>.GetInstance();
        
        // A call that erased nothing only counts the timer down by the frame time. Once it reaches
        // zero, the timer and ChainNum are reset to 0.
        if(!erased)
        {
            chain_timer -= Time.deltaTime;
            if(chain_timer <= 0.0f)
            {
                chain_timer = 0;
                puzzle_controller.ChainNum = 0;
            }

            return;
        }

        chain_timer = chain_time_limit;

        if(puzzle_controller.ChainNum == 0)
        {
            chain_timer = chain_time_limit;
            SoundManager.PlaySE("PUZZLE_ERASE", -1.0f, 0.0f, false);
        }
        else
        {
            // The chain sound rises in pitch with the chain, capped at 4. For example, a ChainNum
            // of 1 gives 1.02 and 4 or more gives 1.08.
            int id = SoundManager.PlaySE("PUZZLE_CHAIN", -1.0f, 0.0f, false);
            int chain_num = Mathf.Min(puzzle_controller.ChainNum, 4);
            float pitch = 1.0f + ((chain_num / 10.0f) * 0.2f);

            SoundManager.SetPitch(id, pitch);
        }
        
        // ChainNum goes up after the sound is chosen, so the first erase plays PUZZLE_ERASE and
        // leaves ChainNum at 1. MaxChainNum's setter only keeps the larger value.
        ++puzzle_controller.ChainNum;
        puzzle_controller.MaxChainNum = puzzle_controller.ChainNum;
    }

    //パネルを振動させる
    public  void ShakeAll()
    {
        foreach(Panel panel in grid)
        {
            if (panel != null)
            {
                panel.Shake();
            }
        }
    }


    /// <summary>
    /// Allocates a 7x7 buffer only when given null, then resets every entry to false so one buffer
    /// can be reused across searches.
    /// </summary>
    private void CreateMemoBuffer(ref bool[,] memo)
    {
        if(memo == null)
        {
            memo = new bool[GRID_WIDTH, GRID_WIDTH];
        }
        for(int i = 0;i < GRID_WIDTH;++i)
        {
            for(int j = 0;j< GRID_WIDTH;++j)
            {
                memo[i, j] = false;
            }
        }
    }
    /// <summary>
    /// Recursive flood fill along a single axis that returns the running count. It stops at
    /// invalid, empty, visited, moving, non-normal or different-type cells. For example, FIRE at
    /// (2,2), (2,3) and (2,4) with ICE at (2,5), starting from (2,3), returns 3.
    /// </summary>
    private int EraseSameColorPanelImpl(PanelIndex index, Panel.TYPE type, int count ,ref bool[,] memo,ref bool[,] same_color, bool isYCheck)
    {
        if (!index.isValid())
        {
            return count;
        }

        if (grid[index.x, index.y] == null)
        {
            return count;
        }

        if(memo[index.x, index.y])
        {
            return count;
        }
        // Marked as visited before the type checks, so a rejected cell is never examined twice in
        // one search.
        memo[index.x, index.y] = true;

        if (grid[index.x, index.y].NowMoving)
        {
            return count;
        }
        if(grid[index.x, index.y].Type >= Panel.TYPE.MAX_NORMAL_PANEL_NUM)
        {
            return count;
        }
        if (grid[index.x, index.y].Type != type)
        {
            return count;
        }

        same_color[index.x, index.y] = true;

        ++count;

        PanelIndex next_index = index + new PanelIndex(+1, 0);
        PanelIndex prev_index = index + new PanelIndex(-1, 0);

        PanelIndex up_next_index = index + new PanelIndex(0, 1);
        PanelIndex down_prev_index = index + new PanelIndex(0, -1);

        // isYCheck picks which axis to follow. true follows up and down, false follows left and
        // right.
        if (isYCheck)
        {
            count = EraseSameColorPanelImpl(up_next_index, type, count, ref memo, ref same_color, isYCheck);
            count = EraseSameColorPanelImpl(down_prev_index, type, count, ref memo, ref same_color, isYCheck);
        }
        else
        {

            count = EraseSameColorPanelImpl(next_index, type, count, ref memo, ref same_color, isYCheck);
            count = EraseSameColorPanelImpl(prev_index, type, count, ref memo, ref same_color, isYCheck);

        }
        return count;
    }

    //パネル動かし要求
    public  bool    RequestMovePanel(PanelIndex index ,MOVE_DIRECTION direction_type)
    {
        if(grid[index.x, index.y] == null)
        {
            return false;
        }
        // Touching the blank itself does nothing.
        if (grid[index.x, index.y].Type == Panel.TYPE.BLANK)
        {
            return false;
        }

        PanelIndex direction = new PanelIndex();

        switch (direction_type)
        {
            case MOVE_DIRECTION.UP:
                direction.y = +1;
                break;
            case MOVE_DIRECTION.LEFT:
                direction.x = -1;
                break;
            case MOVE_DIRECTION.DOWN:
                direction.y = -1;
                break;
            case MOVE_DIRECTION.RIGHT:
                direction.x = +1;
                break;
            default:
                break;
        }

        PanelIndex current_index = new PanelIndex(index.x, index.y);
        Panel blank_panel = null;
        // The scan gives up at the board edge, an empty cell, a moving panel or a panel that is
        // erasing.
        while (current_index.isValid())
        {
            Panel current_panel = grid[current_index.x, current_index.y];
            if (current_panel == null)
            {
                break;
            }
            if (current_panel.NowMoving)
            {
                break;
            }
            if (current_panel.EraseState != Panel.ERASE_STATE.NON_ERASE)
            {
                break;
            }

            if (current_panel.Type == Panel.TYPE.BLANK)
            {
                blank_panel = current_panel;
                break;
            }
            current_index += direction;
        }

        if (blank_panel == null)
        {
            return false;
        }
        
        float time = 0.15f;
        // Walks back from the blank's cell toward index. For example, LEFT from (5,2) with the
        // blank at (3,2) moves (4,2) to (3,2) and (5,2) to (4,2), then puts the blank at (5,2).
        while (current_index.isValid())
        {
            PanelIndex prev_index = current_index - direction;
            if(prev_index.isValid() == false)
            {
                break;
            }
            
            grid[prev_index.x, prev_index.y].Move(current_index, iTween.EaseType.easeOutBack, time, 0.0f, true);
            grid[current_index.x, current_index.y] = grid[prev_index.x, prev_index.y];
            grid[prev_index.x, prev_index.y] = null;

            if (prev_index == index)
            {
                
                // The grid entry for the blank was overwritten by the first shift, so the local
                // reference is used to put it back.
                grid[index.x, index.y] = blank_panel;
                blank_panel.Move(index, ease_type, time, 0.0f, true);
                break;
            }
            current_index = prev_index;
        }
        return true;
    }

    /// <summary>
    /// Toggles updating on every panel object in all 12 rows, upper rows included.
    /// </summary>
    public void SetPause(bool pause)
    {
        for (int i = 0; i < PanelController.GRID_WIDTH; ++i)
        {
            for (int j = 0; j < PanelController.GRID_WIDTH + PanelController.GRID_HEIGHT_MARGINE; ++j)
            {
                Panel panel = grid[i, j];
                if (panel == null)
                {
                    continue;
                }
                panel.gameObject.SetUpdateEnable(!pause);
            }
        }
    }
}
