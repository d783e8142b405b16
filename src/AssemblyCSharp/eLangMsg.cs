/// <summary>
/// Language indices 0 to 2; MaxLang, at 3, equals the language count.
/// </summary>
public enum eLangMsg
{
	Japanese = 0,
	English = 1,
	Chinese = 2,
	MaxLang = 3
}
