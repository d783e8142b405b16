/*
 * Holds save text: Deck's serialized card list and PlayerInfo's sixteen encrypted values in slot
 * order.
 */
using System.Collections;

public class PlayerSaveData
{
    public string sCardList;             
    public ArrayList sPlayerInfo = new ArrayList();    // プレイヤー情報
}
