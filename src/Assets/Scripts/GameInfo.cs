/*
 * Holds the game's saved state, resolves saved type names without assembly version data, and gives
 * a game mode a typed handle to its manager. GameInfo's untyped lists carry element type hints so
 * XmlSerializer can write their items. IgnoreVersionBinder removes assembly details from bracketed
 * type arguments before looking the type up.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.Serialization;

/**
 * ゲームの中身（絶対に更新の心配のない部分）
 */
[Serializable]
public class GameInfo
{
    public int TimeCount = 1;

    public int capNo = 1;

    public int nowTurn = 0;

    public int userID = 0;

    public int gameMode = 0;

    public int advLine = 0;

	/// <summary>
	/// XmlArrayItem gives XmlSerializer the item type that an untyped ArrayList lacks.
	/// </summary>
	[XmlArrayItem(typeof(CampInfo))]
	public ArrayList camp = new ArrayList();

	[XmlArrayItem(typeof(ButaiInfo))]
	public ArrayList butai= new ArrayList();


	[XmlArrayItem(typeof(DevelopInfo))]
	public ArrayList devInfo = new ArrayList();

    public eGameStatus stat = eGameStatus.Initializing;

    public ArrayList valueTableKey;

    public ArrayList valueTableValue;

    public int WaitCount = 0;

    public int PlayerID = 0;

    public int mapNo = 0;

    public int[] ButaiCount = new int[4];

    public ArrayList SubStack;

    public ArrayList SwitchStack;

	[XmlArrayItem(typeof(CellInfo))]
	public CellInfo[] map;
    /*
     * 戦闘中・調査中の状態
     */
	[XmlArrayItem(typeof(PlayerSaveData))]
	public ArrayList psd;

    public string SaveComment;

    // コンストラクタ
	public GameInfo(){ 

	}

    /// <summary>
    /// Resets the three lists and the counters; other fields keep their values.
    /// </summary>
    public void Initialize(){
        this.camp.Clear();
        this.butai.Clear();
        this.devInfo.Clear();
        this.TimeCount = 1;
        this.WaitCount = 0;
        this.ButaiCount = new int[4];
    }
}


public class IgnoreVersionBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // Example: "G`1[[Foo, Asm]]" loses ", Asm" from the comma to the next ']', giving
        // "G`1[[Foo]]".
        for (int i = typeName.IndexOf('['); i >= 0;
            i = typeName.IndexOf('[', i))
        {
            i = typeName.IndexOf(',', i);
            if (i < 0) break;
            int j = typeName.IndexOf(']', i);
            typeName = typeName.Remove(i, j - i);
        }
        // Passing false makes a type that can't be found return null instead of throwing.
        Type tt = Type.GetType(typeName, false);
        return tt;
    }
}

/*
 * ゲームに関する情報を取得するクラス
 */
public class GameModeEx : GameMode
{
	public TOHORATEGY tohorategy = null;

    // このクラスに対するサブクラスを想定しているので無理に書き直している。
    public override void OnStart()
    {
		// Throws if gameMgr is not a TOHORATEGY.
		tohorategy = (TOHORATEGY)gameMgr;
		base.OnStart();
    }
}
