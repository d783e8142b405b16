/// <summary>
/// Five mouse-button entries numbered 0 to 4; MS_MAX, at 5, equals their count.
/// </summary>
public enum eMouseButtonStat
{
	MSL,
	MSR,
	MSC,
	MSX1,
	MSX2,
	MS_MAX
}
