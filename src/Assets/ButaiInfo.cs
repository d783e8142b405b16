/*
 * Holds one map unit's saved state, while its strengths are read on demand from the deck given to
 * setCardList. The card at UID supplies defence, move, HP and MP. Attack options 1 and 2 come from
 * that card's getSPC entries, which are looked up in the same deck. Position, destination, route
 * and the STAT flags are plain fields that the command helpers change in place. setCardList has to
 * be called before any getter that reads card data.
 */
using System.Collections;
using System.Xml.Serialization;

// マップ上の部隊（GameInfo.butai）
// 能力値はデッキのカード（UID番目）とそのスペルカード（getSPC(1),(2)）から求める
public class ButaiInfo
{
	public string ID;

	public string CallSign;

	public int UID;				// デッキ内の番号

	public int CampNo;			// 陣営（1..4）

	public int campId;			// CampInfo.nID

	public string MasterID = string.Empty;	// 召喚した部隊のID

	public int nSummon;

	public int X;

	public int Y;

	public int Z = -1;			// 0:地上 1:空中（負:マップにいない）

	public int DX = -1;			// 目的地（負:なし）

	public int DY = -1;

	public string Dest = "#NONE";	// 追跡する部隊のID、実行中のコマンド名、思考のラベル

	[XmlArrayItem(typeof(Pair))]
	public ArrayList route = new ArrayList();	// 目的地までのマス（先頭は現在地）

	public int HP;

	public int MP;

	public eSTAT STAT;

	public eATKSTAT sp1stat;

	public eATKSTAT sp2stat;

	public eATKSTAT sp3stat;

	public int WEAPON;

	public int ARMOR;

	public int ITEM;

	public int MoveAmount;		// 移動に使える量（calcで増え、地形の負荷で減る）

	public int ActAmount;		// 行動に使える量

	public int DoingRate;		// 建設・祈祷の進み具合（%）

	public int cntResearch;

	public float DeadCount;

	public int degree;

	public bool Checked;

	[XmlIgnore]
	public Sprite Hpbar;

	[XmlIgnore]
	public Sprite Mpbar;

	[XmlIgnore]
	public Sprite sprStat;

	/// <summary>
	/// Private, so XmlSerializer neither writes nor reads it, and every card-based getter depends
	/// on setCardList having set it.
	/// </summary>
	private Deck cardList;

	public void setCardList(Deck d)
	{
		cardList = d;
	}

	public UserCardInfo getCharaData()
	{
		return cardList[UID];
	}

	// 攻撃手段のカード（0:本人 1,2:スペルカード、無ければnull）
	private CardInfo AtkCard(int opt)
	{
		if (opt == 0)
		{
			return getCharaData().Info;
		}
		int spc = getCharaData().getSPC(opt);
		// getSPC gives a deck index here; 0 or below counts as an empty slot, which Atk turns into
		// 0 and AtkRange into -1.
		return (spc > 0) ? cardList[spc].Info : null;
	}

	// 攻撃力（負は回復）、optが負なら全攻撃手段の合計
	public int Atk(int opt)
	{
		if (opt < 0)
		{
			// Example: base 30, slot 1 healing with -10 and slot 2 empty give 30 + -10 + 0 = 20,
			// so healing cards lower the total.
			return Atk(0) + Atk(1) + Atk(2);
		}
		CardInfo cardInfo = AtkCard(opt);
		return (cardInfo == null) ? 0 : cardInfo.ATK_1;
	}

	public int Atk2Build(int opt)
	{
		return Atk(opt);
	}

	// 射程（攻撃手段が無ければ-1）
	public int AtkRange(int opt)
	{
		CardInfo cardInfo = AtkCard(opt);
		return (cardInfo == null) ? (-1) : cardInfo.RNG_1;
	}

	public int Consumption(int opt)
	{
		return AtkCard(opt).CST_1;
	}

	public int getEffectNo(int opt)
	{
		return AtkCard(opt).EFF_1;
	}

	// スペルカードのID（カットイン画像 spc/ID）、通常攻撃はnull
	public string getSpcID(int opt)
	{
		// For opt 0 the card is never looked up.
		return (opt == 0) ? null : AtkCard(opt).ID;
	}

	public int Def()
	{
		return getCharaData().Info.DF_1;
	}

	public int Move()
	{
		return getCharaData().MOVE;
	}

	public eATTRIB getAtrb()
	{
		return getCharaData().ATTR;
	}

	public int getMaxHP()
	{
		return getCharaData().HP;
	}

	public int getMaxMP()
	{
		return getCharaData().MP;
	}

	// 特定個体（使い魔でないキャラ）
	public bool isUnique()
	{
		return getCharaData().TYPE == eSUMMON.SPECIFIC;
	}

	public bool isFlying()
	{
		return Z > 0;
	}

	// 水上を移動できる使い魔
	public bool isWater()
	{
		return getCharaData().TYPE == eSUMMON.KAPPA || getCharaData().TYPE == eSUMMON.FISH;
	}

	public bool isAlive()
	{
		// Alive while no bit of the DYING mask is set in STAT.
		return (STAT & eSTAT.DYING) == 0;
	}

	// new ButaiInfo() や倒れた部隊はfalse
	public bool isExist()
	{
		return Z >= 0 && isAlive();
	}

	public bool isChasing()
	{
		// Only values starting with "B_" count as a chased unit, so command names and labels such
		// as "#NONE" give false.
		return Dest != null && Dest.IndexOf("B_") == 0;
	}

	public bool isPraying()
	{
		return (STAT & eSTAT.PRAYING) == eSTAT.PRAYING;
	}

	// 動ける状態で、目的地に着いていない
	public bool isEnableMove()
	{
		// DY >= 0 is the test for having a destination, since eraseDestiny sets it to -1. Example:
		// standing at (3,4) with destination (3,4) gives false.
		return (STAT & eSTAT.DISABLEMOVE) == 0 && DY >= 0 && (X != DX || Y != DY);
	}

	// 移動も建設も祈祷もしていない
	public bool isIdle()
	{
		// A unit with DISABLEMOVE set and no PRAYING or DOING bit also counts as idle, because
		// isEnableMove is then false.
		return !isEnableMove() && (STAT & (eSTAT.PRAYING | eSTAT.DOING)) == 0;
	}

	// コマンドの状態（建設・祈祷）を置き換え、駐留を解く
	public void setSTAT(eSTAT s)
	{
		// Clears every bit of COMMASK and RESIDENT before ORing in s. Bits outside those two masks
		// are kept, and passing 0 only clears them.
		STAT = (STAT & ~(eSTAT.COMMASK | eSTAT.RESIDENT)) | s;
	}

	public void PrayEnd()
	{
		STAT &= ~(eSTAT.PRAYING | eSTAT.DOING);
		// Resetting Dest drops the command name, and isChasing then returns false.
		Dest = "#NONE";
	}

	public void eraseDestiny()
	{
		DX = -1;
		DY = -1;
		// The route is cleared with the destination, so no steps toward the old target remain.
		route.Clear();
	}

	// セルを目的地にして駐留を解く（無効なセルならfalse）
	public bool gotoCell(CellInfo c)
	{
		if (!c.isValid())
		{
			return false;
		}
		DX = c.X;
		DY = c.Y;
		route.Clear();
		STAT &= ~eSTAT.RESIDENT;
		return true;
	}

	public void Appear(int x, int y)
	{
		X = x;
		Y = y;
		// Z 0 puts the unit on the ground, which makes isExist true while it is alive; the
		// destination is left as it was.
		Z = 0;
	}

	public void Die()
	{
		// Replaces every flag, including command and residency bits, rather than adding to them.
		STAT = eSTAT.DEAD;
	}

	// calcStatusから部隊ごとに呼ばれる：移動と行動に使える量を移動力だけ増やす
	public void calc()
	{
		// Both budgets grow by the same Move value on each call.
		MoveAmount += Move();
		ActAmount += Move();
	}
}
