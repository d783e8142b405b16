/// <summary>
/// Status codes 0–8 fit within ModeMask 255, while Summoning, at 256, lies above those low eight
/// bits.
/// </summary>
public enum eGameStatus
{
	Initializing = 0,
	TimeStopped = 1,
	TimeGoes = 2,
	ScriptProcess = 3,
	AskReturnTitle = 4,
	AdvMapEnter = 5,
	AdvPrepareTurn = 6,
	AdvWin = 7,
	WinningLabel = 8,
	ModeMask = 255,
	Summoning = 256
}
