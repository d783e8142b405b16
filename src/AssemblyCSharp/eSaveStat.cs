/// <summary>
/// Three save states numbered 0 to 2: SAVE, OVERWRITE and LOAD.
/// </summary>
public enum eSaveStat
{
	SAVE,
	OVERWRITE,
	LOAD
}
