/// <summary>
/// Struct holding a private Vector2 position and a private SpriteInfo.
/// </summary>
public struct strInput
{
	private UnityEngine.Vector2 Pos;
	private SpriteInfo spr;
}
