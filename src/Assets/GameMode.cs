/*
 * Base state for one screen of the game, driven through its GameManager reference. Init replaces
 * the owned sprite and control lists, loads sprite definitions from sprDefFile and calls OnStart.
 * Each Update then runs OnUpdate, fires due timed callbacks from trigTable and steps any fade
 * begun by Fade, passing the alpha to the manager. The On* lifecycle hooks forward to active
 * controls and child modes, and the button handlers forward to the sprite passed in. Mode
 * switching and sprite creation are handed to the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMode
{
	public GameMode()
	{
		this.UID = -1f;
		this.ZOrder = 0;
		this.parentMode = eGAMEMODE.MAX_GM;
		Debug.Log("GameMode Create");
	}

	/// <summary>
	/// Appends this mode's substr before the lookup, so key "btn" with substr "_b" asks the manager
	/// for "btn_b".
	/// </summary>
	public Sprite getSpr(string key)
	{
		return this.gameMgr.getSpr(key + this.substr);
	}

	private void Start()
	{
		Debug.Log("GameMode Start");
		this.PressedLButtonTime = -1f;
	}

	/// <summary>
	/// gameMgr and sprDefFile must be set before this runs. OwnerList and CtrlList are replaced
	/// here, so controls registered earlier are dropped; register them from OnStart onward.
	/// </summary>
	public virtual void Init()
	{
		Debug.Log("GameMode Init");
		this.ModeInf.Alpha = 1f;
		this.bFading = false;
		// Trigger times in trigTable count from this moment.
		this.startTime = Time.time;
		this.OwnerList = new ArrayList();
		this.CtrlList = new ArrayList();
		this.gameMgr.makeSpritefromXML(this.sprDefFile, this.ModeName);
		this.OnStart();
	}

	/// <summary>
	/// Hooks run first, then timed callbacks, then the fade step, so a callback that calls Fade
	/// sees its first step in the same frame.
	/// </summary>
	public void Update()
	{
		this.OnUpdate();
		this.TriggerEvent();
		if (this.bFading)
		{
			// Progress is elapsed time over span; e.g. Fade(128, 2f) from alpha 1 gives progress
			// 0.5 after one second and alpha about 0.75.
			float progress = (Time.time - this.AlphaStartTime) / this.AlphaSpan;
			if (progress >= 1f)
			{
				// Snaps to the target and clears bFading, so OnFade runs once per fade.
				this.ModeInf.Alpha = this.toAlpha;
				this.bFading = false;
				this.OnFade();
			}
			else
			{
				this.ModeInf.Alpha = (this.toAlpha - this.fromAlpha) * progress + this.fromAlpha;
			}
			this.gameMgr.setAlpha(this.ModeInf.Alpha);
		}
	}

	/// <summary>
	/// A trigger fires once the time since Init passes its key. Keys of zero or more are removed
	/// after firing; negative keys stay, so their callbacks run every frame.
	/// </summary>
	private void TriggerEvent()
	{
		ArrayList firedTimes = new ArrayList();
		// Iterates a copy of the keys so a callback can add new time keys without breaking the
		// enumeration.
		foreach (float time in new ArrayList(this.trigTable.Keys))
		{
			if (time < Time.time - this.startTime)
			{
				foreach (GameMode.trig func in (this.trigTable[time] as ArrayList))
				{
					// Each callback receives its key truncated to int.
					func((int)time);
				}
				if (time >= 0f)
				{
					firedTimes.Add(time);
				}
			}
		}
		foreach (object key in firedTimes)
		{
			this.trigTable.Remove(key);
		}
	}

	/// <summary>
	/// toA is on a 0-255 scale and maps to 0-1; the fade starts from the current alpha, and a zero
	/// time becomes one second so Update never divides by zero.
	/// </summary>
	public void Fade(int toA, float time)
	{
		this.bFading = true;
		this.toAlpha = toA / 255f;
		this.fromAlpha = this.ModeInf.Alpha;
		this.AlphaStartTime = Time.time;
		this.AlphaSpan = time;
		if (this.AlphaSpan == 0f)
		{
			this.AlphaSpan = 1f;
		}
	}

	/// <summary>
	/// Several callbacks may share one time; they run in the order added.
	/// </summary>
	public void addTrigList(float time, GameMode.trig func)
	{
		if (!this.trigTable.ContainsKey(time))
		{
			this.trigTable.Add(time, new ArrayList());
		}
		ArrayList funcs = this.trigTable[time] as ArrayList;
		funcs.Add(func);
	}

	/// <summary>
	/// Delegate equality means the same method on the same target counts as registered.
	/// </summary>
	public bool isTrigExist(GameMode.trig func)
	{
		foreach (object funcs in this.trigTable.Values)
		{
			foreach (GameMode.trig registered in (funcs as ArrayList))
			{
				if (registered == func)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Hands the control the manager's sprite and SM before adding it; call after Init, which
	/// clears CtrlList.
	/// </summary>
	public void RegistCtrl(Ctrl ctrl)
	{
		ctrl.setSpr(this.gameMgr.SM.spr);
		ctrl.setSM(this.gameMgr.SM);
		this.CtrlList.Add(ctrl);
	}

	public void ChangeMode(eGAMEMODE gm)
	{
		this.gameMgr.ChangeMode(gm);
	}

	public void ChildMode(eGAMEMODE gm, SpriteInfo si)
	{
		this.gameMgr.ChildMode(gm, si);
	}

	public void ResumeMode()
	{
		this.gameMgr.RemoveMode(false);
	}

	/// <summary>
	/// Stores value in the manager's returnValue before removing this mode; the RemoveMode overload
	/// below does the same.
	/// </summary>
	public void ResumeMode(int value)
	{
		this.gameMgr.returnValue.Value = value;
		this.gameMgr.RemoveMode(false);
	}

	public void RemoveMode()
	{
		this.gameMgr.RemoveMode();
	}

	public void RemoveMode(int value)
	{
		this.gameMgr.returnValue.Value = value;
		this.gameMgr.RemoveMode();
	}

	public void OverlapMode(eGAMEMODE gm, bool bModal = true)
	{
		this.gameMgr.OverlapMode(gm, bModal);
	}

	public void OverlapMode(eGAMEMODE gm, int x, int y, bool bModal)
	{
		this.gameMgr.OverlapMode(gm, x, y, bModal);
	}

	/// <summary>
	/// Moves the origin and re-applies it to top-level owned sprites.
	/// </summary>
	public void setModeOrigin(int x, int y)
	{
		this.ModeInf.X = x;
		this.ModeInf.Y = y;
		this.UpdateOffset();
	}

	public void setAlphaAll(float a)
	{
		foreach (Sprite sprite in this.OwnerList)
		{
			sprite.Info.Alpha = a;
		}
	}

	public void setVisibleAll(bool b)
	{
		foreach (Sprite sprite in this.OwnerList)
		{
			sprite.Info.Visible = b;
		}
	}

	/// <summary>
	/// Only sprites with an empty parent name take the mode origin as offset; child sprites are
	/// left alone.
	/// </summary>
	public void UpdateOffset()
	{
		foreach (Sprite sprite in this.OwnerList)
		{
			if (sprite.Info.Parent == string.Empty)
			{
				sprite.Info.rx = this.ModeInf.X;
				sprite.Info.ry = this.ModeInf.Y;
			}
		}
	}

	/// <summary>
	/// Builds a plane sprite one Z step above parent with Enabled false, creates it under mode
	/// emode and adds it to parent's children. parent must not be null, and its Affiliation is set
	/// to this mode's UID.
	/// </summary>
	public Sprite MakeSprite(string sprname, string filename, int x, int y, int w, int h, int u, int v, int uw, int vh, int col, int cell, bool visible, Sprite parent, eGAMEMODE emode)
	{
		SpriteInfo spriteInfo = new SpriteInfo();
		spriteInfo.Name = sprname;
		spriteInfo.Type = eSpriteType.ST_PLANE;
		spriteInfo.File = filename;
		spriteInfo.Width = w;
		spriteInfo.Height = h;
		spriteInfo.U = u;
		spriteInfo.V = v;
		spriteInfo.UW = uw;
		spriteInfo.VH = vh;
		spriteInfo.Col = col;
		spriteInfo.Cell = cell;
		spriteInfo.X = x;
		spriteInfo.Y = y;
		spriteInfo.Z = parent.Info.Z + 1;
		spriteInfo.Visible = visible;
		spriteInfo.Enabled = false;
		Sprite sprite = this.gameMgr.preCreateSprite(emode, spriteInfo);
		this.gameMgr.createNewSprite(emode, sprite);
		parent.Info.Affiliation = this.UID;
		parent.ChildList.Add(sprite);
		return sprite;
	}

	/// <summary>
	/// The fade, start and update hooks forward to each active control, then to every child mode.
	/// </summary>
	public virtual void OnFade()
	{
		foreach (Ctrl ctrl in this.CtrlList)
		{
			if (ctrl.isActive())
			{
				ctrl.OnFade();
			}
		}
		foreach (GameMode gameMode in this.ChildList)
		{
			gameMode.OnFade();
		}
	}

	public virtual void OnStart()
	{
		foreach (Ctrl ctrl in this.CtrlList)
		{
			if (ctrl.isActive())
			{
				ctrl.OnStart();
			}
		}
		foreach (GameMode gameMode in this.ChildList)
		{
			gameMode.OnStart();
		}
	}

	public virtual void OnUpdate()
	{
		foreach (Ctrl ctrl in this.CtrlList)
		{
			if (ctrl.isActive())
			{
				ctrl.OnUpdate();
			}
		}
		foreach (GameMode gameMode in this.ChildList)
		{
			gameMode.OnUpdate();
		}
	}

	/// <summary>
	/// obj must be a Sprite or null, or the cast throws; the press time is recorded even when no
	/// sprite handles the press.
	/// </summary>
	public virtual void OnLButtonDown(object obj)
	{
		Sprite sprite = (Sprite)obj;
		this.PressedLButtonTime = Time.time;
		if (sprite != null && sprite.isActive() && sprite.OnLButtonDown != null)
		{
			sprite.OnLButtonDown(obj);
		}
	}

	public virtual void OnLButtonUp(object obj)
	{
		Sprite sprite = (Sprite)obj;
		// -1 marks the left button as not held.
		this.PressedLButtonTime = -1f;
		if (sprite != null && sprite.isActive() && sprite.OnLButtonUp != null)
		{
			sprite.OnLButtonUp(obj);
		}
	}

	public virtual void OnRButtonDown(object obj)
	{
		Sprite sprite = (Sprite)obj;
		this.PressedRButtonTime = Time.time;
		if (sprite != null && sprite.isActive() && sprite.OnRButtonDown != null)
		{
			sprite.OnRButtonDown(obj);
		}
	}

	public virtual void OnRButtonUp(object obj)
	{
		Sprite sprite = (Sprite)obj;
		if (sprite != null && sprite.isActive() && sprite.OnRButtonUp != null)
		{
			sprite.OnRButtonUp(obj);
		}
	}

	public virtual void OnLClick(object obj)
	{
		Sprite sprite = (Sprite)obj;
		if (sprite != null && sprite.isActive() && sprite.OnLClick != null)
		{
			sprite.OnLClick(obj);
		}
	}

	public virtual void OnRClick(object obj)
	{
		Sprite sprite = (Sprite)obj;
		if (sprite != null && sprite.isActive() && sprite.OnRClick != null)
		{
			sprite.OnRClick(obj);
		}
	}

	/// <summary>
	/// Mouse moves go to every active owned sprite with a handler, not only one under the pointer.
	/// </summary>
	public virtual void OnMouseMove(object obj)
	{
		foreach (Sprite sprite in this.OwnerList)
		{
			if (sprite.isActive() && sprite.OnMouseMove != null)
			{
				sprite.OnMouseMove(obj);
			}
		}
	}

	public virtual void OnDrag(object obj)
	{
	}

	public virtual void OnDrop(object obj)
	{
	}

	/// <summary>
	/// Wheel and touch events go only to active controls.
	/// </summary>
	public virtual void OnWheelUp(object obj)
	{
		foreach (Ctrl ctrl in this.CtrlList)
		{
			if (ctrl.isActive())
			{
				ctrl.OnWheelUp(obj);
			}
		}
	}

	public virtual void OnWheelDown(object obj)
	{
		foreach (Ctrl ctrl in this.CtrlList)
		{
			if (ctrl.isActive())
			{
				ctrl.OnWheelDown(obj);
			}
		}
	}

	public virtual void OnTouch(object obj)
	{
		foreach (Ctrl ctrl in this.CtrlList)
		{
			if (ctrl.isActive())
			{
				ctrl.OnTouch(obj);
			}
		}
	}

	public virtual void OnModeReturned(object obj)
	{
	}

	public virtual void OnGUI()
	{
	}

	public virtual void DebugLog(string s)
	{
	}

	/// <summary>
	/// Set to -1 by the constructor.
	/// </summary>
	public float UID;

	public string ModeName;

	public int ZOrder;

	public string substr = string.Empty;

	/// <summary>
	/// Sprites owned by this mode; UpdateOffset, setAlphaAll, setVisibleAll and OnMouseMove walk
	/// this list.
	/// </summary>
	public ArrayList OwnerList = new ArrayList();

	public ArrayList CtrlList = new ArrayList();

	/// <summary>
	/// Nested GameModes that receive forwarded OnStart, OnUpdate and OnFade calls.
	/// </summary>
	public ArrayList ChildList = new ArrayList();

	/// <summary>
	/// Mode-level position and alpha; fades change its Alpha.
	/// </summary>
	public SpriteInfo ModeInf = new SpriteInfo();

	protected float startTime;

	protected bool bFading;

	protected float AlphaStartTime;

	protected float AlphaSpan;

	protected float fromAlpha;

	protected float toAlpha;

	public float PressedLButtonTime;

	public float PressedRButtonTime;

	public GameManager gameMgr;

	public TextAsset sprDefFile;

	/// <summary>
	/// Maps a float time in seconds since Init to an ArrayList of trig callbacks.
	/// </summary>
	private Hashtable trigTable = new Hashtable();

	public eGAMEMODE parentMode;

	public eGAMEMODE selfMode;

	public int DynSprNo;

	public delegate void trig(object obj);
}
