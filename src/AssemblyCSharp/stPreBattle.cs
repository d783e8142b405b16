/// <summary>
/// Value type pairing a ButaiInfo field with an integer AtkOpt.
/// </summary>
public struct stPreBattle
{
	public ButaiInfo bi;
	public int AtkOpt;
}
