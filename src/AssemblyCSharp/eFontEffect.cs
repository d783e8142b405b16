/// <summary>
/// Three text effect choices numbered 0 to 2: none, outline, shadow.
/// </summary>
public enum eFontEffect
{
	NONE,
	OUTLINE,
	SHADOW
}
