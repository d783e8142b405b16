/// <summary>
/// Comparison modes: NONE is -1, START to EQ_LARGE are 0–5, and LET to LARGE start at 50.
/// </summary>
public enum eEquMode
{
	NONE = -1,
	START = 0,
	END = 1,
	EQ = 2,
	NOT_EQ = 3,
	EQ_SMALL = 4,
	EQ_LARGE = 5,
	LET = 50,
	SMALL = 51,
	LARGE = 52
}
