/*
 * Settings for one kind of particle plus the runtime state that ParticleSystem keeps for each
 * spawned particle. The configured fields serialize; the NonSerialized fields hold per-particle
 * state set by Generate and calc. Copy carries the settings, origin, target and orgPartInfo but
 * not runtime state such as time, V, P, pe or the next flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleInfo
{
	public ParticleInfo()
	{
	}

	public Sprite getDestSpr()
	{
		return this.DestSpr;
	}

	public void setDestSpr(Sprite s)
	{
		this.DestSpr = s;
	}

	public bool isNext()
	{
		return this.bNext;
	}

	public void setNext(bool s)
	{
		this.bNext = s;
	}

	/// <summary>
	/// A copy starts with bNext false, which the chain spawn in calc relies on.
	/// </summary>
	public ParticleInfo Copy()
	{
		return new ParticleInfo
		{
			ID = this.ID,
			StartTime = this.StartTime,
			CreateLag = this.CreateLag,
			CreatePosR = this.CreatePosR,
			CreatePosD = this.CreatePosD,
			LifeTime = this.LifeTime,
			Num = this.Num,
			InitVR = this.InitVR,
			InitVD = this.InitVD,
			GravityX = this.GravityX,
			GravityY = this.GravityY,
			StartAlpha = this.StartAlpha,
			EndAplha = this.EndAplha,
			SpanAplha = this.SpanAplha,
			StartScale = this.StartScale,
			EndScale = this.EndScale,
			SpanScale = this.SpanScale,
			File = this.File,
			SE = this.SE,
			Type = this.Type,
			Alpha = this.Alpha,
			Red = this.Red,
			Green = this.Green,
			Blue = this.Blue,
			Rotate = this.Rotate,
			ox = this.ox,
			oy = this.oy,
			Abs = this.Abs,
			DestSpr = this.DestSpr,
			orgPartInfo = this.orgPartInfo
		};
	}

	public string ID;

	public float StartTime;

	/// <summary>
	/// For CreateLag, CreatePosR, CreatePosD, LifeTime, Num, InitVR and InitVD a negative value
	/// means random: Generate draws from zero up to its magnitude, e.g. -50 gives 0 to 50.
	/// </summary>
	public float CreateLag = 100f;

	public float CreatePosR;

	public float CreatePosD;

	public float LifeTime = 1000f;

	/// <summary>
	/// Particles left in the chain including this one; each successor gets one fewer.
	/// </summary>
	public float Num = 10f;

	public float InitVR;

	public float InitVD;

	public float GravityX;

	public float GravityY;

	public float StartAlpha;

	public float EndAplha;

	public float SpanAplha;

	public float StartScale;

	public float EndScale;

	public float SpanScale;

	public eBulletType Type;

	public float Alpha;

	public float Red;

	public float Green;

	public float Blue;

	/// <summary>
	/// Above 360 the sprite turns to face its motion or target; otherwise Emit particles spin by
	/// this many degrees per calc.
	/// </summary>
	public float Rotate;

	public string File;

	public string SE;

	[NonSerialized]
	public float time;

	[NonSerialized]
	public float scale;

	[NonSerialized]
	public Vector3 V;

	[NonSerialized]
	public Vector3 G;

	[NonSerialized]
	public Vector3 P;

	[NonSerialized]
	public ParticleInfo orgPartInfo;

	private bool bNext;

	[NonSerialized]
	public bool bVanished;

	[NonSerialized]
	public Vector3 diff;

	[NonSerialized]
	public Vector3 Offset;

	[NonSerialized]
	public int ox;

	[NonSerialized]
	public int oy;

	[NonSerialized]
	public bool Abs;

	[NonSerialized]
	public stParticleEvent pe;

	private Sprite DestSpr;
}
