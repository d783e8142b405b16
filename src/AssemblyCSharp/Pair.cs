/// <summary>
/// Plain value structs carrying two or three public ints; POS and Pair share one layout, and
/// constructors only copy their arguments.
/// </summary>
public struct POS
{
	public int x;
	public int y;

	public POS(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

public struct Pair
{
	public int x;
	public int y;

	public Pair(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

public struct Trio
{
	public int x;
	public int y;
	public int z;

	public Trio(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}
}
