/*
 * Draws an immediate-mode debug panel in non-release builds. Each named flag in the list appears
 * as a checkbox, a slider or an integer field. Static lookups let other code read a flag or value
 * by name, and give false or 0 when the name is missing or there is no instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugMenu : EL_ProtectSingleton<DebugMenu> 
{
    public List<Flag> flags = new List<Flag>();
    
    public enum INTERFACE
    {
        CHECK_BOX,
        SLIDER,
        INT_FIELD,

        /// <summary>
        /// This counts the interface kinds and is not one of the controls.
        /// </summary>
        MAX_NUM
    }
    
    [System.Serializable]
    public class Flag
    {
        public string name = string.Empty;

        public INTERFACE ui;

        /// <summary>
        /// Checkbox flags store 1 or 0 here. Sliders and integer fields store the number directly.
        /// </summary>
        public int val;

        public int slider_min;
        public int slider_max = 100;
    }
    
    bool show_menu;
    public Vector2 Debug_Button_Pos;
    public Vector2 Debug_Button_Size;
    public GameObject Back_Ground;

    /// <summary>
    /// Remembered between frames: Menu_Game states other than the two checked below keep whatever
    /// the last state decided.
    /// </summary>
    bool isView = true;

    void OnGUI()
    {
        if (Property.release) return;

        // Hides the panel during the RESET_00 state of the game menu and shows it again in
        // MAIN_PUZZLE.
        EX2D_GUIController controller = EL_Singleton<GUIManager>.GetInstance().GetMenu( "Menu_Game" );
        if( controller != null ){
            Menu_Game menu = controller.gameObject.GetComponent<Menu_Game>();
            if( menu != null ){
                if( menu.GetCurrentState() == Menu_Game.STATE.RESET_00 )
                {
                    isView = false;
                }
                else if( menu.GetCurrentState() == Menu_Game.STATE.MAIN_PUZZLE )
                {
                    isView = true;
                }
            }
        }
        if( !isView ) return;

        // The background child is looked up only once and is then kept.
        if (Back_Ground == null)
        {
            Transform t = transform.FindChild("BackGround");
            if (t != null)
            {
                Back_Ground = t.gameObject;
            }
        }
        Back_Ground.SetActive(show_menu);

        // Sizes are scaled from a 480 by 800 reference screen. For example, a 960 by 1600 screen
        // gives a ratio of (2, 2), a toggle button at y 140, and a size of 400 by 100.
        Vector2 ratio = new Vector2( Screen.width / 480f, Screen.height / 800f );
        Debug_Button_Pos = new Vector2(0f, 70f * (ratio).y);
        Debug_Button_Size = new Vector2(200f * ratio.x, 50f * ratio.y);

        // A lower depth draws this GUI in front of other OnGUI output.
        GUI.depth = -100;
        //ShowMenuが有効化されているか
        if (!show_menu)
        {
            //表示ボタン
            if (GUI.Button(new Rect(Debug_Button_Pos.x, Debug_Button_Pos.y, Debug_Button_Size.x, Debug_Button_Size.y), "ShowDebug"))
            {
                //有効化
                show_menu = true;
            }
        }
        else
        {
            //非表示ボタン
            if (GUI.Button(new Rect(Debug_Button_Pos.x, Debug_Button_Pos.y, Debug_Button_Size.x, Debug_Button_Size.y), "HideDebug"))
            {
                //無効化
                show_menu = false;
            }

            // Flag rows start at twice the button's y position, below the toggle button.
            Rect r = new Rect(Debug_Button_Pos.x, Debug_Button_Pos.y*2, Debug_Button_Size.x, Debug_Button_Size.y);

            // Each row puts the label in the first column and the control in the next one. Null
            // entries are skipped and take no row.
            for (int count = 0; count < flags.Count; ++count)
            {
                if (flags[count] == null) continue;

                GUI.Label(r, flags[count].name);

                switch (flags[count].ui)
                {
                    case INTERFACE.CHECK_BOX:
                        //チェックボックス
                        Rect r1 = new Rect(r.x + r.width, r.y, r.width, r.height);
                        // Any value other than 1 shows as unchecked, and the toggle writes back
                        // either 1 or 0.
                        bool checked_button = GUI.Toggle(r1, flags[count].val == 1, string.Empty);
                        flags[count].val = checked_button ? 1 : 0;
                        break;

                    case INTERFACE.SLIDER:
                        //スライダー
                        Rect r1_1 = new Rect(r.x + r.width, r.y, r.width, r.height);
                        // The slider returns a float, and the cast to int drops the fraction.
                        flags[count].val = (int)GUI.HorizontalSlider(r1_1, flags[count].val, flags[count].slider_min, flags[count].slider_max);
                        //現在の値表示用label
                        Rect r2 = new Rect(r1_1.x + r1_1.width, r1_1.y, r1_1.width, r1_1.height);
                        GUI.Label(r2, flags[count].val.ToString());
                        break;

                    case INTERFACE.INT_FIELD:
                        Rect r3 = new Rect(r.x + r.width, r.y, r.width, r.height);
                        // When the text does not parse, TryParse stores 0, so clearing the field
                        // sets the value to 0.
                        int.TryParse( GUI.TextField(r3, flags[count].val.ToString()), out flags[count].val );
                        break;
                }

                // Moves down one row height for the next flag.
                r = new Rect(r.x, r.y + r.height, r.width, r.height);
            }
        }
    }

    /// <summary>
    /// Returns whether the first flag with this name is exactly 1. A missing name gives false.
    /// </summary>
    public static bool GetFlag(string name)
    {
        DebugMenu menu = DebugMenu.GetInstance();
        if (menu == null) return false;

        foreach (Flag f in menu.flags)
        {
            if (f.name == name)
            {
                return f.val == 1;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the getters, this updates every flag with the name, including duplicates.
    /// </summary>
    public static void SetFlag(string name, bool act)
    {
        DebugMenu menu = DebugMenu.GetInstance();
        if (menu == null) return;
        
        foreach (Flag f in menu.flags)
        {
            if (f.name == name)
            {
                if (act) f.val = 1;
                else f.val = 0;
            }
        }
    }


    /// <summary>
    /// Returns the value of the first flag with this name, or 0 when the name is missing.
    /// </summary>
    public static int GetValue(string name)
    {
        DebugMenu menu = DebugMenu.GetInstance();
        if (menu == null ) return 0;

        foreach (Flag f in menu.flags)
        {
            if (f.name == name )
            {
                return f.val;
            }
        }
        return 0;
    }

    protected override void Initialize()
    {
    }
}
