/*
 * One row of item data: an ID and its MOVE value.
 */
using System;

// アイテムのデータ（Text/Item 0:なし）
[Serializable]
public class ItemInfo
{
    public string ID;
    public int    MOVE;
}
