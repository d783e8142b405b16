/*
 * Orders SpriteInfo objects by ascending Z, so lower Z sorts first.
 */
using System.Collections;

public class SortByZorder : IComparer
{
	private static SpriteInfo si1;

	private static SpriteInfo si2;

	int IComparer.Compare(object a, object b)
	{
		si1 = (SpriteInfo)a;
		si2 = (SpriteInfo)b;
		return si1.Z - si2.Z;
	}
}
