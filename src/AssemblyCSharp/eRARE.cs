/// <summary>
/// Eleven rarity grades numbered 0 to 10 in declared order, with UN first.
/// </summary>
public enum eRARE
{
	UN,
	N,
	HN,
	R,
	HR,
	SR,
	UR,
	XR,
	PR,
	SN,
	S
}
