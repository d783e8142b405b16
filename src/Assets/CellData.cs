/// <summary>
/// Per-cell record of four single-byte values and a five-byte array.
/// </summary>
public class CellData
{
	public CellData()
	{
	}

	public byte height;

	public byte attrib;

	public byte obj;

	public byte terr;

	public byte[] perlin = new byte[5];
}
