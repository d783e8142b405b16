// 召喚中の情報（召喚する部隊と召喚するカード、その位置）
public class SummonInfo
{
	public ButaiInfo butai;

	public string summonID;

	/// <summary>
	/// x and y give the map cell for this summon.
	/// </summary>
	public int x;

	public int y;
}
