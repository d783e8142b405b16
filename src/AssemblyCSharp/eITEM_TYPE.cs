/// <summary>
/// Item category codes: NONE is 0, then WEP, ARM and ITM are 1 to 3.
/// </summary>
public enum eITEM_TYPE
{
	NONE,
	WEP,
	ARM,
	ITM
}
