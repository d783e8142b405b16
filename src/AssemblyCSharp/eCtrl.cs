/// <summary>
/// Two-member enumeration in which BG is 0 and Slider is 1.
/// </summary>
public enum eCtrl
{
	BG,
	Slider
}
