/// <summary>
/// MaxSlot, at 32, equals MaxPage 4 times SlotInPage 8.
/// </summary>
public enum eSaveConst
{
	MaxPage = 4,
	SlotInPage = 8,
	MaxSlot = 32
}
