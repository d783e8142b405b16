/*
 * Holds one owned card: its own slot data, meaning equipment plus familiars and spell cards by
 * deck number, and a CardInfo whose stats the read-only properties pass straight through. Each of
 * those properties throws NullReferenceException while Info is null, so Info must be set before
 * any stat is read.
 */
using System;

// プレイヤーの所持しているカード1枚
// カードのデータはInfoのものを返す
[Serializable]
public class UserCardInfo
{
    public int      UID;                // 通し番号
    public short    EquipedBy = -1;     // 装備しているキャラのデッキ番号（-1:なし）
    public int      WEAPON;             // 装備（Text/Itemの番号）
    public int      ARMOR;
    public int      ITEM;
    public short[]  Append = new short[(int)eConst.MaxAppend + 1];     // 使い魔枠 1..4（デッキ番号）
    /// <summary>
    /// SPC has three entries for slots 1 and 2, so index 0 is left over; Append likewise holds
    /// MaxAppend plus one entries.
    /// </summary>
    public short[]  SPC = new short[3];                                 // スペルカード枠 1..2（デッキ番号）
    public CardInfo Info;

    public string   ID      { get { return Info.ID; } }
    public eSUMMON  TYPE    { get { return Info.TYPE; } }
    public eSUMMON  SMON    { get { return Info.SMON; } }
    public eATTRIB  ATTR    { get { return Info.ATTR; } }
    public int      HP      { get { return Info.HP; } }
    public int      MP      { get { return Info.MP; } }
    public int      MOVE    { get { return Info.MOVE; } }
    public int      SIGHT_L { get { return Info.SIGHT_L; } }
    public int      SIGHT_A { get { return Info.SIGHT_A; } }
    public int      TUE     { get { return Info.TUE; } }
    public int      WED     { get { return Info.WED; } }
    public int      THI     { get { return Info.THI; } }
    public int      FRI     { get { return Info.FRI; } }
    public int      SAT     { get { return Info.SAT; } }

    /// <summary>
    /// Only the array's own bounds are checked, so an index past its length throws
    /// IndexOutOfRangeException; the stored short is widened to int.
    /// </summary>
    public int getAppend( int i )
    {
        return Append[i];
    }

    public void setAppend( int i , short v )
    {
        Append[i] = v;
    }

    public int getSPC( int i )
    {
        return SPC[i];
    }

    public void setSPC( int i , short v )
    {
        SPC[i] = v;
    }
}
