/// <summary>
/// Named integer constants; MaxAppend and MaxCamp share the value 4.
/// </summary>
public enum eConst
{
	MaxAppend = 4,
	MaxCamp = 4,
	RandomMode = 0,
	StoryMode = 1,
	UPGK = 10,
	MaxSummon = 8
}
