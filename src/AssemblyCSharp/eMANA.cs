/// <summary>
/// Five named entries numbered 0 to 4; MAX, at 5, equals their count.
/// </summary>
public enum eMANA
{
	TUE,
	WED,
	THI,
	FRI,
	SAT,
	MAX
}
