/*
 * Holds one card's stats as public fields suited to XmlSerializer; upgrade is XmlIgnore, so it is
 * neither read from nor written to XML and stays null until code fills it.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

// カードのデータ（Text/Card.xml）
[Serializable]
public class CardInfo
{
    public string   ID;                 // eCARDの名前
    /// <summary>
    /// XmlSerializer keeps the initializer when the element is absent, so a card whose XML omits
    /// orgID gets C000.
    /// </summary>
    public string   orgID = "C000";     // 進化元のID（C000:なし）
    public eSUMMON  TYPE;               // キャラ:SPECIFIC 使い魔:種類 スペルカード:SPELLCARD
    public eSUMMON  SMON;               // 召喚できる使い魔の種類
    public eATTRIB  ATTR;
    public int      HP;
    public int      MP;
    public int      ATK_1;              // 攻撃力（負の値は回復）
    public int      RNG_1;              // 射程
    public int      CST_1;              // 攻撃1回の消費MP
    public int      EFF_1;              // 攻撃のエフェクト番号（Text/PEffectNN）
    public int      DF_1;               // 防御力
    public int      MOVE;
    public int      SIGHT_L;            // 視界（地上）
    public int      SIGHT_A;            // 視界（空中）
    /// <summary>
    /// With TUE 30, summoning costs 30 and evolving 300.
    /// </summary>
    public int      TUE;                // 召喚に要する魔力（進化はこの10倍）
    public int      WED;
    public int      THI;
    public int      FRI;
    public int      SAT;
    public bool     Developed;          // 最初から開発済み

    // 進化先のCardInfo（preProcessCharaInfoで作る）
    [XmlIgnore]
    public ArrayList upgrade;
}
