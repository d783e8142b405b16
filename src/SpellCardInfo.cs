/*
 * One row of spell card data, holding only its ID string.
 */
using System;

// スペルカードのデータ（Text/SpellCard）
[Serializable]
public class SpellCardInfo
{
    public string ID;
}
