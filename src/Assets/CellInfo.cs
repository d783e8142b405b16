// マップの1マス（GameInfo.map）
public class CellInfo
{
	/// <summary>
	/// X and Y stay -1 in a default cell, which isValid reads as a cell outside the map.
	/// </summary>
	public int X = -1;

	public int Y = -1;

	public byte Ter;			// 地形（Text/Buildの0..12、3未満は水域）

	public byte Hei;

	public byte Atr;

	public byte Obj;			// 設置物（Text/BuildのObj+13、0:なし）

	public byte Ocp;			// 占有している陣営（1..4、0:なし）

	public int HP;

	public int UnderC;			// 建設の進み具合

	public int UnderCMax;

	public ButaiInfo Constructor;	// 建設中の部隊（ロード後にIDで付け直す）

	public byte alpha;			// 見え方（0:未探索 128以上:探索済み 255:視界内）

	public byte Revealed;

	public byte Mask;			// 領地の境界（同じ陣営の隣接6方向のビットを反転）

	public byte[] Own;			// 陣営ごとの影響力

	public byte[] MgcRate;		// 陣営ごとの魔力産出の倍率

	// 建設の進み具合（0..1）
	public float UCRate
	{
		get
		{
			// A zero UnderCMax counts as finished and gives 1, so nothing is divided by zero;
			// UnderC 30 of UnderCMax 120 gives 0.25.
			return (UnderCMax == 0) ? 1f : ((float)UnderC / (float)UnderCMax);
		}
	}

	// Objが [s, e) の範囲ならsからの番号、範囲外なら-1
	private int ObjNo(eBuild s, eBuild e)
	{
		return ((int)s <= Obj && Obj < (int)e) ? (Obj - (int)s) : -1;
	}

	public int getPowerSpot()
	{
		return ObjNo(eBuild.SPOT, eBuild.ALTAR);
	}

	public int getAltar()
	{
		return ObjNo(eBuild.ALTAR, eBuild.BASE);
	}

	// 首都の陣営（CampInfo.nID、マップ生成直後は1..4）、首都でなければ-1
	public int getCapital()
	{
		// The range is half-open, so Obj equal to BASE plus 2 gives ObjNo 2 and a capital of 3,
		// while Obj equal to BUILD gives -1.
		int n = ObjNo(eBuild.BASE, eBuild.BUILD);
		return (n < 0) ? -1 : (n + 1);
	}

	public bool isAltarOrCapital()
	{
		return getAltar() >= 0 || getCapital() >= 0;
	}

	// 水域と城壁には入れない
	public bool isEnableToEnter()
	{
		// Ter below 3 is water, so Ter 2 is blocked and Ter 3 passes unless a wall stands on it.
		return Ter >= 3 && Obj != (byte)eBuild.WALL;
	}

	public bool isEnableToBuild()
	{
		// Obj must also be 0, so any object already on the cell blocks building.
		return Obj == 0 && isEnableToEnter();
	}

	// new CellInfo() はマップ外（無効）
	public bool isValid()
	{
		return X >= 0 && Y >= 0;
	}
}
