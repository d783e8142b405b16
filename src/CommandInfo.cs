// 部隊一覧のコマンド（com < 100）と召喚・進化するキャラ（com = Yokai、CIDにカードIDか"_"+使い魔枠）
public class CommandInfo
{
	public		eCommandBtn	com;
	public		ButaiInfo	bu;
	public		string		CID;
	public		bool		Enabled;

	public CommandInfo(eCommandBtn c, ButaiInfo b, bool en)
	{
		com = c;
		bu = b;
		Enabled = en;
	}

	/// <summary>
	/// Chains to the first constructor with com fixed to Yokai, then stores the card key.
	/// </summary>
	public CommandInfo(string cid, ButaiInfo b, bool en) : this(eCommandBtn.Yokai, b, en)
	{
		CID = cid;
	}
}
