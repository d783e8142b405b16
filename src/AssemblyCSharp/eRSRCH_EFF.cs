/// <summary>
/// Thirteen research effect entries numbered 0 to 12; MAX, at 13, equals their count.
/// </summary>
public enum eRSRCH_EFF
{
	建設,
	人攻,
	妖攻,
	霊攻,
	神攻,
	人防,
	妖防,
	霊防,
	神防,
	人速,
	妖速,
	霊速,
	神速,
	MAX
}
