/// <summary>
/// Internal constant PAGEMAX is set to 10 and is visible only within this assembly.
/// </summary>
internal enum eTUTORIAL_CONST
{
	PAGEMAX = 10
}
