/*
 * Runs the title screen. A "Default" open loads the title and help atlas textures and puts the
 * title texture on TitleMaterial. It then opens the shared background menus, animates the logo and
 * start button in, and fades in the title BGM. Each frame, OnUpdateSub steps a state machine from
 * WAIT to FADE_IN to MAIN. In MAIN, a button release switches to the opening menu or stage select,
 * and Escape quits through Native. Closing animates both elements out, and OnClosed detaches the
 * material texture and unloads both textures.
 */
using UnityEngine;

public class Menu_Title : EX2D_GUIController {
	//state
	public enum STATE {
		/// <summary>
		/// Because WAIT is zero, an m_State that was never assigned starts here.
		/// </summary>
		WAIT = 0,
		FADE_IN,
		MAIN,

		NUM
	};

	//オブジェクト
	public GameObject		TitleLogo;
	public GameObject		GameStart;
	[SerializeField]
	public UIPosition		TitleLogoPos = new UIPosition();
	public UIPosition		GameStartPos;

	//state
	STATE		m_State;

	//textures
	Texture	m_TitleTexture;
	Texture	m_HelpTexture;


		//カバーアニメーションが終わったかどうかのフラグ
		bool m_TitleCloseCompleteFlag;

		//マテリアル
		public Material	TitleMaterial;

	public override void Open(string animationName)
	{
		base.Open( animationName );

		// If a fade is still in effect when the menu opens, a fade-in is started; ExecWait repeats
		// the same check on the first update.
		if( GUIManager.GetInstance().IsFade() )
		{
			GUIManager.GetInstance().FadeIn(0.0f);
		}


	}

	public override void Close(string animationName)
	{
		base.Close( animationName );

	}
	
	protected override void AssignLocalizedStrings(){
	
	}

	protected override void PlayOpenAnimation( string animationName )
	{
		base.PlayOpenAnimation(animationName);

		if (animationName.Equals("Default"))
		{
			// Both textures stay loaded until OnClosed unloads them, so every Default open relies
			// on a later close to release them.
			m_TitleTexture = Resources.Load("UI/Atlas/TitleAtlas/TitleAtlas") as Texture;
			m_HelpTexture = Resources.Load("UI/Atlas/HelpAtlas/HelpAtlas") as Texture;

			if (m_TitleTexture != null)
			{
				TitleMaterial.mainTexture = m_TitleTexture;
			}

				GUIManager.GetInstance().Open("Menu_Common","MenuBackGround");
				GUIManager.GetInstance().Open("Menu_Common","BlackObj");
				// The logo call targets this gameObject and names TitleComplete, which forwards to
				// OnOpened; the start button call passes null as its target.
				Common.UIOpen(TitleLogo,TitleLogoPos,gameObject,true,0.5f,1f,"TitleComplete");
				Common.UIOpen(GameStart,GameStartPos,null,false,0.5f,1f,"OnOpened");
			
				SoundManager.FadeBGM("TITLE", 1.0f);
		}
	}

	void TitleComplete()
	{
		OnOpened();
	}

	public override void OnOpened()
	{
		base.OnOpened ();
	}

	protected override void PlayCloseAnimation( string animationName )
	{
		base.PlayCloseAnimation(animationName);
		
		if (animationName.Equals("Default"))
		{
				// Both close calls name OnClosed, but only the logo call passes this gameObject as
				// the target.
				Common.UIClose(TitleLogo,TitleLogoPos,gameObject,true,0.5f,0.1f,"OnClosed");
				Common.UIClose(GameStart,GameStartPos,null,false,0.5f,0.1f,"OnClosed");				
		}
	}

	public override void OnClosed()
	{
		base.OnClosed();

		// The material is detached before the unload, so it no longer refers to the texture that
		// is being released.
		TitleMaterial.mainTexture = null;

		if( m_TitleTexture != null )
		{
			Resources.UnloadAsset( m_TitleTexture );
			m_TitleTexture = null;
		}

		if( m_HelpTexture != null )
		{
			Resources.UnloadAsset( m_HelpTexture );
			m_HelpTexture = null;
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
		}
	}

	protected override void OnUpdateSub()
	{

		switch (m_State)
		{
			case STATE.WAIT:
				ExecWait();
			break;
		case STATE.FADE_IN:
				ExecFadeIn();
			break;
		case STATE.MAIN:
				ExecMain();
			break;
		}

	}

	void ExecWait()
	{
		if( GUIManager.GetInstance().IsFade() )
		{
			GUIManager.GetInstance().FadeIn(0.0f);
		}

		m_State = STATE.FADE_IN;
	}

	void ExecFadeIn()
	{
		// The state stays FADE_IN for every frame in which IsFade(true) reports true.
		if( GUIManager.GetInstance().IsFade(true) )
			return;

		m_State = STATE.MAIN;

	}


	void ExecMain()
	{
		if( Common.IsButtonUp() )
		{
				// With openingFlag false the press leads to Menu_Opening; otherwise it leads to
				// Menu_StageSelect. Either return skips the Escape check for that frame.
				if( SaveData.save_field.openingFlag == false) {
					GUIManager.SwitchMenu("Menu_Opening", "Default");

					return;
				}
	
				GUIManager.SwitchMenu("Menu_StageSelect", "Default");
			
				return;
		}

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Native.applicationQuit();
			return;
		}

	}
}
