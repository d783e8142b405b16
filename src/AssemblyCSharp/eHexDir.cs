/// <summary>
/// Six hex directions with explicit values 0 to 5, so casts depend on them.
/// </summary>
public enum eHexDir
{
	LeftTop = 0,
	Right = 1,
	LeftBottom = 2,
	RightTop = 3,
	Left = 4,
	RightBottom = 5
}
