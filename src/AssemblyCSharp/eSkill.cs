/// <summary>
/// Water starts at 1, so Poison is 2 and no member is 0.
/// </summary>
public enum eSkill
{
	Water = 1,
	Poison
}
