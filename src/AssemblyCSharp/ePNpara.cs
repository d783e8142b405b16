/// <summary>
/// Five entries numbered 0 to 4 in declared order, with Height first.
/// </summary>
public enum ePNpara
{
	Height,
	Weed,
	Forest,
	Bush,
	Flower
}
