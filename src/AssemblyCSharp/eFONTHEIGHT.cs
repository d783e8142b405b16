/// <summary>
/// Each font size name carries its height value directly: 12, 16, 24, 32.
/// </summary>
public enum eFONTHEIGHT
{
	SMALL = 12,
	NORMAL = 16,
	LARGE = 24,
	HUGE = 32
}
