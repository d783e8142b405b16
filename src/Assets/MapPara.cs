/*
 * Map settings: width and height come from Info, and thld is a five-by-three table filled in the
 * constructor, each row ascending.
 */
using UnityEngine;

public class MapPara
{
	public MapPara()
	{
		this.thld[0, 0] = 95;
		this.thld[0, 1] = 105;
		this.thld[0, 2] = 130;
		this.thld[1, 0] = 100;
		this.thld[1, 1] = 160;
		this.thld[1, 2] = 200;
		this.thld[2, 0] = 100;
		this.thld[2, 1] = 140;
		this.thld[2, 2] = 180;
		this.thld[3, 0] = 120;
		this.thld[3, 1] = 160;
		this.thld[3, 2] = 200;
		this.thld[4, 0] = 160;
		this.thld[4, 1] = 180;
		this.thld[4, 2] = 200;
	}

	public int MapWidth
	{
		get
		{
			return this.Info.WIDTH;
		}
	}

	public int MapHeight
	{
		get
		{
			return this.Info.HEIGHT;
		}
	}

	public MapInfo Info = new MapInfo();

	public bool bResized;

	public int RandomSeed;

	/// <summary>
	/// Indexed [row, column], five rows of three values.
	/// </summary>
	public int[,] thld = new int[5, 3];
}
