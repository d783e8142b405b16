/*
 * Keeps the player's cards as UserCardInfo entries in usercardlist, with a parallel list of card
 * IDs so Indexof(id) gives the position the indexer uses. AddNew appends to both and numbers the
 * card from PlayerInfo.CARDNUM. load replaces the cards from psd.sCardList and rebuilds the ID
 * list. Append links one card to another by slot and records the owner in the attached card's
 * EquipedBy.
 */
using System.Collections;
using UnityEngine;

// プレイヤーの所持しているカードリスト
public class Deck {
    private ArrayList     usercardlist;
    private PlayerInfo    pi;

    // IDのチェック用
    private ArrayList   list;

	public Deck( PlayerInfo p ) {
        pi    = p;
        usercardlist = new ArrayList();
        list = new ArrayList();
	}

    /// <summary>
    /// Reads CARDNUM live from PlayerInfo; AddNew raises it by one for each card added.
    /// </summary>
    public new int Num
    {
        get
        {
            return pi.CARDNUM;
        }
    }

    public void Append( int owner , int append , int index )
    {
        UserCardInfo h      = this[owner];
        UserCardInfo card   = this[append];


        // Types strictly between SPECIFIC and SPELLCARD go into append slots 1..4 and SPELLCARD
        // into SPC slots 1..2; any other type changes nothing.
        if ( eSUMMON.SPECIFIC < card.TYPE && card.TYPE < eSUMMON.SPELLCARD )
        {
            // With index -1 the first slot holding 0 is taken, since 0 marks an empty slot.
            if ( index == -1 )
            {
                if ( h.getAppend( 1 ) == 0 )
                {
                    index = 1;
                }
                else if ( h.getAppend( 2) == 0 )
                {
                    index = 2;
                }
                else if ( h.getAppend( 3 ) == 0 )
                {
                    index = 3;
                }
                else if ( h.getAppend( 4 ) == 0 )
                {
                    index = 4;
                }
                else
                {
                    // 空きがなければ付けない
                    return;
                }
            }

            // A card already in the slot is unlinked first so it no longer names the owner.
            int equip = h.getAppend( index );
            if ( equip != 0 )
            {
                // 外す
                this[equip].EquipedBy = -1;
            }

            h.setAppend( index , (short)append );
            card.EquipedBy = (short)owner;

            // Both entries are written back through the indexer, which drops positions past the
            // end.
            this[owner]  = h;
            this[append] = card;
        }
        else if ( card.TYPE == eSUMMON.SPELLCARD )
        {
            if ( index == -1 )
            {
                if ( h.getSPC( 1 ) == 0 )
                {
                    index = 1;
                }
                else if ( h.getSPC( 2 ) == 0 )
                {
                    index = 2;
                }
                else
                {
                    return;
                }
            }

            int equip = h.getSPC( index );
            if ( equip != 0 )
            {
                // 外す
                this[equip].EquipedBy = -1;
            }

            h.setSPC( index , (short)append );
            card.EquipedBy = (short)owner;

            this[owner]  = h;
            this[append] = card;
        }
    }

	public int Indexof( string s ) {
        // データバンクのID（文字列）とプレイヤー側のインデックスを紐付け
        return list.IndexOf(s);

    }

    public int AddNew( CardInfo ci )
    {
        // The ID and the card are appended together so list and usercardlist stay index-aligned.
        // The UID takes CARDNUM before its increment, so with CARDNUM 5 the card gets UID 5 and
        // CARDNUM becomes 6.
        list.Add( ci.ID );

        // 新規追加
        UserCardInfo newci = new UserCardInfo();

        // 個々の値についてはUserCardInfoの値をいじることはない
        newci.UID = pi.CARDNUM++;
        newci.Info = ci;

        Debug.Log( "ADDNEW " + newci.ID );

        usercardlist.Add( newci );

        return usercardlist.Count-1;
    }

    public UserCardInfo this[int i]
    {
        get
        {
            // Positions at or past Count read as null, and writes to them are dropped.
            if ( i < usercardlist.Count )
            {
                return (UserCardInfo)usercardlist[i];
            }
            else
            {
                return null;
            }
        }
        set
        {
            if ( i < usercardlist.Count )
            {
                usercardlist[i] = value;
            }
        }
    }

    // Saveでデッキ情報を文字列に変換する
	public void save(ref PlayerSaveData psd , string k)
    {
         psd.sCardList = Common.SeriarizeArray<UserCardInfo>( usercardlist );
    }

    // Loadでデッキ情報を文字列からデコードしインスタンスに突っ込む
    public void load(PlayerSaveData psd , string k)
	{
        usercardlist = Common.DeseriarizeArray<UserCardInfo>( psd.sCardList );

        // IDチェック用のガワを再生成
        list.Clear();
        // Rebuilt in the loaded cards' order so Indexof positions match the restored list.
        foreach( UserCardInfo uci in usercardlist )
        {
            list.Add( uci.Info.ID );
        }
	}
}
