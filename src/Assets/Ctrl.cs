/*
 * Holds a Hashtable of sprites and a GUISpriteManager set from outside, and offers event hooks
 * that do nothing until a subclass overrides them; isActive is true by default.
 */
using System.Collections;

// GameMode.RegistCtrlで登録され、GameModeからイベントを受け取るコントロールの基底
public class Ctrl
{
	protected Hashtable spr;

	protected GUISpriteManager SM;

	public void setSpr(Hashtable spr)
	{
		this.spr = spr;
	}

	public void setSM(GUISpriteManager sm)
	{
		this.SM = sm;
	}

	public virtual bool isActive()
	{
		return true;
	}

	public virtual void OnFade()
	{
	}

	public virtual void OnStart()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnWheelUp(object obj)
	{
	}

	public virtual void OnWheelDown(object obj)
	{
	}

	public virtual void OnTouch(object obj)
	{
	}
}
