/// <summary>
/// Four directions numbered 0 to 3 in declared order, Left first.
/// </summary>
public enum eDir
{
	Left,
	Right,
	Top,
	Bottom
}
