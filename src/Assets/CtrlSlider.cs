/*
 * A knob sprite dragged over a background sprite sets value in whole steps, and Init moves the
 * knob to the place matching value. RegistSpr hooks the knob's mouse-move and button-up handlers,
 * so both sprites must be registered before Init. While dragging, the mouse position becomes a
 * rate along the track. Only a changed step moves the knob and fires OnChange.
 */
using System;
using UnityEngine;

// 背景(eCtrl.BG)の上でつまみ(eCtrl.Slider)をドラッグして value(0～10)を変えるスライダー
public class CtrlSlider : Ctrl
{
	public int value;

	public trig OnChange;

	private Sprite bg;

	private Sprite knob;

	private eSlider dir;

	public void RegistSpr(string name, eCtrl type)
	{
		Sprite sprite = (Sprite)this.spr[name];
		if (type == eCtrl.BG)
		{
			this.bg = sprite;
		}
		else
		{
			this.knob = sprite;
			this.knob.OnMouseMove = this.SliderOnMouseMove;
			this.knob.OnLButtonUp = this.SliderOnButtonUp;
		}
	}

	// 背景の形から向きを決め、value の位置につまみを置く
	public void Init()
	{
		// Equal width and height count as horizontal.
		this.dir = ((this.bg.Info.Width < this.bg.Info.Height) ? eSlider.Vertical : eSlider.Horizontal);
		SpriteInfo b = this.bg.Info;
		SpriteInfo k = this.knob.Info;
		if (this.dir == eSlider.Horizontal)
		{
			// Integer arithmetic: a 200-wide track with a 20-wide knob at value 5 gives 180*5/10 =
			// 90 plus the offsets.
			k.X = b.rx + b.X + (b.Width - k.Width) * this.value / 10 - k.rx;
		}
		else
		{
			// Uses 10 - value, so value 10 puts the knob at the top of the track.
			k.Y = b.ry + b.Y + (b.Height - k.Height) * (10 - this.value) / 10 - k.ry;
		}
		this.knob.updateChildPosition();
	}

	public override bool isActive()
	{
		return this.knob != null && this.knob.isActive();
	}

	// GameMode.OnMouseMoveから(ゲーム座標のマウス位置 Vector3で)呼ばれる
	private bool SliderOnMouseMove(object obj)
	{
		if (!this.knob.bDrag)
		{
			return false;
		}
		Vector3 p = (Vector3)obj;
		SpriteInfo b = this.bg.Info;
		SpriteInfo k = this.knob.Info;
		// Aims the knob's centre at the mouse over the free length. Example: width 200, knob 20,
		// mouse x 110 with zero offsets gives (110-10)/180 ≈ 0.56, which rounds to step 6.
		float rate = (this.dir == eSlider.Horizontal) ? ((p.x - b.rx - b.X - k.Width / 2f) / (b.Width - k.Width)) : ((b.ry + b.Y + b.Height - k.Height / 2f - p.y) / (b.Height - k.Height));
		// Clamped, so dragging past either end holds 0 or 10.
		int v = Math.Min(10, Math.Max(0, (int)Math.Round(rate * 10f)));
		if (v != this.value)
		{
			this.value = v;
			this.Init();
			if (this.OnChange != null)
			{
				this.OnChange(this);
			}
		}
		return true;
	}

	public bool SliderOnButtonUp(object obj)
	{
		// Later mouse moves return false until a new drag starts.
		this.knob.bDrag = false;
		return true;
	}
}
