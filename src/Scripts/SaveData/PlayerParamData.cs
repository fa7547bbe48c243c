/*
 * Holds the player's stats for each level as a serialized table. Each getter reads the table row
 * for that level.
 */
using UnityEngine;

public class PlayerParamData : DataClassBase
{
    //-----------
    public int GetHP(int lv) { return lv_param[lv].hp; }
    /// <summary>
    /// The level is used directly as the array index, so it must be from 0 to the table length
    /// minus one. Any other value throws IndexOutOfRangeException.
    /// </summary>
    public int GetAttackPower(int lv) { return lv_param[lv].attack_power; }
    public int GetSpeed(int lv) { return lv_param[lv].speed; }
    public int GetDefence(int lv) { return lv_param[lv].defence; }
    public int GetNextLVExp(int lv) { return lv_param[lv].next_lv; }
    public float GetCureRate(int lv) { return lv_param[lv].cure; }

    [SerializeField]
    InnerClass[] lv_param;

    [System.Serializable]
    public class InnerClass
    {
        public int attack_power;
        public int speed;

        /// <summary>
        /// These defaults apply to table rows added without values for these fields.
        /// </summary>
        public int hp = 10;
        public int defence = 10;

        public float cure = 1f;

        //レベルアップに必要な積み重ね経験値
        public int next_lv = 99;
    }
}
