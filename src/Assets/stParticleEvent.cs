/// <summary>
/// Stores one callback that doNotify invokes, if set, passing the event; also carries two payload
/// fields.
/// </summary>
public class stParticleEvent
{
	public stParticleEvent()
	{
	}

	public void setOnNotify(trig func)
	{
		this.OnNotify = func;
	}

	public void doNotify(stParticleEvent pe)
	{
		if (this.OnNotify != null)
		{
			this.OnNotify(pe);
		}
	}

	private trig OnNotify;

	public int p1;

	public ButaiInfo subBi;
}
