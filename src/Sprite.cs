/*
 * Holds a drawable element's info, texture, input callbacks, motion and animation state, and its
 * child sprites. Child positions are pushed down the tree through `updateChildPosition`, and
 * `setEnabled` keeps a button's visual state in step with whether it is enabled.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Sprite
{
	public delegate bool _OnButtonDown(object obj);

	public delegate bool _OnButtonUp(object obj);

	public delegate bool _OnClick(object obj);

	public delegate bool _OnMouseHover(object obj);

	public delegate bool _OnMouseMove(object obj);

	public delegate bool _OnMouseOut(object obj);

	public delegate void trig(object obj);

	public SpriteInfo Info;

	public Texture2D Texture;

	public bool bDrag;

	public Vector3 DragPos;

	public Vector3 vec = Vector3.zero;

	public float _animetime;

	public bool bAutoMove;

	public int dx;

	public int dy;

	public float LifeTime = 1f;

	public float DerivedTime;

	public bool bVanish;

	public bool bApoptosis;

	public ArrayList ChildList = new ArrayList();

	public bool ModeVisible;

	[System.NonSerialized]
	public GameMode _gm;

	public bool nodelete;

	public object ctrlobj;

	public _OnClick OnLClick;

	public _OnClick OnRClick;

	public _OnMouseHover OnMouseHover;

	public _OnMouseOut OnMouseOut;

	public _OnButtonDown OnLButtonDown;

	public _OnButtonUp OnLButtonUp;

	public _OnButtonDown OnRButtonDown;

	public _OnButtonUp OnRButtonUp;

	public _OnMouseMove OnMouseMove;

	public trig OnBlinked;

	public Sprite()
	{
		ModeVisible = true;
	}

	public bool getEnabled()
	{
		return Info.Enabled;
	}

	public void setEnabled(bool tf)
	{
		Info.Enabled = tf;
		// Only button sprites change ButtonStat: enabled means NORMAL and disabled means DISABLED.
		if (Info.Type == eSpriteType.ST_BUTTON)
		{
			if (tf)
			{
				Info.ButtonStat = eButtonState.NORMAL;
			}
			else
			{
				Info.ButtonStat = eButtonState.DISABLED;
			}
		}
	}

	/// <summary>
	/// Turns the sprite into a moving particle with a start time, lifetime and per-step offsets.
	/// </summary>
	public void setParticle(int _dx, int _dy, float life)
	{
		bAutoMove = true;
		DerivedTime = Time.time;
		LifeTime = life;
		bVanish = true;
		dx = _dx;
		dy = _dy;
	}

	/// <summary>
	/// Sets this sprite's base offset and passes its own absolute position down. A parent with rx 5
	/// and X 10 gives each child rx 15, so offsets add up through every level.
	/// </summary>
	public void updateChildPosition(int _x, int _y)
	{
		Info.rx = _x;
		Info.ry = _y;
		foreach (Sprite child in ChildList)
		{
			child.updateChildPosition(Info.rx + Info.X, Info.ry + Info.Y);
		}
	}

	/// <summary>
	/// Starts the pass from this sprite's current offset without changing it.
	/// </summary>
	public void updateChildPosition()
	{
		foreach (Sprite child in ChildList)
		{
			child.updateChildPosition(Info.rx + Info.X, Info.ry + Info.Y);
		}
	}

	public bool isActive()
	{
		return Info.Enabled && Info.Visible;
	}

	public void startAnime(int pos, int count, float speed, bool bloop)
	{
		Info.AnimPos = pos;
		Info.AnimCount = count;
		Info.AnimSpeed = speed;
		Info.AnimLooped = bloop;
		// Records the start time so animation frames can be timed from here.
		_animetime = Time.time;
	}

	public virtual void DoUpdate(object obj)
	{
	}
}
