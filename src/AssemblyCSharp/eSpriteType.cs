/// <summary>
/// Seven sprite kinds numbered 0 to 6; ST_MAX, at 7, equals their count.
/// </summary>
public enum eSpriteType
{
	ST_PLANE,
	ST_BUTTON,
	ST_TEXT,
	ST_EDIT,
	ST_WINDOW,
	ST_VSCR,
	ST_COMBO,
	ST_MAX
}
