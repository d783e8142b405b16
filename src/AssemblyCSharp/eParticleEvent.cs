/// <summary>
/// Particle event kinds: None is 0, and the two end events are 1 and 2.
/// </summary>
public enum eParticleEvent
{
	None,
	OnBulletEnd,
	OnParticleEnd
}
