/// <summary>
/// Slider orientation, in which Horizontal is 0 and Vertical is 1.
/// </summary>
public enum eSlider
{
	Horizontal,
	Vertical
}
