/*
 * Singleton that owns the puzzle scene. It finds the child PanelController and camera, registers
 * the state classes, builds the background and pillars, and rebuilds the board on Start. It also
 * keeps the current chain count, the highest chain and the chain-bonus table that PanelController
 * reads when erasing. getHitPanel turns a new touch into the panel under it. PuzzleState_Pause
 * covers the board with a fading black panel and reports fade completion through a shared flag.
 */
using UnityEngine;
using System;

public class PuzzleController : EL_Singleton<PuzzleController> 
{
    private int m_ChainNum;
    private int max_chainnum;

    #region スワイプ限界数
    private float m_SwaipXlimit = 1.5f;
    private float m_SwaipYLimit = 1.5f;

    public float SwaipXLimit
{
    get { return m_SwaipXlimit; }
}
    public float SwaipYLimit
    {
        get { return m_SwaipYLimit; }
    }
#endregion

    public int ChainNum
    {
        get 
        {
            return m_ChainNum;
        }
        set 
        {
            m_ChainNum = value;
        }
    }

    public int MaxChainNum
    {
        get { return max_chainnum; }
        // Only ever raises the stored value. ResetMaxChainNum is the only way to lower it.
        set { max_chainnum = Mathf.Max(max_chainnum, value); }
    }

    public void ResetMaxChainNum()
    {
        max_chainnum = 0;
    }

    private readonly float[] CHAIN_BONUS_TABLE = {1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f };
    public float GetChainBonus()
    {
        // Caps the index at the last entry. ChainNum 0 gives 1.0, 3 gives 1.3, and 10 or more
        // gives 2.0.
        int index = Mathf.Min(ChainNum, CHAIN_BONUS_TABLE.Length - 1);
        return CHAIN_BONUS_TABLE[index];
    }


    [SerializeField]
    private GameObject back_ground_panel_prefab;
    [SerializeField]
    private GameObject back_ground_panel_piller;

    private StateManager<STATE,PuzzleController> m_StateManager;
    private PanelController m_PanelController;

    public  enum STATE
    {
        WAIT = 0,
        PUZZLE,
        READY_FOR_PAUSE,
        PAUSE,
        STAGE_CLEAR,
        TUTORIAL,

        MAX_NUM
    }

    public void ChangeState(STATE state)
    {
        m_StateManager.ChangeState(state);
    }
    public STATE GetCurrentState()
    {
        return m_StateManager.GetStateNumber();
    }

    public PanelController PanelController
    {
        get
        {
            return m_PanelController;
        }
    }

    private Camera puzzle_camera;

    public Camera PuzzleCamera
    {
        get { return puzzle_camera; }
    }

    /// <summary>
    /// Only a touch in its Began phase is tested. The ray reaches 100 units and only hits the
    /// "Panel" layer. It returns null when nothing is hit or the hit object has no Panel.
    /// </summary>
    public Panel getHitPanel()
	{	
		Panel ret = null;
		EL_InputManager.Touch t = new EL_InputManager.Touch();
		if (EL_InputManager.GetTouch( ref t )) 
		{	
			if ( t.phase == TouchPhase.Began) 
			{
                Ray ray = puzzle_camera.ScreenPointToRay(new Vector3(t.position.x, t.position.y, 0));
				RaycastHit hit;		
				if ( Physics.Raycast(ray, out hit, 100.0f, 1 << LayerMask.NameToLayer( "Panel" ) )) 							
				{	                   
					GameObject obj = hit.collider.gameObject;						
					if ( obj != null )
					{
						return obj.GetComponent<Panel>();
					}
				}
			}
		}		
		return ret;
	}

    /// <summary>
    /// The child controller and camera are looked up before the state manager is built, and the
    /// scene starts in WAIT.
    /// </summary>
    protected override void Initialize()
    {
        Transform panel_controller = transform.FindChild("PanelController");
        if (panel_controller != null)
        {
            m_PanelController = panel_controller.gameObject.GetComponent<PanelController>();
        }

        Transform camera = transform.FindChild("PuzzleCamera");
        if(camera != null)
        {
            puzzle_camera = camera.gameObject.GetComponent<Camera>();
        }

        m_StateManager = new StateManager<STATE, PuzzleController>(this);
        m_StateManager.AddState(STATE.WAIT, typeof(PuzzleState_Wait));
        m_StateManager.AddState(STATE.PUZZLE, typeof(PuzzleState_Puzzle));
        m_StateManager.AddState(STATE.READY_FOR_PAUSE, typeof(PuzzleState_ReadyForPause));
        m_StateManager.AddState(STATE.PAUSE, typeof(PuzzleState_Pause));
        m_StateManager.AddState(STATE.STAGE_CLEAR, typeof(PuzzleState_StageClear));
        m_StateManager.AddState(STATE.TUTORIAL, typeof(PuzzleState_Tutorial));
        m_StateManager.ChangeState(STATE.WAIT);

        GameObject back_ground = (GameObject)GameObject.Instantiate(back_ground_panel_prefab);
        if (back_ground != null)
        {
            back_ground.transform.parent = transform;
        }

        GameObject pillar = (GameObject)GameObject.Instantiate(back_ground_panel_piller);
        if (pillar != null)
        {
            pillar.transform.parent = transform;
            // The two pillars sit at x = -1.18 and x = 7.18, mirrored about x = 3.
            pillar.transform.localPosition = new Vector3(-1.18f, 3.56875f, -0.52f);
            pillar.transform.localEulerAngles = new Vector3(0, 180, 0); 
        }

        GameObject pillar2 = (GameObject)GameObject.Instantiate(back_ground_panel_piller);
        if (pillar2 != null)
        {
            pillar2.transform.parent = transform;
            pillar2.transform.localPosition = new Vector3(7.18f, 3.56875f, -0.52f);
            pillar2.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
    }

    void Start()
    {
        InitializePuzzleScene();
    }
    
    /// <summary>
    /// Resets the chain count but leaves the maximum chain. It relies on Initialize having found
    /// m_PanelController.
    /// </summary>
    public  void InitializePuzzleScene()
    {
        m_ChainNum = 0;
        m_PanelController.InitializePanel();
        m_StateManager.ChangeState(STATE.WAIT);
    }

    /// <summary>
    /// Set true when the pause fade-out finishes and back to false when the fade-in finishes.
    /// </summary>
    private  bool    isPauseFadeComplete = false;
    public   bool    IsPauseFadeComplete()
    {
        return isPauseFadeComplete;
    }
    public   void    SetPauseFadeComplete(bool flag)
    {
        isPauseFadeComplete = flag;
    }


    public GameObject black_panel_prefab;

    public void SetPause(bool pause)
    {
        this.PanelController.SetPause(pause);
    }
}

public class PuzzleState_Pause : State<PuzzleController>
{
    private GameObject black_panel;

    /// <summary>
    /// Places a black panel 2 units in front of the puzzle camera, scaled to 10 by 10, and starts
    /// it fully transparent. It goes on the Panel layer that getHitPanel targets.
    /// </summary>
    public override void Enter()
    {
        black_panel = (GameObject)GameObject.Instantiate(owner.black_panel_prefab);

        Transform black_panel_transform = black_panel.transform;
        black_panel_transform.position = owner.PuzzleCamera.transform.position + (owner.PuzzleCamera.transform.forward * 2);
        black_panel_transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
        black_panel_transform.localScale = new Vector3(10, 10, 0);

        Color color = black_panel.renderer.material.color;
        black_panel.renderer.material.color = new Color(color.r, color.g, color.b, 0);

        black_panel.layer = LayerMask.NameToLayer("Panel");

        FadeColor fade = black_panel.GetComponent<FadeColor>();
        if (fade != null)
        {
            // The completion flag is only set in the fade callback, so callers poll
            // IsPauseFadeComplete.
            fade.StartFadeOut(0.5f, 0.7f, delegate
            {
                owner.SetPauseFadeComplete(true);
            });
        }
    }

    public override void Exit()
    {
        FadeColor fade = black_panel.GetComponent<FadeColor>();
        if (fade != null)
        {
            // Clearing the flag and destroying the panel both wait for the fade-in callback.
            fade.StartFadeIn(0.5f, 0, delegate
            {
                owner.SetPauseFadeComplete(false);
                UnityEngine.Object.Destroy(black_panel);
            });
        }
    }
}
