/// <summary>
/// Eleven trigger kinds numbered 0 to 10, from TRIG_MapEnter to TRIG_Lose.
/// </summary>
public enum eTrigger
{
	TRIG_MapEnter,
	TRIG_TurnStart,
	TRIG_Buy,
	TRIG_Pyramiding,
	TRIG_Paying,
	TRIG_Collidered,
	TRIG_Through,
	TRIG_Stop,
	TRIG_Dropout,
	TRIG_Win,
	TRIG_Lose
}
