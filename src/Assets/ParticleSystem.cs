/*
 * Spawns and animates particle sprites for one GameMode. Generate builds a ParticleSprite with its
 * own copy of a ParticleInfo, attaches it under the sprite set by SetParent and adds it to parts.
 * calc, run each frame, moves, fades and scales each particle, spawns chain successors and deletes
 * finished ones. Positions are kept relative to the GM_MAP home point unless the particle is Abs,
 * so SetParent must come before Generate and relative origins need the mode to be a GM_MAP.
 */
using System;
using System.Collections;
using UnityEngine;

public class ParticleSystem
{
	public ParticleSystem(GameMode mode)
	{
		this.gm = mode;
	}

	public void DebugLog(string s)
	{
	}

	public void SetParent(Sprite s)
	{
		this.parent = s;
	}

	/// <summary>
	/// Absolute origin: ox and oy are used as given.
	/// </summary>
	public void SetAbsOrigin(ParticleInfo p, int x, int y)
	{
		p.Abs = true;
		p.ox = x;
		p.oy = y;
		this.DebugLog(string.Concat(new object[]
		{
			"x= ",
			x,
			" y= ",
			y,
			"ox= ",
			p.ox,
			" oy= ",
			p.oy
		}));
	}

	/// <summary>
	/// Relative origin: home (100, 50) with (130, 70) stores ox 30, oy 20, and home is added back
	/// when placing the sprite.
	/// </summary>
	public void SetOrigin(ParticleInfo p, int x, int y)
	{
		p.Abs = false;
		p.ox = x - (int)((GM_MAP)this.gm).home.x;
		p.oy = y - (int)((GM_MAP)this.gm).home.y;
		this.DebugLog(string.Concat(new object[]
		{
			"x= ",
			x,
			" y= ",
			y,
			"ox= ",
			p.ox,
			" oy= ",
			p.oy
		}));
	}

	/// <summary>
	/// Particle StartTime delays count from this moment.
	/// </summary>
	public void setNow()
	{
		this.StartTime = Time.time;
	}

	/// <summary>
	/// Sets the target on p itself, so later copies of p keep it.
	/// </summary>
	public void Generate(ParticleInfo p, stParticleEvent pe, Sprite s)
	{
		p.setDestSpr(s);
		this.Generate(p, pe);
	}

	public void Generate(ParticleInfo p, stParticleEvent pe)
	{
		this.Generate(p, pe, 0);
	}

	/// <summary>
	/// d is added to Num; calc passes -1 for chain successors.
	/// </summary>
	public void Generate(ParticleInfo p, stParticleEvent pe, int d)
	{
		SpriteInfo spriteInfo = new SpriteInfo();
		// idx gives four-digit names and wraps after 9999.
		spriteInfo.Name = "PartSpr" + this.idx.ToString("D4");
		spriteInfo.Type = eSpriteType.ST_PLANE;
		spriteInfo.Parent = this.parent.Info.getName();
		spriteInfo.File = p.File;
		spriteInfo.Col = 0;
		spriteInfo.Cell = 0;
		// Z is 999999 for absolute particles and 999998 for relative ones.
		spriteInfo.Z = 999999 - ((!p.Abs) ? 1 : 0);
		spriteInfo.Alpha = p.StartAlpha;
		spriteInfo.Visible = true;
		spriteInfo.Enabled = false;
		// This Alpha replaces the StartAlpha set above; calc later sets alpha from StartAlpha
		// toward EndAplha.
		spriteInfo.Alpha = p.Alpha;
		spriteInfo.Red = p.Red;
		spriteInfo.Blue = p.Blue;
		spriteInfo.Green = p.Green;
		ParticleSprite particleSprite = new ParticleSprite();
		Sprite sprite = this.gm.gameMgr.preCreateSprite(particleSprite, spriteInfo);
		// Each sprite works on its own copy, while orgPartInfo keeps p for spawning successors.
		particleSprite.partInfo = p.Copy();
		particleSprite.partInfo.orgPartInfo = p;
		particleSprite.partInfo.pe = pe;
		if (particleSprite.partInfo.CreateLag < 0f)
		{
			particleSprite.partInfo.CreateLag = UnityEngine.Random.Range(0f, -particleSprite.partInfo.CreateLag);
		}
		if (particleSprite.partInfo.CreatePosD < 0f)
		{
			particleSprite.partInfo.CreatePosD = UnityEngine.Random.Range(0f, -particleSprite.partInfo.CreatePosD);
		}
		if (particleSprite.partInfo.CreatePosR < 0f)
		{
			particleSprite.partInfo.CreatePosR = UnityEngine.Random.Range(0f, -particleSprite.partInfo.CreatePosR);
		}
		if (particleSprite.partInfo.LifeTime < 0f)
		{
			particleSprite.partInfo.LifeTime = UnityEngine.Random.Range(0f, -particleSprite.partInfo.LifeTime);
		}
		if (particleSprite.partInfo.InitVR < 0f)
		{
			particleSprite.partInfo.InitVR = UnityEngine.Random.Range(0f, -particleSprite.partInfo.InitVR);
		}
		if (particleSprite.partInfo.InitVD < 0f)
		{
			particleSprite.partInfo.InitVD = UnityEngine.Random.Range(0f, -particleSprite.partInfo.InitVD);
		}
		if (particleSprite.partInfo.Num < 0f)
		{
			// The integer Range excludes its upper bound, so Num -5 gives 0 to 4.
			particleSprite.partInfo.Num = UnityEngine.Random.Range(0, -(int)particleSprite.partInfo.Num);
		}
		// Spawn offset: up scaled by CreatePosR, rotated CreatePosD degrees about z; R 10 and D 90
		// give (-10, 0).
		particleSprite.partInfo.diff = Quaternion.AngleAxis(particleSprite.partInfo.CreatePosD, Vector3.forward) * (Vector3.up * particleSprite.partInfo.CreatePosR);
		particleSprite.partInfo.Num += d;
		particleSprite.partInfo.time = Time.time;
		particleSprite.partInfo.scale = particleSprite.partInfo.StartScale;
		Sprite destSpr = particleSprite.partInfo.getDestSpr();
		if (destSpr == null)
		{
			// With no target, speed InitVR points InitVD degrees from up.
			particleSprite.partInfo.V = Quaternion.AngleAxis(particleSprite.partInfo.InitVD, Vector3.forward) * (Vector3.up * particleSprite.partInfo.InitVR);
		}
		else
		{
			// With a target, aims from the origin (plus home when relative) at the target's
			// centre, then rotates by InitVD and scales by InitVR.
			Vector3 origin = new Vector3(particleSprite.partInfo.ox, particleSprite.partInfo.oy);
			if (!particleSprite.partInfo.Abs)
			{
				origin += new Vector3(((GM_MAP)this.gm).home.x, ((GM_MAP)this.gm).home.y);
			}
			Vector3 dir = new Vector3((destSpr.Info.X + destSpr.Info.Width / 2) - origin.x, (destSpr.Info.Y + destSpr.Info.Height / 2) - origin.y).normalized;
			particleSprite.partInfo.V = Quaternion.AngleAxis(particleSprite.partInfo.InitVD, Vector3.forward) * (dir * particleSprite.partInfo.InitVR);
		}
		particleSprite.partInfo.G = new Vector3(particleSprite.partInfo.GravityX, particleSprite.partInfo.GravityY, 0f);
		particleSprite.partInfo.Offset = Vector3.zero;
		this.DebugLog(particleSprite.Info.Name + " [" + particleSprite.Info.File + "]");
		particleSprite.Info.UW = sprite.Texture.width;
		particleSprite.Info.VH = sprite.Texture.height;
		particleSprite.Info.Width = sprite.Texture.width;
		particleSprite.Info.Height = sprite.Texture.height;
		// Centres the sprite on origin plus offset, adding home for relative particles; P keeps
		// the same point without home.
		spriteInfo.X = particleSprite.partInfo.ox + (int)particleSprite.partInfo.diff.x - particleSprite.Info.Width / 2 + ((!particleSprite.partInfo.Abs) ? ((int)((GM_MAP)this.gm).home.x) : 0);
		spriteInfo.Y = particleSprite.partInfo.oy + (int)particleSprite.partInfo.diff.y - particleSprite.Info.Height / 2 + ((!particleSprite.partInfo.Abs) ? ((int)((GM_MAP)this.gm).home.y) : 0);
		particleSprite.partInfo.P.x = particleSprite.partInfo.ox + (int)particleSprite.partInfo.diff.x;
		particleSprite.partInfo.P.y = particleSprite.partInfo.oy + (int)particleSprite.partInfo.diff.y;
		this.DebugLog(string.Concat(new object[]
		{
			particleSprite.Info.Name,
			" ",
			particleSprite.Info.File,
			" Generate Px= ",
			particleSprite.partInfo.P.x,
			" Py= ",
			particleSprite.partInfo.P.y,
			" scr座標  x= ",
			particleSprite.Info.X,
			", y= ",
			particleSprite.Info.Y
		}));
		// Vector2.Angle is unsigned (0 to 180), so the side test picks the vector to measure and
		// adds 180 on one side to cover the full turn.
		if (particleSprite.partInfo.Rotate > 360f && destSpr != null)
		{
			if (destSpr.Info.X < particleSprite.Info.X)
			{
				particleSprite.Info.degree = Vector2.Angle(Vector2.up, new Vector2((destSpr.Info.X + destSpr.Info.Width / 2) - (particleSprite.partInfo.P.x + ((!particleSprite.partInfo.Abs) ? ((int)((GM_MAP)this.gm).home.x) : 0)), (destSpr.Info.Y + destSpr.Info.Height / 2) - (particleSprite.partInfo.P.y + ((!particleSprite.partInfo.Abs) ? ((int)((GM_MAP)this.gm).home.y) : 0)))) + 180f;
			}
			else
			{
				particleSprite.Info.degree = Vector2.Angle(Vector2.up, new Vector2(particleSprite.partInfo.P.x + ((!particleSprite.partInfo.Abs) ? ((int)((GM_MAP)this.gm).home.x) : 0) - (destSpr.Info.X + destSpr.Info.Width / 2), particleSprite.partInfo.P.y + ((!particleSprite.partInfo.Abs) ? ((int)((GM_MAP)this.gm).home.y) : 0) - (destSpr.Info.Y + destSpr.Info.Height / 2)));
			}
		}
		// The sound plays only if the spawn rectangle overlaps the screen area.
		if (Common.OverlapRect(new Rect(0f, 0f, this.gm.gameMgr.idWidth, this.gm.gameMgr.idHeight), new Rect(particleSprite.Info.X, particleSprite.Info.Y, particleSprite.Info.Width, particleSprite.Info.Height)))
		{
			this.gm.gameMgr.PlaySe(particleSprite.partInfo.SE, false);
		}
		this.gm.gameMgr.createNewSprite(this.gm.selfMode, sprite);
		particleSprite.Info.Affiliation = this.gm.UID;
		this.parent.ChildList.Add(sprite);
		this.parent.updateChildPosition();
		this.parts.Add(particleSprite);
		// Chain heads and particles whose StartTime has not passed start hidden; calc shows them
		// and, since they were hidden and not vanished, restarts their clock.
		if (particleSprite.partInfo.Num > 1f)
		{
			particleSprite.Info.Visible = false;
		}
		if (Time.time - this.StartTime < p.StartTime)
		{
			sprite.Info.Visible = false;
		}
		this.idx++;
		if (this.idx > 9999)
		{
			this.idx = 0;
		}
	}

	public bool isExists(string name)
	{
		foreach (ParticleSprite particleSprite in this.parts)
		{
			if (particleSprite.partInfo.ID == name)
			{
				return true;
			}
		}
		return false;
	}

	public void addOffset(int x, int y)
	{
		foreach (ParticleSprite particleSprite in this.parts)
		{
			particleSprite.partInfo.Offset.x += x;
			particleSprite.partInfo.Offset.y += y;
		}
	}

	public void calc()
	{
		// Successors are queued and spawned after the loop because Generate adds to parts while it
		// is being enumerated.
		ArrayList nextInfos = new ArrayList();
		foreach (ParticleSprite particleSprite in this.parts)
		{
			if (Time.time - this.StartTime >= particleSprite.partInfo.StartTime)
			{
				if (!particleSprite.Info.Visible && !particleSprite.partInfo.bVanished)
				{
					particleSprite.partInfo.time = Time.time;
				}
				particleSprite.Info.Visible = true;
				// Linear in time and not clamped, so values keep going past the span; StartScale
				// 1, EndScale 2, SpanScale 0.5 gives 1.5 after 0.25 s and 3 after 1 s.
				float alphaRate = (Time.time - particleSprite.partInfo.time) / particleSprite.partInfo.SpanAplha;
				float scaleRate = (Time.time - particleSprite.partInfo.time) / particleSprite.partInfo.SpanScale;
				float alpha = (particleSprite.partInfo.EndAplha - particleSprite.partInfo.StartAlpha) * alphaRate + particleSprite.partInfo.StartAlpha;
				float scale = (particleSprite.partInfo.EndScale - particleSprite.partInfo.StartScale) * scaleRate + particleSprite.partInfo.StartScale;
				particleSprite.Info.Alpha = alpha;
				particleSprite.Info.Width = (int)(scale * particleSprite.Info.UW);
				particleSprite.Info.Height = (int)(scale * particleSprite.Info.VH);
				particleSprite.Info.scaleU = (float)particleSprite.Info.Width / particleSprite.Info.UW;
				particleSprite.Info.scaleV = (float)particleSprite.Info.Height / particleSprite.Info.VH;
				this.DebugLog(string.Concat(new object[]
				{
					particleSprite.Info.Name,
					" ",
					particleSprite.Info.File,
					" precalc Px= ",
					particleSprite.partInfo.P.x,
					" Py= ",
					particleSprite.partInfo.P.y,
					" scr座標  x= ",
					particleSprite.Info.X,
					", y= ",
					particleSprite.Info.Y
				}));
				Vector3 pos = particleSprite.partInfo.P;
				if (!particleSprite.partInfo.Abs)
				{
					pos += new Vector3(((GM_MAP)this.gm).home.x, ((GM_MAP)this.gm).home.y);
				}
				Sprite destSpr = particleSprite.partInfo.getDestSpr();
				// Homing needs a target and a nonzero LifeTime; DelayHoming waits until half the
				// lifetime has passed.
				if (destSpr != null && particleSprite.partInfo.LifeTime != 0f && (particleSprite.partInfo.Type != eBulletType.DelayHoming || Time.time - particleSprite.partInfo.time > particleSprite.partInfo.LifeTime / 2f))
				{
					float lifeRate = (Time.time - particleSprite.partInfo.time) / particleSprite.partInfo.LifeTime;
					// The pull toward the target's centre grows with the square of life elapsed;
					// at half life a quarter of the gap is added this frame. V is added but not
					// accumulated.
					particleSprite.partInfo.G = new Vector3((destSpr.Info.X - pos.x + destSpr.Info.Width / 2) * lifeRate * lifeRate, (destSpr.Info.Y - pos.y + destSpr.Info.Height / 2) * lifeRate * lifeRate);
					particleSprite.partInfo.P += particleSprite.partInfo.V + particleSprite.partInfo.G;
					pos = particleSprite.partInfo.P;
					if (!particleSprite.partInfo.Abs)
					{
						pos += new Vector3(((GM_MAP)this.gm).home.x, ((GM_MAP)this.gm).home.y);
					}
				}
				else
				{
					// Ballistic case: gravity accumulates into velocity on each call, so motion
					// depends on how often calc runs.
					particleSprite.partInfo.V += particleSprite.partInfo.G;
					particleSprite.partInfo.P += particleSprite.partInfo.V;
					pos = particleSprite.partInfo.P;
					if (!particleSprite.partInfo.Abs)
					{
						pos += new Vector3(((GM_MAP)this.gm).home.x, ((GM_MAP)this.gm).home.y);
					}
				}
				particleSprite.Info.X = (int)pos.x - particleSprite.Info.Width / 2;
				particleSprite.Info.Y = (int)pos.y - particleSprite.Info.Height / 2;
				// After CreateLag, a chain head queues one successor from the original settings
				// with its current Num, which Generate lowers by one; Num 3 yields particles with
				// 3, 2 and 1.
				if (particleSprite.partInfo.Num > 1f && Time.time - particleSprite.partInfo.time > particleSprite.partInfo.CreateLag && !particleSprite.partInfo.isNext())
				{
					ParticleInfo particleInfo = particleSprite.partInfo.orgPartInfo.Copy();
					particleInfo.Num = particleSprite.partInfo.Num;
					nextInfos.Add(particleInfo);
					particleSprite.partInfo.setNext(true);
				}
				Sprite destSpr2 = particleSprite.partInfo.getDestSpr();
				if (destSpr2 != null)
				{
					this.DebugLog(string.Concat(new object[]
					{
						particleSprite.Info.Name,
						" ",
						particleSprite.Info.File,
						" calc Px= ",
						particleSprite.partInfo.P.x,
						" Py= ",
						particleSprite.partInfo.P.y,
						" scr座標  x= ",
						particleSprite.Info.X,
						", y= ",
						particleSprite.Info.Y,
						" dx= ",
						destSpr2.Info.X,
						", dy= ",
						destSpr2.Info.Y
					}));
				}
				// Finished when off screen, when overlapping the target's middle half (inset a
				// quarter per side, except Laser), or after a nonzero LifeTime.
				if (this.gm.gameMgr.isOutofScreen(particleSprite.Info.X, particleSprite.Info.Y, particleSprite.Info.Width, particleSprite.Info.Height) || (destSpr2 != null && Common.OverlapRect(new Rect(destSpr2.Info.X + destSpr2.Info.Width / 4, destSpr2.Info.Y + destSpr2.Info.Height / 4, destSpr2.Info.Width - destSpr2.Info.Width / 2, destSpr2.Info.Height - destSpr2.Info.Height / 2), new Rect(particleSprite.Info.X, particleSprite.Info.Y, particleSprite.Info.Width, particleSprite.Info.Height)) && particleSprite.partInfo.Type != eBulletType.Laser) || (particleSprite.partInfo.LifeTime != 0f && Time.time - particleSprite.partInfo.time > particleSprite.partInfo.LifeTime))
				{
					// A particle still owing a successor is only hidden so it can spawn it; the
					// others are marked for deletion.
					if (particleSprite.partInfo.Num < 2f || particleSprite.partInfo.isNext())
					{
						particleSprite.bSuicide = true;
					}
					else
					{
						particleSprite.Info.Visible = false;
					}
					// bVanished blocks the clock restart done when a hidden particle is shown.
					particleSprite.partInfo.bVanished = true;
				}
				// Non-Emit, non-Laser particles with Rotate over 360 follow their direction from
				// the spawn point.
				if (particleSprite.partInfo.Type != eBulletType.Emit && particleSprite.partInfo.Type != eBulletType.Laser)
				{
					if (particleSprite.partInfo.Rotate > 360f)
					{
						Vector3 origin = new Vector3(particleSprite.partInfo.ox, particleSprite.partInfo.oy);
						origin += particleSprite.partInfo.diff;
						if (!particleSprite.partInfo.Abs)
						{
							origin += new Vector3(((GM_MAP)this.gm).home.x, ((GM_MAP)this.gm).home.y);
						}
						if (pos.x < origin.x)
						{
							particleSprite.Info.degree = Vector2.Angle(Vector2.up, new Vector2(pos.x - origin.x, pos.y - origin.y)) + 180f;
						}
						else
						{
							particleSprite.Info.degree = Vector2.Angle(Vector2.up, new Vector2(origin.x - pos.x, origin.y - pos.y));
						}
					}
				}
				else if (particleSprite.partInfo.Type != eBulletType.Laser)
				{
					// Emit particles face the target, or spin by Rotate each call when it is 360
					// or less; Laser keeps its angle.
					if (particleSprite.partInfo.Rotate > 360f)
					{
						if (destSpr2 != null)
						{
							if (particleSprite.Info.X < destSpr2.Info.X)
							{
								particleSprite.Info.degree = Vector2.Angle(Vector2.up, new Vector2(pos.x - destSpr2.Info.X, pos.y - destSpr2.Info.Y));
							}
							else
							{
								particleSprite.Info.degree = Vector2.Angle(Vector2.up, new Vector2(destSpr2.Info.X - pos.x, destSpr2.Info.Y - pos.y));
							}
						}
					}
					else
					{
						particleSprite.Info.degree += particleSprite.partInfo.Rotate;
					}
				}
			}
		}
		foreach (ParticleInfo nextInfo in nextInfos)
		{
			this.Generate(nextInfo, nextInfo.pe, -1);
		}
		// Deletes backwards so removals don't shift unvisited indices; the event is notified
		// before the sprite goes.
		for (int i = this.parts.Count - 1; i >= 0; i--)
		{
			if (((ParticleSprite)this.parts[i]).bSuicide)
			{
				this.DebugLog("DEL " + ((ParticleSprite)this.parts[i]).Info.Name + " " + ((ParticleSprite)this.parts[i]).Info.File);
				if (((ParticleSprite)this.parts[i]).partInfo.pe != null)
				{
					((ParticleSprite)this.parts[i]).partInfo.pe.doNotify(((ParticleSprite)this.parts[i]).partInfo.pe);
				}
				this.DeleteSprite((ParticleSprite)this.parts[i]);
			}
		}
	}

	/// <summary>
	/// Detaches from the parent, refreshes child positions, drops from parts and has the manager
	/// delete the sprite.
	/// </summary>
	public void DeleteSprite(ParticleSprite ps)
	{
		this.parent.ChildList.Remove(ps);
		this.parent.updateChildPosition();
		this.parts.Remove(ps);
		this.gm.gameMgr.deleteSprite(ps);
	}

	public void DeleteAllSprite()
	{
		for (int i = this.parts.Count - 1; i >= 0; i--)
		{
			this.DeleteSprite((ParticleSprite)this.parts[i]);
		}
	}

	private GameMode gm;

	public ArrayList parts = new ArrayList();

	private Sprite parent;

	private int idx;

	/// <summary>
	/// Set by setNow; zero until then.
	/// </summary>
	private float StartTime;

	public trig OnNotify;

	public int data;
}
