/// <summary>
/// Sprite holding its own ParticleInfo copy and a pending-deletion flag.
/// </summary>
public class ParticleSprite : Sprite
{
	public ParticleSprite()
	{
	}

	public ParticleInfo partInfo;

	public bool bSuicide;
}
