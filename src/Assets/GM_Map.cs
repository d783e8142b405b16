/*
 * Runs the strategy-map mode: it builds a hex map from generated terrain, places camps and units,
 * then each frame handles scrolling, cursor picking, clicks and a tick-based simulation. OnUpdate
 * calls calcStatus every SPEED+2 frames, and calcStatus advances TimeCount and uses its value
 * modulo 10, 100 and 1000 to spread unit actions, income, sight decay and computer-camp thinking
 * over ticks. All game state (cell array, unit list, camp list, status) lives in tohorategy.gi and
 * is reached through GI(), mapdata and the stat property. Cell sprites are created once for a
 * window of cols×rows slots by LoadMapSprite and are moved by updateMap from the scroll offset
 * home. CreateMap or LoadGameOperate must run (both end in PrepareStarting) before time starts,
 * because they allocate bUpdMap, the camps and the think entries that calcStatus indexes.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class GM_MAP : GameModeEx
{
	/// <summary>
	/// Toggled by Escape only while the game manager is in debug mode; OnGUI draws the debug window
	/// only while this is true.
	/// </summary>
	private bool bDebugWin;

	/// <summary>
	/// OR-ed into a cell's alpha in updateMap before that alpha becomes the terrain sprite's
	/// opacity.
	/// </summary>
	private int HIDDEN;

	private POS LineStart = new POS(-1, -1);

	/// <summary>
	/// Number of sprite columns and rows kept for the visible window, set in OnStart from the
	/// screen size: with idWidth 1024 and cellW 96, cols = 1024/96 + 4 = 14. The extra slots cover
	/// partly visible cells and the (j - 2) and (i - 1) offsets used when placing sprites.
	/// </summary>
	private int cols;

	private int rows;

	/// <summary>
	/// Scroll offset in pixels added to every sprite position; larger values move the map right and
	/// down. Keyboard, drag and setMapFocus clamp it to at most cellW horizontally and 2*cellH
	/// vertically.
	/// </summary>
	public Vector2 home;

	/// <summary>
	/// Time.time when the last cloud sprite was spawned; OnUpdate spawns another after 3 seconds.
	/// </summary>
	private float LastCloud;

	/// <summary>
	/// Delay counter for opening the system dialog: OnSysMenuClick sets 1 after requesting a
	/// screenshot, OnUpdate raises it to 2 on the next frame and opens GM_SYSDLG on the one after.
	/// The ++ after the reset leaves it at 1, and processSysDlg sets it back to 0 when the dialog
	/// returns.
	/// </summary>
	private int bTrigSysCfg;

	/// <summary>
	/// True while a unit's command panel is open (set in OnCharaClick); while set, the next map
	/// click in CharaSelecting becomes an order for currentBi, and OnUpdate stops moving the info
	/// panels around the cursor.
	/// </summary>
	public bool bRaised;

	private eComStat comStat;

	/// <summary>
	/// True while a rubber-band selection started by a long press or Shift is in progress;
	/// OnMouseMove draws the RECT sprite while it holds.
	/// </summary>
	private bool bInLongPressing;

	public MapPara MAP = new MapPara();

	/// <summary>
	/// Unit, cell and summon ID of the summon being placed; SummonMode fills it and OnSummonClick
	/// reads it.
	/// </summary>
	public SummonInfo summonInfo;

	/// <summary>
	/// Percent chance per empty cell in deployPowerSpot.
	/// </summary>
	private int thlPOWERSPOT = 5;

	/// <summary>
	/// Used by makeOptiMap both as the number of rings (1 to thlOPTIDIST - 1) and in the ring
	/// multiplier 2*thlOPTIDIST - ring.
	/// </summary>
	private int thlOPTIDIST = 4;

	/// <summary>
	/// Unit whose stats are shown in StatusPnl and that receives orders while bRaised; null when
	/// nothing is focused, which is why eraseCharaInfo and CharaSelecting test it.
	/// </summary>
	private ButaiInfo currentBi;

	/// <summary>
	/// The BUTAILIST mode used as the side panel for unit lists and command buttons; fetched in
	/// OnStart, so it is null until then.
	/// </summary>
	private GM_BUTAILIST CtrlPnl;

	/// <summary>
	/// Route finder; its map grid holds each cell's terrain resist and mapw marks cells whose
	/// terrain value is below 3, filled by CreateMap and afterLoad.
	/// </summary>
	private CharaThink chrThink;

	private ParticleSystem pSys;

	/// <summary>
	/// Most recent log lines, at most five, kept by OutputLog.
	/// </summary>
	public ArrayList outLog = new ArrayList();

	/// <summary>
	/// Units picked by rubber-band selection; while non-empty, the next map click in CharaSelecting
	/// sends all of them to that cell and then clears it.
	/// </summary>
	public ArrayList collect = new ArrayList();

	/// <summary>
	/// Cells with buildings: updateBuildCell rebuilds it from cells whose Obj is above 99, and
	/// construction code appends cells as building starts; calcStatus, OnUpdate and updateTerritory
	/// iterate it.
	/// </summary>
	public ArrayList build = new ArrayList();

	/// <summary>
	/// Maps the string key x*1000 + y of each free summon cell to its arrow sprite, so
	/// OnTerrainClick can forward a click on that cell to the arrow.
	/// </summary>
	private Hashtable checkTerrain = new Hashtable();

	/// <summary>
	/// One CampThink per camp slot, indexed by camp Index (CampNo - 1); the slot of the player's
	/// camp is also created, but calls from this class skip it.
	/// </summary>
	public CampThink[] think = new CampThink[4];

	/// <summary>
	/// Value written into a camp's sight counter for each revealed cell; updateSight and
	/// updateTerritory decrement it and hide the cell once it reaches 0.
	/// </summary>
	private byte SIGHT_EXTINCTION = 10;

	/// <summary>
	/// bMapDrag is set on button down and cleared on button up; bMapDragging is set once the cursor
	/// actually moves, which rules out long-press selection for that press.
	/// </summary>
	private bool bMapDrag;

	private bool bMapDragging;

	private Vector3 DragPos;

	/// <summary>
	/// Environment.TickCount at the current left-button press, or -1 when no press is in progress.
	/// </summary>
	private int nInLongPressing = -1;

	/// <summary>
	/// Milliseconds a press must be held before OnUpdate treats it as a long press.
	/// </summary>
	private float LONG_PRESSED = 500f;

	/// <summary>
	/// Accumulated frame time; when it passes GAME_FPS (0.0625 s, so about 16 times a second)
	/// OnUpdate redraws the map and resets it to 0.
	/// </summary>
	private float cntAnim;

	/// <summary>
	/// Construction progress added per building per 10 ticks, before the camp's ResearchRate[0]
	/// multiplier.
	/// </summary>
	private int cstBuild = 5;

	private float GAME_FPS = 0.0625f;

	/// <summary>
	/// Set to force updateMap on the next OnUpdate; OnUpdate clears it after each frame.
	/// </summary>
	private bool bUpdate;

	/// <summary>
	/// Flags for the left and right stand-image slots, so at most one image per side plays at a
	/// time; OnLSPCEnd and OnRSPCEnd clear them.
	/// </summary>
	private bool bLSPC;

	private bool bRSPC;

	/// <summary>
	/// Last hovered map cell; OnUpdate refreshes the terrain panel only when the hovered cell
	/// differs from it.
	/// </summary>
	private Vector2 Cursor = new Vector2(-1f, -1f);

	private Vector2 focus = new Vector2(-1f, -1f);

	/// <summary>
	/// Map cell where DestCursor is drawn, set by BlinkDestny.
	/// </summary>
	private Vector2 target = new Vector2(-1f, -1f);

	private string focusID = string.Empty;

	/// <summary>
	/// Pixel size of a hex cell. Even rows are drawn cellW/2 further right, which is why every
	/// position formula adds a rowShift when y % 2 == 0.
	/// </summary>
	private int cellW = 96;

	private int cellH = 54;

	private int[,] levelup = new int[3, 9]
	{
		{
			11,
			11,
			11,
			11,
			11,
			11,
			11,
			11,
			11
		},
		{
			30,
			18,
			12,
			10,
			8,
			7,
			5,
			5,
			5
		},
		{
			3,
			5,
			7,
			9,
			11,
			13,
			15,
			17,
			19
		}
	};

	/// <summary>
	/// Tint per camp, indexed by CampNo - 1, used for territory borders and unit shadows.
	/// </summary>
	private Color[] CampColor = new Color[4]
	{
		new Color(1f, 0f, 0f),
		new Color(0.6f, 0.8f, 0f),
		new Color(0.2f, 0.4f, 1f),
		new Color(0.5f, 0f, 0.5f)
	};

	/// <summary>
	/// Damage multiplier indexed by [attacker attribute, defender attribute] in ApplyDamage; for
	/// example attribute 0 against 2 gives 1.4 and against 1 gives 0.7.
	/// </summary>
	private float[,] KZoku = new float[4, 4]
	{
		{
			1f,
			0.7f,
			1.4f,
			0.8f
		},
		{
			1.4f,
			1f,
			0.7f,
			0.8f
		},
		{
			0.7f,
			1.4f,
			1f,
			0.8f
		},
		{
			1.2f,
			1.2f,
			1.2f,
			1f
		}
	};

	/// <summary>
	/// Spiral offsets around a center cell for even rows: index 0 is the center, then rings of 6,
	/// 12 and 18 cells (1+6+12+18 = 37). dodd holds the same rings for odd rows, and deployChara,
	/// InstallAltar and SearchEnableToEnter pick the table by y % 2.
	/// </summary>
	private Vector2[] deven = new Vector2[37]
	{
		new Vector2(0f, 0f),
		new Vector2(0f, -1f),
		new Vector2(1f, -1f),
		new Vector2(1f, 0f),
		new Vector2(1f, 1f),
		new Vector2(0f, 1f),
		new Vector2(-1f, 0f),
		new Vector2(-1f, -2f),
		new Vector2(0f, -2f),
		new Vector2(1f, -2f),
		new Vector2(2f, -1f),
		new Vector2(2f, 0f),
		new Vector2(2f, 1f),
		new Vector2(1f, 2f),
		new Vector2(0f, 2f),
		new Vector2(-1f, 2f),
		new Vector2(-1f, 1f),
		new Vector2(-2f, 0f),
		new Vector2(-1f, -1f),
		new Vector2(-1f, -3f),
		new Vector2(0f, -3f),
		new Vector2(1f, -3f),
		new Vector2(2f, -3f),
		new Vector2(2f, -2f),
		new Vector2(3f, -1f),
		new Vector2(3f, 0f),
		new Vector2(3f, 1f),
		new Vector2(2f, 2f),
		new Vector2(2f, 3f),
		new Vector2(1f, 3f),
		new Vector2(0f, 3f),
		new Vector2(-1f, 3f),
		new Vector2(-2f, 2f),
		new Vector2(-2f, 1f),
		new Vector2(-3f, 0f),
		new Vector2(-2f, -1f),
		new Vector2(-2f, -2f)
	};

	private Vector2[] dodd = new Vector2[37]
	{
		new Vector2(0f, 0f),
		new Vector2(-1f, -1f),
		new Vector2(0f, -1f),
		new Vector2(1f, 0f),
		new Vector2(0f, 1f),
		new Vector2(-1f, 1f),
		new Vector2(-1f, 0f),
		new Vector2(-1f, -2f),
		new Vector2(0f, -2f),
		new Vector2(1f, -2f),
		new Vector2(1f, -1f),
		new Vector2(2f, 0f),
		new Vector2(1f, 1f),
		new Vector2(1f, 2f),
		new Vector2(0f, 2f),
		new Vector2(-1f, 2f),
		new Vector2(-2f, 1f),
		new Vector2(-2f, 0f),
		new Vector2(-2f, -1f),
		new Vector2(-2f, -3f),
		new Vector2(-1f, -3f),
		new Vector2(0f, -3f),
		new Vector2(1f, -3f),
		new Vector2(2f, -2f),
		new Vector2(2f, -1f),
		new Vector2(3f, 0f),
		new Vector2(2f, 1f),
		new Vector2(2f, 2f),
		new Vector2(1f, 3f),
		new Vector2(0f, 3f),
		new Vector2(-1f, 3f),
		new Vector2(-2f, 3f),
		new Vector2(-2f, 2f),
		new Vector2(-3f, 1f),
		new Vector2(-3f, 0f),
		new Vector2(-3f, -1f),
		new Vector2(-2f, -2f)
	};

	/// <summary>
	/// Per-cell weight built by makeOptiMap; it starts at 1 and is multiplied up near power spots.
	/// </summary>
	public int[,] OptMap;

	/// <summary>
	/// Dirty flag per 5×5 block of cells, set when units move or buildings finish; calcStatus runs
	/// area thinking for flagged blocks every 100 ticks and then clears them.
	/// </summary>
	public bool[,] bUpdMap;

	public GM_MAP()
	{
		// OptMap is sized from MAP's initial dimensions here; CreateMap and afterLoad allocate it
		// again once the real size is known.
		base.UID = 6f;
		OptMap = new int[MAP.MapWidth, MAP.MapHeight];
		chrThink = new CharaThink();
		pSys = new ParticleSystem(this);
	}

	private CellInfo mapdata(int x, int y)
	{
		// Row-major lookup (index x + y*MapWidth) with no bounds check; callers must pass in-map
		// coordinates.
		return tohorategy.gi.map[x + y * MAP.MapWidth];
	}

	private GameInfo GI()
	{
		return tohorategy.gi;
	}

	private bool isStory()
	{
		return GI().gameMode == 1;
	}

	/// <summary>
	/// Starts the BGM, sizes the sprite window, builds the upgrade lists and wires the panel and
	/// toolbar. Setting stat to AdvMapEnter makes the first OnUpdate run the map-enter script
	/// through CheckAdvTrigger. When a saved game is being loaded, LoadGameOperate rebuilds the map
	/// from the loaded data instead.
	/// </summary>
	public override void OnStart()
	{
		base.OnStart();
		base.gameMgr.bgmInfo.bgmname = "TOHO_BGM101";
		base.gameMgr.bgmInfo.inTime = 0f;
		base.gameMgr.bgmInfo.outTime = 0f;
		base.gameMgr.PlayBgm();
		cntAnim = 0f;
		cols = base.gameMgr.idWidth / cellW + 4;
		rows = base.gameMgr.idHeight / cellH + 2;
		preProcessBuildInfo();
		preProcessCharaInfo();
		LoadBuild();
		CtrlPnl = (GM_BUTAILIST)base.gameMgr.GetMode(eGAMEMODE.BUTAILIST);
		CtrlPnl.setCaption(getLang(eLangTxt.キャラリスト));
		setEventTrigger();
		getSpr("ScrollArrow").OnLButtonDown = OnScrollArrowButtonDown;
		stat = eGameStatus.AdvMapEnter;
		if (base.gameMgr.LoadGame)
		{
			LoadGameOperate();
		}
	}

	/// <summary>
	/// Per-frame driver: input toggles, scripted triggers, throttled simulation, keyboard scroll,
	/// cursor picking, speed wheel, panel dodging, death fades, redraw, effects and long-press
	/// handling, in that order.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (Input.GetKeyUp(KeyCode.Escape) && base.gameMgr.isDebugMode())
		{
			bDebugWin = !bDebugWin;
		}
		if (Input.GetMouseButtonUp(0) && bMapDrag)
		{
			bMapDrag = false;
		}
		if (bTrigSysCfg > 0)
		{
			if (bTrigSysCfg > 1)
			{
				bTrigSysCfg = 0;
				OverlapMode(eGAMEMODE.GM_SYSDLG);
			}
			bTrigSysCfg++;
		}
		CheckAdvTrigger();
		bool redraw = false;
		// Simulation speed: calcStatus runs once every SPEED+2 frames, so SPEED 0 runs it every
		// 2nd frame and SPEED 10 every 12th. WaitCount counts frames, while TimeCount counts
		// simulation ticks.
		if (GI().WaitCount % (base.gameMgr.sysInfo.SPEED + 2) == 0)
		{
			calcStatus();
		}
		GI().WaitCount++;
		cntAnim += Time.deltaTime;
		if (cntAnim > GAME_FPS)
		{
			cntAnim = 0f;
			redraw = true;
		}
		int scrollStep = 32;
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			scrollStep = 128;
		}
		// Left scroll raises home.x, moving the map content right; home.x is capped at cellW so no
		// more than one cell of empty margin shows.
		if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
		{
			home.x += scrollStep;
			if (home.x > cellW)
			{
				home.x = cellW;
			}
			redraw = true;
		}
		if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
		{
			home.x -= scrollStep;
			// Right limit: with cols 14 and MapWidth 50, home.x may not go below (14 - 50 - 1)*96
			// - 48 + 6 = -3594, which keeps the last column on screen.
			if ((cols - MAP.MapWidth - 1) * cellW - cellW / 2 + 6 > home.x)
			{
				home.x = (cols - MAP.MapWidth - 1) * cellW - cellW / 2 + 6;
			}
			redraw = true;
		}
		if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
		{
			home.y += scrollStep;
			if (home.y > cellH * 2)
			{
				home.y = cellH * 2;
			}
			redraw = true;
		}
		if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.X))
		{
			home.y -= scrollStep;
			// Bottom limit by the same idea: home.y may not drop below (rows - MapHeight -
			// 1)*cellH.
			if ((rows - MAP.MapHeight - 1) * cellH > home.y)
			{
				home.y = (rows - MAP.MapHeight - 1) * cellH;
			}
			redraw = true;
		}
		if (Input.GetMouseButtonDown(2))
		{
			OnTimeClick(null);
		}
		// Inverts the sprite placement to find the map cell under the cursor: screen pixels are
		// scaled back by rateW and rateH, home is subtracted, and the (-2, -1) cell offsets are
		// added back. Example with cellW 96: cursor x 500, home.x -960, odd row gives mapX = 500 +
		// 960 + 192 = 1652 and cell x = 1652/96 = 17.
		Vector2 cursorCell = default(Vector2);
		int mapX = (int)(base.gameMgr.nowCursor.x / base.gameMgr.rateW) - (int)home.x + cellW * 2;
		int mapY = (int)(base.gameMgr.nowCursor.y / base.gameMgr.rateH) - (int)home.y + cellH;
		cursorCell.y = mapY / cellH;
		int rowShift = 0;
		// Even rows are drawn half a cell to the right, so that shift is removed before dividing
		// by cellW; the parity test uses the row just computed.
		if (cursorCell.y % 2f == 0f)
		{
			rowShift = cellW / 2;
		}
		cursorCell.x = (mapX - rowShift) / cellW;
		setCursorFocus(cursorCell);
		// The terrain panel is rebuilt only when the hovered cell changes and this mode is on top,
		// not every frame.
		if (cursorCell != Cursor && base.gameMgr.CurrentMode == this)
		{
			DispTerrInfo((int)cursorCell.x, (int)cursorCell.y);
			Cursor = cursorCell;
		}
		base.gameMgr.AddtionalMsg = mapX + "," + mapY + " / " + (int)home.x + "," + (int)home.y;
		// Wheel up lowers SPEED (more frequent simulation) and wheel down raises it, kept within 0
		// to 10; each change is saved at once through SysSaveData.
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel > 0f && 0 < base.gameMgr.sysInfo.SPEED)
		{
			base.gameMgr.sysInfo.SPEED--;
			tohorategy.SysSaveData();
		}
		else if (wheel < 0f && base.gameMgr.sysInfo.SPEED < 10)
		{
			base.gameMgr.sysInfo.SPEED++;
			tohorategy.SysSaveData();
		}
		// While no command panel is raised, StatusPnl and TerrPnl jump away from the cursor: the
		// status panel flips between x = 12 and the right edge, and the terrain panel moves beside
		// or below it.
		if (!bRaised)
		{
			int cursorX = (int)(base.gameMgr.nowCursor.x / base.gameMgr.rateW);
			int cursorY = (int)(base.gameMgr.nowCursor.y / base.gameMgr.rateH);
			Sprite statusPnl = getSpr("StatusPnl");
			if (statusPnl.Info.Visible)
			{
				DispCharaInfo(currentBi);
			}
			if (statusPnl.Info.Visible && Common.PointInRect(cursorX, cursorY, new Rect(statusPnl.Info.X, statusPnl.Info.Y, statusPnl.Info.Width, statusPnl.Info.Height)))
			{
				if (statusPnl.Info.X < 100)
				{
					statusPnl.Info.X = base.gameMgr.idWidth - statusPnl.Info.Width - 12;
				}
				else
				{
					statusPnl.Info.X = 12;
				}
				statusPnl.updateChildPosition();
			}
			Sprite terrPnl = getSpr("TerrPnl");
			if (terrPnl.Info.Visible && Common.PointInRect(cursorX, cursorY, new Rect(terrPnl.Info.X, terrPnl.Info.Y, terrPnl.Info.Width, terrPnl.Info.Height)))
			{
				if (terrPnl.Info.X > 12)
				{
					terrPnl.Info.X = base.gameMgr.idWidth - statusPnl.Info.Width - 24 - terrPnl.Info.Width;
					terrPnl.Info.Y = statusPnl.Info.Y + statusPnl.Info.Height + 8;
				}
				else
				{
					terrPnl.Info.X = base.gameMgr.idWidth - statusPnl.Info.Width - 24 - terrPnl.Info.Width;
					terrPnl.Info.Y = 76;
				}
				terrPnl.updateChildPosition();
			}
		}
		// Death fades advance every frame, independently of the simulation speed.
		CheckDead();
		// updateMap redraws at the animation rate or when forced; summon arrows are placed again
		// afterwards because they are positioned from home.
		if (redraw || bUpdate)
		{
			updateMap();
			if ((stat & eGameStatus.Summoning) == eGameStatus.Summoning)
			{
				SummonMode(summonInfo.butai, summonInfo.summonID, false);
			}
		}
		bUpdate = false;
		updateScore();
		// Every 5 frames each finished but damaged building (HP below its table HP and
		// construction complete) emits particle 52 at its cell.
		if (GI().WaitCount % 5 == 0)
		{
			foreach (CellInfo item in build)
			{
				BuildInfo buildInfo = BuildData(item.Obj + 13);
				if (item.HP < buildInfo.HP && item.UnderC == item.UnderCMax)
				{
					Vector2 pos = chgMAPXY2XY(item.X, item.Y);
					CreateParticle(52, (int)pos.x + cellW / 2, (int)pos.y + cellH / 2, null);
				}
			}
		}
		// Every 3 seconds a cloud sprite is spawned at x -256 at a random map height, with an end
		// x of the map's pixel width.
		if (Time.time - LastCloud > 3f)
		{
			LastCloud = Time.time;
			Sprite mapSpr = getSpr("Map");
			int cloudY = UnityEngine.Random.Range(0, MAP.MapHeight * cellH);
			Sprite cloud = base.gameMgr.CreateDynamicSprite(mapSpr, -256, cloudY, 20000, MAP.MapWidth * cellW, cloudY, "cloud", 256, 256, UnityEngine.Random.Range(0, 4), 2, MAP.MapHeight * cellH * 2);
		}
		base.gameMgr.calcDynamicSprite(getSpr("Map"), (int)home.x, (int)home.y);
		pSys.calc();
		// Applies only while the button is held and the map has not been dragged. After
		// LONG_PRESSED ms, or while left Shift is held, a raised panel turns the press into an
		// order at the hovered cell; otherwise rubber-band selection starts once, clearing collect
		// and every unit's Checked flag.
		if (!(bMapDragging || !bMapDrag))
		{
			if ((nInLongPressing >= 0 && Environment.TickCount - nInLongPressing > LONG_PRESSED) || Input.GetKey(KeyCode.LeftShift))
			{
				if (bRaised)
				{
					bInLongPressing = true;
					CharaSelecting((int)cursorCell.x, (int)cursorCell.y);
				}
				else if (!bInLongPressing)
				{
					base.gameMgr.PlaySe("se009");
					bInLongPressing = true;
					collect = new ArrayList();
					foreach (ButaiInfo butai in GI().butai)
					{
						butai.Checked = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Fades dying units out over several frames: ApplyDamage starts DeadCount at 0.2, each frame
	/// adds 0.2 and sets alpha to 1 - DeadCount (0.6, 0.4, 0.2, 0), and once DeadCount reaches 1
	/// the unit dies and game-over and win checks run. A DYING unit whose DeadCount is exactly 0 is
	/// left untouched here.
	/// </summary>
	private void CheckDead()
	{
		foreach (ButaiInfo item in GI().butai)
		{
			if (item.STAT != eSTAT.DEAD && (item.STAT & eSTAT.DYING) == eSTAT.DYING)
			{
				Sprite spr = getSpr(item.ID);
				if (item.DeadCount > 0f && item.DeadCount < 1f)
				{
					item.DeadCount += 0.2f;
					if (spr.Info.Alpha > 0f)
					{
						spr.Info.Alpha = 1f - item.DeadCount;
					}
				}
				else if (item.DeadCount >= 1f)
				{
					item.Die();
					DebugLog("[Die] " + item.ID + " " + item.STAT);
					checkGameOver();
					CheckWinningCondition();
				}
			}
		}
	}

	/// <summary>
	/// Dispatches on which overlapped mode just returned. GM_ADV values above 99 come from the
	/// save/load screen; a finished GM_LABEL chains to the result dialog, whose return then reaches
	/// processLabel.
	/// </summary>
	public override void OnModeReturned(object obj)
	{
		base.OnModeReturned(obj);
		DebugLog("from " + base.gameMgr.returnValue.From);
		switch (base.gameMgr.returnValue.From)
		{
		case eGAMEMODE.GM_SYSDLG:
			processSysDlg(base.gameMgr.returnValue.Value);
			break;
		case eGAMEMODE.GM_YESNODLG:
			processYesNoDlg(base.gameMgr.returnValue.Value);
			break;
		case eGAMEMODE.GM_ADV:
			if (base.gameMgr.returnValue.Value > 99)
			{
				processSaveLoadDlg(base.gameMgr.returnValue.Value);
				break;
			}
			processAdv(base.gameMgr.returnValue.Value);
			break;
		case eGAMEMODE.GM_LABEL:
			OverlapMode(eGAMEMODE.GM_ResultInfoDLG);
			((GM_ResultInfoDLG)base.gameMgr.CurrentMode).setMap(this);
			break;
		case eGAMEMODE.GM_ResultInfoDLG:
			processLabel(base.gameMgr.returnValue.Value);
			break;
		case eGAMEMODE.GM_SAVELOAD:
			processSaveLoadDlg(base.gameMgr.returnValue.Value);
			break;
		}
	}

	/// <summary>
	/// Notify callback set on attack projectiles: when the projectile particle ends, the hit
	/// particle stored in p1 (50 or 51, chosen in calcStatus) is spawned at the target's current
	/// cell.
	/// </summary>
	public void OnBulletParticleEnd(object obj)
	{
		stParticleEvent bulletEvent = (stParticleEvent)obj;
		stParticleEvent hitEvent = new stParticleEvent();
		hitEvent.setOnNotify(null);
		Vector2 pos = chgMAPXY2XY(bulletEvent.subBi.X, bulletEvent.subBi.Y);
		CreateParticle(bulletEvent.p1, (int)pos.x + cellW / 2, (int)pos.y + cellH / 2, hitEvent);
	}

	/// <summary>
	/// One-shot scripted transitions. AdvMapEnter runs the map-enter script in story mode and then
	/// stops time in every mode. AdvWin runs the win script in story mode and moves to
	/// WinningLabel; outside story mode there is no script to return, so processAdv(0) shows the
	/// win label at once.
	/// </summary>
	public void CheckAdvTrigger()
	{
		switch (GI().stat)
		{
		case eGameStatus.AdvMapEnter:
			if (isStory())
			{
				eraseCharaInfo();
				eraseTerrInfo();
				setFlags(eTrigger.TRIG_MapEnter);
				OverlapMode(eGAMEMODE.GM_ADV);
				((GM_ADV)base.gameMgr.CurrentMode).SetScrCtrl(base.gameMgr.scrCtrl);
				((GM_ADV)base.gameMgr.CurrentMode).JumpLabel(eTrigger.TRIG_MapEnter.ToString());
			}
			tohorategy.gi.stat = eGameStatus.TimeStopped;
			break;
		case eGameStatus.AdvWin:
			if (isStory())
			{
				eraseCharaInfo();
				eraseTerrInfo();
				setFlags(eTrigger.TRIG_Win);
				OverlapMode(eGAMEMODE.GM_ADV);
				((GM_ADV)base.gameMgr.CurrentMode).SetScrCtrl(base.gameMgr.scrCtrl);
				((GM_ADV)base.gameMgr.CurrentMode).JumpLabel(eTrigger.TRIG_Win.ToString());
			}
			tohorategy.gi.stat = eGameStatus.WinningLabel;
			if (!isStory())
			{
				processAdv(0);
			}
			break;
		}
	}

	/// <summary>
	/// One simulation tick: returns true if any unit stepped to a new cell. It does nothing while
	/// time is stopped. TimeCount is incremented only at the end, so every modulo test in here sees
	/// the value from before this tick.
	/// </summary>
	public bool calcStatus()
	{
		bool result = false;
		if (stat != eGameStatus.TimeGoes)
		{
			return false;
		}
		// Income (calcBOP) and sight decay run every 10 ticks.
		if (GI().TimeCount % 10 == 0)
		{
			calcBOP();
			updateSight();
		}
		// Computer camps plan strategy on ticks where TimeCount % 1000 == 1 and check emergencies
		// every 100 ticks; the player's camp (index PlayerID - 1) is skipped.
		if (GI().TimeCount % 1000 == 1)
		{
			foreach (CampInfo camp in GI().camp)
			{
				if (camp.Index != GI().PlayerID - 1)
				{
					think[camp.Index].StrategicThink();
				}
			}
		}
		if (GI().TimeCount % 100 == 0)
		{
			foreach (CampInfo camp in GI().camp)
			{
				if (camp.Index != GI().PlayerID - 1)
				{
					think[camp.Index].CheckEmergency();
				}
			}
		}
		// Units are spread over ticks: a unit at list index idx is handled only when TimeCount %
		// 10 == idx % 10, so each unit acts once per 10 ticks (index 13 acts on ticks 3, 13, 23,
		// …). Walking the list backwards keeps indices valid if the list shrinks during the loop.
		for (int idx = GI().butai.Count - 1; idx >= 0; idx--)
		{
			if (GI().TimeCount % 10 != idx % 10)
			{
				continue;
			}
			ButaiInfo butaiInfo = (ButaiInfo)GI().butai[idx];
			butaiInfo.calc();
			CampInfo campInfo = (CampInfo)GI().camp[butaiInfo.CampNo - 1];
			CellInfo cellInfo = tohorategy.gi.map[butaiInfo.X + butaiInfo.Y * MAP.MapWidth];
			// calc() still runs for dying units, but they take no further action.
			if (butaiInfo.STAT != eSTAT.DEAD && (butaiInfo.STAT & eSTAT.DYING) == eSTAT.DYING)
			{
				continue;
			}
			if (butaiInfo.CampNo == GI().PlayerID)
			{
				RevealByChara(butaiInfo);
			}
			// Acting costs ten times the resist of the unit's own cell; the unit acts only when
			// its ActAmount exceeds that cost.
			int actCost = getTerrainResist(butaiInfo.X, butaiInfo.Y) * 10;
			if (butaiInfo.ActAmount > actCost)
			{
				bool acted = false;
				butaiInfo.ActAmount -= actCost;
				// searchIntercepting returns the first attack slot (0, 1, 2) with a target in
				// range; its MP cost must be affordable or the unit does nothing this tick.
				stPreBattle preBattle = searchIntercepting(butaiInfo);
				if (preBattle.bi.isExist())
				{
					int mpCost = butaiInfo.Consumption(preBattle.AtkOpt);
					if (mpCost <= butaiInfo.MP)
					{
						eATTRIB atrb = preBattle.bi.getAtrb();
						if (butaiInfo.CampNo != preBattle.bi.CampNo)
						{
							int damage = ApplyDamage(butaiInfo, preBattle.AtkOpt, preBattle.bi);
							int effectNo = butaiInfo.getEffectNo(preBattle.AtkOpt);
							Vector2 pos = chgMAPXY2XY(butaiInfo.X, butaiInfo.Y);
							stParticleEvent bulletEvent = new stParticleEvent();
							bulletEvent.setOnNotify(OnBulletParticleEnd);
							bulletEvent.subBi = preBattle.bi;
							// Hit effect: particle 51 when the damage is at least a tenth of the
							// target's max HP, otherwise 50; with max HP 200 the threshold is 20.
							bulletEvent.p1 = ((damage >= preBattle.bi.getMaxHP() / 10) ? 51 : 50);
							CreateParticle(effectNo, (int)pos.x + cellW / 2, (int)pos.y + cellH / 2, bulletEvent, getSpr(bulletEvent.subBi.ID));
							acted = true;
							// Spell-card attacks (slot 1 or 2) involving the player's camp show
							// the card's stand image, on the left (x 256) for the player's
							// attacker and on the right (x 768) otherwise.
							if (preBattle.AtkOpt != 0 && (butaiInfo.CampNo == GI().PlayerID || preBattle.bi.CampNo == GI().PlayerID))
							{
								string spcID = butaiInfo.getSpcID(preBattle.AtkOpt);
								if (spcID != null)
								{
									partInfo(99)[0].File = "spc/" + spcID;
									int standX = (butaiInfo.CampNo == GI().PlayerID) ? 256 : 768;
									CreateStandParticle(99, standX, 576);
								}
							}
						}
						else if (preBattle.bi.HP < preBattle.bi.getMaxHP() && butaiInfo.Atk(preBattle.AtkOpt) < 0)
						{
							preBattle.bi.HP -= butaiInfo.Atk(preBattle.AtkOpt);
							if (preBattle.bi.HP > preBattle.bi.getMaxHP())
							{
								preBattle.bi.HP = preBattle.bi.getMaxHP();
							}
							acted = true;
							Vector2 pos = chgMAPXY2XY(preBattle.bi.X, preBattle.bi.Y);
							CreateParticle(98, (int)pos.x + cellW / 2, (int)pos.y + cellH / 2, null);
						}
					}
				}
				else if (isEnemyAltar(butaiInfo))
				{
					int hexRange = getHexRange(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY);
					if (hexRange <= butaiInfo.AtkRange(0) && butaiInfo.Atk2Build(0) > 0)
					{
						CellInfo altar = GI().map[butaiInfo.DX + butaiInfo.DY * MAP.MapWidth];
						altar.HP -= butaiInfo.Atk2Build(0);
						Vector2 pos = chgMAPXY2XY(altar.X, altar.Y);
						stParticleEvent hitEvent = new stParticleEvent();
						hitEvent.setOnNotify(null);
						hitEvent.p1 = 50;
						// The building sprite is named by window slot rather than map cell, so the
						// cell is shifted by the scroll in whole cells before building the name,
						// as in LoadMapSprite.
						int homeCol = (int)home.x / cellW;
						int homeRow = (int)home.y / cellH;
						int buildSprNo = altar.X + homeCol + (altar.Y + homeRow) * MAP.MapWidth;
						DebugLog("建物攻撃");
						CreateParticle(butaiInfo.getEffectNo(preBattle.AtkOpt), (int)pos.x + cellW / 2, (int)pos.y + cellH / 2, hitEvent, getSpr("Build" + buildSprNo));
						acted = true;
						if (butaiInfo.CampNo == GI().PlayerID)
						{
							string msg = getLang(eLID.Cmp, ((CampInfo)GI().camp[altar.Ocp - 1]).nID) + "(" + altar.X + "," + altar.Y + ")" + getLang(eLID.Txt, 152);
							OutputLog(msg);
						}
						else if (altar.Ocp == GI().PlayerID)
						{
							string msg = getLang(eLID.Cmp, ((CampInfo)GI().camp[GI().PlayerID - 1]).nID) + "(" + altar.X + "," + altar.Y + ")" + getLang(eLID.Txt, 153);
							OutputLog(msg);
						}
						// A destroyed capital kills its camp: the camp is marked not alive and
						// every unit of that camp starts dying. Any destroyed building is then
						// removed from build, its object cleared, and territory recomputed.
						if (altar.HP <= 0)
						{
							altar.HP = 0;
							if (altar.getCapital() >= 0)
							{
								for (int i = 0; i < GI().camp.Count; i++)
								{
									if (((CampInfo)GI().camp[i]).nID == altar.getCapital())
									{
										((CampInfo)GI().camp[i]).alive = false;
										foreach (ButaiInfo item in GI().butai)
										{
											if (item.CampNo - 1 == i)
											{
												item.STAT = eSTAT.DYING;
												item.DeadCount = 0.2f;
											}
										}
										break;
									}
								}
								CheckWinningCondition();
							}
							build.Remove(altar);
							altar.Obj = 0;
							updateTerritory();
							updateTerritoryCell();
						}
					}
				}
				// A unit that neither attacked nor healed regenerates from the building it stands
				// on: HHP heals directly, while HMP refills MP only if the camp has at least HMP
				// in each of TUE, WED, THI, FRI and SAT, and takes HMP from each of them.
				if (!acted)
				{
					BuildInfo instInfo = getInstInfo(butaiInfo.X, butaiInfo.Y);
					if (instInfo.HHP > 0)
					{
						butaiInfo.HP += instInfo.HHP;
						if (butaiInfo.HP > butaiInfo.getMaxHP())
						{
							butaiInfo.HP = butaiInfo.getMaxHP();
						}
					}
					if (instInfo.HMP > 0 && campInfo.SAT >= instInfo.HMP && campInfo.TUE >= instInfo.HMP && campInfo.WED >= instInfo.HMP && campInfo.THI >= instInfo.HMP && campInfo.FRI >= instInfo.HMP)
					{
						butaiInfo.MP += instInfo.HMP;
						campInfo.SAT -= instInfo.HMP;
						campInfo.TUE -= instInfo.HMP;
						campInfo.WED -= instInfo.HMP;
						campInfo.THI -= instInfo.HMP;
						campInfo.FRI -= instInfo.HMP;
						if (butaiInfo.MP > butaiInfo.getMaxMP())
						{
							butaiInfo.MP = butaiInfo.getMaxMP();
						}
					}
				}
			}
			if (butaiInfo.isEnableMove())
			{
				// A chasing unit re-routes whenever its target has moved off the stored
				// destination. When no route exists, computer units switch to "#BREAKWALL" and
				// rethink; player units stop where they are and log a message.
				if (butaiInfo.isChasing())
				{
					ButaiInfo chased = getButaiInfo(butaiInfo.Dest);
					if (chased.isExist() && (chased.X != butaiInfo.DX || chased.Y != butaiInfo.DY))
					{
						butaiInfo.DX = chased.X;
						butaiInfo.DY = chased.Y;
						butaiInfo.route = chrThink.ThinkRoute(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY, butaiInfo.isFlying(), butaiInfo.isWater(), setCollisionMap);
						if (butaiInfo.route.Count == 0)
						{
							if (butaiInfo.CampNo != GI().PlayerID)
							{
								butaiInfo.Dest = "#BREAKWALL";
								int tickCount = Environment.TickCount;
								think[butaiInfo.CampNo - 1].IndvisualThink(butaiInfo);
								DebugLog("IndvisualThink Interval = " + (Environment.TickCount - tickCount));
								butaiInfo.route = chrThink.ThinkRoute(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY, butaiInfo.isFlying(), butaiInfo.isWater(), setCollisionMap);
							}
							else
							{
								butaiInfo.DX = butaiInfo.X;
								butaiInfo.DY = butaiInfo.Y;
								butaiInfo.Dest = "#NONE";
								OutputLog(butaiInfo.CallSign + getLang(eLangTxt.TXT184));
							}
						}
					}
				}
				if (butaiInfo.route.Count > 0)
				{
					Pair pair = (Pair)butaiInfo.route[0];
					// Step cost is the next cell's resist; non-water units pay ten times on cells
					// mapw marks (terrain below 3), so resist 2 costs 20. Flying units pay 1
					// unless the cell's resist is negative.
					int moveCost = getTerrainResist(pair.x, pair.y) * 1;
					if (!butaiInfo.isWater() && chrThink.mapw[pair.x, pair.y])
					{
						moveCost *= 10;
					}
					if (moveCost >= 0 && butaiInfo.isFlying())
					{
						moveCost = 1;
					}
					// getButaiInfo returns the unit itself when it is the highest unit on that
					// cell, so it is replaced by a blank; Z < 0 is how a blank 'no unit' result
					// shows throughout this code.
					ButaiInfo occupant = getButaiInfo(pair.x, pair.y);
					if (butaiInfo == occupant)
					{
						occupant = new ButaiInfo();
					}
					// The step happens only when MoveAmount exceeds the cost and the next cell is
					// free. On success the route head is consumed, the unit's 5×5 block is marked
					// dirty and its sight applied.
					if (butaiInfo.MoveAmount > moveCost)
					{
						if (occupant.Z < 0)
						{
							butaiInfo.MoveAmount -= moveCost;
							butaiInfo.X = pair.x;
							butaiInfo.Y = pair.y;
							butaiInfo.route.RemoveAt(0);
							result = true;
							if (butaiInfo == currentBi && CtrlPnl.stat != eBUTAILIST_STAT.ButaiList)
							{
								UpdateButaiList(butaiInfo);
							}
							if (butaiInfo.CampNo == GI().PlayerID && getSpr(butaiInfo.ID).Info.Visible)
							{
								if (butaiInfo.isFlying())
								{
									base.gameMgr.PlaySe("se087");
								}
								else
								{
									base.gameMgr.PlaySe("se086");
								}
							}
							bUpdMap[butaiInfo.X / 5, butaiInfo.Y / 5] = true;
							RevealByChara(butaiInfo);
						}
						else
						{
							if (butaiInfo.CampNo != GI().PlayerID)
							{
								butaiInfo.Dest = "#NONE";
								think[butaiInfo.CampNo - 1].AreaThinkForThisButai(butaiInfo);
							}
							if (getHexRange(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY) < 2)
							{
								butaiInfo.route.Clear();
								if (butaiInfo.CampNo != GI().PlayerID)
								{
									think[butaiInfo.CampNo - 1].IndvisualThink(butaiInfo);
								}
								bUpdMap[butaiInfo.X / 5, butaiInfo.Y / 5] = true;
								DebugLog(butaiInfo.CallSign + " RouteBatting " + butaiInfo.X + "," + butaiInfo.Y + " > " + butaiInfo.DX + "," + butaiInfo.DY);
								butaiInfo.route = chrThink.ThinkRoute(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY, butaiInfo.isFlying(), butaiInfo.isWater(), setCollisionMap);
								if (butaiInfo.route.Count == 0)
								{
									if (butaiInfo.CampNo != GI().PlayerID)
									{
										butaiInfo.Dest = "#BREAKWALL";
										int tickCount = Environment.TickCount;
										think[butaiInfo.CampNo - 1].IndvisualThink(butaiInfo);
										butaiInfo.route = chrThink.ThinkRoute(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY, butaiInfo.isFlying(), butaiInfo.isWater(), setCollisionMap);
									}
									else
									{
										butaiInfo.DX = butaiInfo.X;
										butaiInfo.DY = butaiInfo.Y;
										butaiInfo.Dest = "#NONE";
										OutputLog(butaiInfo.CallSign + getLang(eLangTxt.TXT184));
									}
								}
							}
						}
					}
				}
				else
				{
					if (butaiInfo.CampNo != GI().PlayerID && butaiInfo.Dest.IndexOf("RETURN") != 0)
					{
						butaiInfo.Dest = "#NONE";
						int tickCount = Environment.TickCount;
						think[butaiInfo.CampNo - 1].AreaThinkForThisButai(butaiInfo);
						think[butaiInfo.CampNo - 1].IndvisualThink(butaiInfo);
					}
					DebugLog(butaiInfo.CallSign + " ThinkRoute " + butaiInfo.X + "," + butaiInfo.Y + " > " + butaiInfo.DX + "," + butaiInfo.DY);
					butaiInfo.route = chrThink.ThinkRoute(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY, butaiInfo.isFlying(), butaiInfo.isWater(), setCollisionMap);
					if (butaiInfo.route.Count == 0)
					{
						if (butaiInfo.CampNo != GI().PlayerID)
						{
							butaiInfo.Dest = "#BREAKWALL";
							int tickCount = Environment.TickCount;
							think[butaiInfo.CampNo - 1].IndvisualThink(butaiInfo);
							butaiInfo.route = chrThink.ThinkRoute(butaiInfo.X, butaiInfo.Y, butaiInfo.DX, butaiInfo.DY, butaiInfo.isFlying(), butaiInfo.isWater(), setCollisionMap);
						}
						else
						{
							butaiInfo.DX = butaiInfo.X;
							butaiInfo.DY = butaiInfo.Y;
							butaiInfo.Dest = "#NONE";
							OutputLog(butaiInfo.CallSign + getLang(eLangTxt.TXT184));
						}
					}
				}
			}
			else
			{
				// An idle unit carrying command bits finishes its order here. A leftover object
				// 158 on its cell is removed, and a pending build starts only when the cell has no
				// object (table entry 119 is used for empty cells) and the camp can afford it. The
				// BUILDING bit is cleared in every case.
				if (butaiInfo.isIdle() && (butaiInfo.STAT & eSTAT.COMMASK) != 0)
				{
					butaiInfo.eraseDestiny();
					int buildNo = 119;
					if (cellInfo.Obj == 158)
					{
						cellInfo.Obj = 0;
						build.Remove(cellInfo);
					}
					if (cellInfo.Obj != 0)
					{
						buildNo = cellInfo.Obj + 13;
					}
					if ((butaiInfo.STAT & eSTAT.BUILDING) == eSTAT.BUILDING)
					{
						if (isEnableToBuildAltar(butaiInfo.CampNo, buildNo) && buildNo == 119)
						{
							BulidAltar(butaiInfo);
						}
						butaiInfo.STAT &= ~eSTAT.BUILDING;
					}
				}
				if (butaiInfo.isPraying())
				{
					stepResearch(butaiInfo);
				}
				// Idle computer units get "#IDLE" and a fresh individual decision on each of their
				// ticks.
				if (butaiInfo.CampNo != GI().PlayerID && butaiInfo.isIdle())
				{
					butaiInfo.Dest = "#IDLE";
					int tickCount = Environment.TickCount;
					think[butaiInfo.CampNo - 1].IndvisualThink(butaiInfo);
					DebugLog("IndvisualThink Interval = " + (Environment.TickCount - tickCount));
				}
			}
		}
		// Second pass removes units whose STAT is exactly DEAD together with their sprites; going
		// backwards keeps RemoveAt from skipping entries. The panel's unit list is rebuilt only
		// when the panel is not showing commands.
		bool removed = false;
		for (int idx = GI().butai.Count - 1; idx >= 0; idx--)
		{
			if (((ButaiInfo)GI().butai[idx]).HP == 0)
			{
				DebugLog(((ButaiInfo)GI().butai[idx]).ID + " HP=0 " + ((ButaiInfo)GI().butai[idx]).STAT);
			}
			if (((ButaiInfo)GI().butai[idx]).STAT != eSTAT.DEAD)
			{
				continue;
			}
			base.gameMgr.deleteSprite(getSpr(((ButaiInfo)GI().butai[idx]).ID));
			base.gameMgr.deleteSprite(getSpr(((ButaiInfo)GI().butai[idx]).ID + "s"));
			if (((ButaiInfo)GI().butai[idx]).Hpbar != null)
			{
				base.gameMgr.deleteSprite(((ButaiInfo)GI().butai[idx]).Hpbar);
			}
			if (((ButaiInfo)GI().butai[idx]).Mpbar != null)
			{
				base.gameMgr.deleteSprite(((ButaiInfo)GI().butai[idx]).Mpbar);
			}
			int count = GI().butai.Count;
			GI().butai.RemoveAt(idx);
			DebugLog("部隊リスト削除 " + count + "->" + GI().butai.Count);
			removed = true;
		}
		if (removed && CtrlPnl.stat < eBUTAILIST_STAT.Command)
		{
			DebugLog("CtrlPnl.stat :" + CtrlPnl.stat);
			ArrayList playerButai = new ArrayList();
			foreach (ButaiInfo butai in GI().butai)
			{
				if (butai.CampNo == GI().PlayerID)
				{
					playerButai.Add(butai);
				}
			}
			CtrlPnl.RemoveList();
			CtrlPnl.setList(playerButai);
		}
		// Every 10 ticks each owned building is processed by type: SPOT adds its five counters to
		// the owner camp, WALL and ALTAR advance construction, and BASE reveals sight.
		if (GI().TimeCount % 10 == 0)
		{
			foreach (CellInfo cell in build)
			{
				BuildInfo buildInfo = BuildData(cell.Obj + 13);
				int ocp = cell.Ocp;
				if (ocp <= 0)
				{
					continue;
				}
				switch (buildInfo.Type)
				{
				case eBuild.SPOT:
					CampNoData(ocp - 1).TUE += buildInfo.TUE;
					CampNoData(ocp - 1).WED += buildInfo.WED;
					CampNoData(ocp - 1).THI += buildInfo.THI;
					CampNoData(ocp - 1).FRI += buildInfo.FRI;
					CampNoData(ocp - 1).SAT += buildInfo.SAT;
					break;
				case eBuild.WALL:
				case eBuild.ALTAR:
					// Construction advances only while the constructor stands on the cell. With
					// cstBuild 5, ResearchRate[0] 1.0 and UnderCMax 100, it finishes after 20
					// rounds, that is 200 ticks; DoingRate tracks progress as a percentage.
					if (cell.UnderC < cell.UnderCMax && cell.Constructor.X == cell.X && cell.Constructor.Y == cell.Y)
					{
						cell.UnderC += (int)(cstBuild * CampNoData(ocp - 1).ResearchRate[0]);
						cell.Constructor.DoingRate = cell.UnderC * 100 / cell.UnderCMax;
						if (cell.UnderC >= cell.UnderCMax)
						{
							if (cell.Constructor.CampNo == GI().PlayerID)
							{
								base.gameMgr.PlaySe("se093");
							}
							// On completion the building gets full table HP, the constructor is
							// released and reset, territory and borders are recomputed and the
							// block is marked dirty; finished buildings then reveal sight on later
							// rounds.
							cell.UnderC = cell.UnderCMax;
							cell.HP = buildInfo.HP;
							cell.Constructor.setSTAT(eSTAT.NORMAL);
							cell.Constructor.STAT &= ~eSTAT.DOING;
							cell.Constructor.Dest = "#NONE";
							cell.Constructor = null;
							updateTerritory();
							updateTerritoryCell();
							bUpdMap[cell.X / 5, cell.Y / 5] = true;
							if (cell.Ocp == GI().PlayerID)
							{
								string objName = getLang(eLID.Obj, cell.Obj);
								string doneText = getLang(eLID.Txt, 150);
								OutputLog(objName + doneText);
							}
							DebugLog("建設完了");
						}
					}
					else
					{
						RevealByBuild(cell);
					}
					break;
				case eBuild.BASE:
					RevealByBuild(cell);
					break;
				}
			}
		}
		// On ticks where TimeCount % 100 == 1, computer camps think about every dirty 5×5 block,
		// and all flags are cleared afterwards.
		if (GI().TimeCount % 100 == 1)
		{
			for (int areaY = 0; areaY < MAP.MapHeight / 5; areaY++)
			{
				for (int areaX = 0; areaX < MAP.MapWidth / 5; areaX++)
				{
					if (bUpdMap[areaX, areaY])
					{
						foreach (CampInfo camp in GI().camp)
						{
							if (camp.Index != GI().PlayerID - 1)
							{
								think[camp.Index].AreaThink(areaX, areaY);
							}
						}
					}
					bUpdMap[areaX, areaY] = false;
				}
			}
		}
		GI().TimeCount++;
		return result;
	}

	/// <summary>
	/// Collision callback for ThinkRoute: a 12×12 window starting at (x, y) holding list index + 1
	/// of each unit inside it, with 0 meaning empty. When several units share a cell, the later one
	/// in the list wins.
	/// </summary>
	private int[,] setCollisionMap(int x, int y)
	{
		int[,] collision = new int[12, 12];
		for (int i = 0; i < GI().butai.Count; i++)
		{
			ButaiInfo butaiInfo = (ButaiInfo)GI().butai[i];
			if (x <= butaiInfo.X && butaiInfo.X < x + 12 && y <= butaiInfo.Y && butaiInfo.Y < y + 12)
			{
				collision[butaiInfo.X - x, butaiInfo.Y - y] = i + 1;
			}
		}
		return collision;
	}

	/// <summary>
	/// Damage pipeline: Atk(opt), minus the MP cost, times the KZoku table, minus Def, minus a
	/// tenth of the building HP when the defender stands on a BORDER altar, halved when DbgDiff is
	/// 0, floored at 0, then the parry roll. Example with a 1.0 multiplier: Atk 40 - Def 10 = 30;
	/// with parry 30, a dice roll of 0-14 gives 0, 15-29 gives 15, and 30-99 gives 30. Returns the
	/// damage dealt.
	/// </summary>
	private int ApplyDamage(ButaiInfo atk, int opt, ButaiInfo def)
	{
		string dmgLog = string.Empty;
		dmgLog = "攻: " + atk.CallSign + "-> 防: " + def.CallSign + " dam:";
		int damage = atk.Atk(opt);
		atk.MP -= atk.Consumption(opt);
		dmgLog = dmgLog + damage + " *ksu:";
		damage = (int)(damage * KZoku[(int)atk.getAtrb(), (int)def.getAtrb()]);
		dmgLog = dmgLog + damage + " -def:";
		damage -= def.Def();
		dmgLog = dmgLog + damage + " *rate:";
		CellInfo cellInfo = mapdata(def.X, def.Y);
		if (cellInfo.getAltar() >= 0 && BuildData(cellInfo.Obj + 13).bldCap == eBldCap.BORDER)
		{
			damage -= BuildData(cellInfo.Obj + 13).HP / 10;
		}
		if (tohorategy.DbgDiff == 0f)
		{
			damage /= 2;
		}
		if (damage < 0)
		{
			damage = 0;
		}
		// dice is 0 to 99: below half the parry rate the hit is fully parried, below the full
		// parry rate it is halved.
		int dice = UnityEngine.Random.Range(0, 100);
		int parryRate = getParryRate(def.X, def.Y);
		if (dice < parryRate / 2)
		{
			damage = 0;
		}
		else if (dice < parryRate)
		{
			damage /= 2;
		}
		DebugLog(dmgLog + damage);
		string langTxt = getLang(eLID.Txt, 143);
		string callSign = atk.CallSign;
		// Log lines are written only when the player's camp is attacker or defender; callSign
		// switches to the defender's name for the result lines.
		if (atk.CampNo == GI().PlayerID || def.CampNo == GI().PlayerID)
		{
			OutputLog(string.Format(langTxt, callSign));
			callSign = def.CallSign;
			if (damage > 0)
			{
				langTxt = getLang(eLID.Txt, 144);
				OutputLog(string.Format(langTxt, callSign, damage));
			}
			else
			{
				langTxt = getLang(eLID.Txt, 145);
				OutputLog(string.Format(langTxt, callSign));
			}
		}
		def.HP -= damage;
		// A kill sets HP 0, DYING and DeadCount 0.2 so CheckDead fades the unit out. A summoned
		// unit (MasterID set) frees one summon slot on its master, never going below 0.
		if (def.HP <= 0)
		{
			def.HP = 0;
			def.DeadCount = 0.2f;
			def.STAT = eSTAT.DYING;
			if (def.MasterID != string.Empty)
			{
				ButaiInfo master = getButaiInfo(def.MasterID);
				master.nSummon--;
				if (master.nSummon < 0)
				{
					master.nSummon = 0;
				}
			}
			if (atk.CampNo == GI().PlayerID || def.CampNo == GI().PlayerID)
			{
				langTxt = getLang(eLID.Txt, 147);
				OutputLog(string.Format(langTxt, callSign));
			}
		}
		return damage;
	}

	/// <summary>
	/// Keeps the newest five lines, dropping the oldest, and writes the joined text (prefixed
	/// "&lt;ALIGNRIGHT&gt;", one line each) to all three log sprites.
	/// </summary>
	private void OutputLog(string s)
	{
		outLog.Add(s);
		if (outLog.Count > 5)
		{
			outLog.RemoveAt(0);
		}
		string logText = "<ALIGNRIGHT>";
		foreach (string item in outLog)
		{
			logText = logText + item + "\n";
			DebugLog("[gamelog] " + logText);
		}
		getSpr("GameLog").Info.Text = logText;
		getSpr("GameLog_S").Info.Text = logText;
		getSpr("GameLog_S2").Info.Text = logText;
	}

	/// <summary>
	/// Returns the last unit in list order from another camp whose squared grid distance is below
	/// maxrange², or a blank unit when none qualifies.
	/// </summary>
	private ButaiInfo searchNearestEnemy(ButaiInfo bi, int maxrange)
	{
		ButaiInfo result = new ButaiInfo();
		int maxDistSq = maxrange * maxrange;
		foreach (ButaiInfo item in GI().butai)
		{
			if (!(item == bi) && item.CampNo != bi.CampNo)
			{
				int distSq = (bi.X - item.X) * (bi.X - item.X) + (bi.Y - item.Y) * (bi.Y - item.Y);
				if (distSq < maxDistSq)
				{
					result = item;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Builds a table from hex distance to an enemy unit at that distance; when several share a
	/// distance, the last in list order wins. Units with HP 0 are skipped, and so are player units
	/// standing on cells whose alpha is below 128.
	/// </summary>
	private Hashtable searchNearestEnemy(ButaiInfo bi)
	{
		Hashtable byRange = new Hashtable();
		int nearest = int.MaxValue;
		foreach (ButaiInfo item in GI().butai)
		{
			if (!(item == bi) && item.CampNo != bi.CampNo && item.HP > 0)
			{
				CellInfo cellInfo = tohorategy.gi.map[item.X + item.Y * MAP.MapWidth];
				if (cellInfo.alpha < 128 && item.CampNo == GI().PlayerID)
				{
					continue;
				}
				int hexRange = getHexRange(bi.X, bi.Y, item.X, item.Y);
				if (hexRange < nearest)
				{
					byRange[hexRange] = item;
				}
			}
		}
		return byRange;
	}

	/// <summary>
	/// Same table for units of the same camp, with no HP or visibility filter; searchIntercepting
	/// uses it for healing slots.
	/// </summary>
	private Hashtable searchNearestFriend(ButaiInfo bi)
	{
		Hashtable byRange = new Hashtable();
		int nearest = int.MaxValue;
		foreach (ButaiInfo item in GI().butai)
		{
			if (!(item == bi) && item.CampNo == bi.CampNo)
			{
				int hexRange = getHexRange(bi.X, bi.Y, item.X, item.Y);
				if (hexRange < nearest)
				{
					byRange[hexRange] = item;
				}
			}
		}
		return byRange;
	}

	/// <summary>
	/// A dead player camp ends the game with label 1. Otherwise, if exactly one camp is left alive,
	/// stat becomes AdvWin, and CheckAdvTrigger picks that up on the next frame.
	/// </summary>
	private void CheckWinningCondition()
	{
		if (!CampNoData(GI().PlayerID - 1).alive)
		{
			stat = eGameStatus.TimeStopped;
			pSys.DeleteAllSprite();
			OverlapMode(eGAMEMODE.GM_LABEL);
			((GM_LABEL)base.gameMgr.CurrentMode).setLabel(1);
			return;
		}
		int aliveCamps = 0;
		for (int i = 0; i < GI().camp.Count; i++)
		{
			if (CampNoData(i).alive)
			{
				aliveCamps++;
			}
		}
		if (aliveCamps == 1)
		{
			pSys.DeleteAllSprite();
			stat = eGameStatus.AdvWin;
		}
	}

	/// <summary>
	/// True when the unit's destination is inside the map and holds an altar or capital not owned
	/// by the unit's camp.
	/// </summary>
	private bool isEnemyAltar(ButaiInfo bi)
	{
		if (0 <= bi.DX && bi.DX < MAP.MapWidth && 0 <= bi.DY && bi.DY < MAP.MapHeight)
		{
			CellInfo cellInfo = GI().map[bi.DX + bi.DY * MAP.MapWidth];
			if (cellInfo.Ocp != bi.CampNo && (cellInfo.getAltar() >= 0 || cellInfo.getCapital() >= 0))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Target choice per attack slot, tried in order 0, 1, 2. ALWAYS scans distances from the
	/// slot's range down to 0 in the enemy table (or the friend table for healing slots with
	/// negative Atk), so the farthest in-range unit is taken first. TARGET only considers the
	/// chased unit, by squared grid distance below range². The first slot that finds a target sets
	/// AtkOpt and returns.
	/// </summary>
	private stPreBattle searchIntercepting(ButaiInfo bi)
	{
		stPreBattle preBattle = default(stPreBattle);
		preBattle.bi = new ButaiInfo();
		Hashtable enemies = new Hashtable();
		enemies = searchNearestEnemy(bi);
		Hashtable friends = new Hashtable();
		// The friend table is built only when some slot heals.
		if (bi.Atk(0) < 0 || bi.Atk(1) < 0 || bi.Atk(2) < 0)
		{
			friends = searchNearestFriend(bi);
		}
		int range = bi.AtkRange(0);
		if (bi.sp1stat == eATKSTAT.ALWAYS)
		{
			if (bi.Atk(0) >= 0)
			{
				for (int r = range; r >= 0; r--)
				{
					if (enemies.ContainsKey(r))
					{
						ButaiInfo found = (ButaiInfo)enemies[r];
						if (found.isExist())
						{
							preBattle.bi = found;
							break;
						}
					}
				}
			}
			else
			{
				for (int r = range; r >= 0; r--)
				{
					if (friends.ContainsKey(r))
					{
						ButaiInfo found = (ButaiInfo)friends[r];
						if (found.isExist())
						{
							preBattle.bi = found;
							break;
						}
					}
				}
			}
		}
		else if (bi.sp1stat == eATKSTAT.TARGET && bi.Dest != null && bi.isChasing())
		{
			ButaiInfo chased = getButaiInfo(bi.Dest);
			if ((bi.X - chased.X) * (bi.X - chased.X) + (bi.Y - chased.Y) * (bi.Y - chased.Y) < range * range)
			{
				preBattle.bi = chased;
			}
		}
		if (preBattle.bi.isExist())
		{
			preBattle.AtkOpt = 0;
			return preBattle;
		}
		range = bi.AtkRange(1);
		if (bi.sp2stat == eATKSTAT.ALWAYS)
		{
			if (bi.Atk(1) >= 0)
			{
				for (int r = range; r >= 0; r--)
				{
					if (enemies.ContainsKey(r))
					{
						ButaiInfo found = (ButaiInfo)enemies[r];
						if (found.isExist())
						{
							preBattle.bi = found;
							break;
						}
					}
				}
			}
			else
			{
				for (int r = range; r >= 0; r--)
				{
					if (friends.ContainsKey(r))
					{
						ButaiInfo found = (ButaiInfo)friends[r];
						if (found.isExist())
						{
							preBattle.bi = found;
							break;
						}
					}
				}
			}
		}
		else if (bi.sp2stat == eATKSTAT.TARGET && bi.Dest != null && bi.isChasing())
		{
			ButaiInfo chased = getButaiInfo(bi.Dest);
			if ((bi.X - chased.X) * (bi.X - chased.X) + (bi.Y - chased.Y) * (bi.Y - chased.Y) < range * range)
			{
				preBattle.bi = chased;
			}
		}
		if (preBattle.bi.isExist())
		{
			preBattle.AtkOpt = 1;
			return preBattle;
		}
		range = bi.AtkRange(2);
		if (bi.sp3stat == eATKSTAT.ALWAYS)
		{
			if (bi.Atk(2) >= 0)
			{
				for (int r = range; r >= 0; r--)
				{
					if (enemies.ContainsKey(r))
					{
						ButaiInfo found = (ButaiInfo)enemies[r];
						if (found.isExist())
						{
							preBattle.bi = found;
							break;
						}
					}
				}
			}
			else
			{
				for (int r = range; r >= 0; r--)
				{
					if (friends.ContainsKey(r))
					{
						ButaiInfo found = (ButaiInfo)friends[r];
						if (found.isExist())
						{
							preBattle.bi = found;
							break;
						}
					}
				}
			}
		}
		else if (bi.sp3stat == eATKSTAT.TARGET && bi.isChasing())
		{
			ButaiInfo chased = getButaiInfo(bi.Dest);
			if ((bi.X - chased.X) * (bi.X - chased.X) + (bi.Y - chased.Y) * (bi.Y - chased.Y) < range * range)
			{
				preBattle.bi = chased;
			}
		}
		if (preBattle.bi.isExist())
		{
			preBattle.AtkOpt = 2;
		}
		return preBattle;
	}

	/// <summary>
	/// Advances a praying unit's task. A Dest without a leading "@" must be an eCommandBtn name
	/// (Enum.Parse throws otherwise) and is research; "@" followed by a card ID is character
	/// development started by DevelopChara. DoingRate is the percentage shown on the progress bar.
	/// </summary>
	public void stepResearch(ButaiInfo bi)
	{
		BuildInfo instInfo = getInstInfo(bi.X, bi.Y);
		CampInfo campInfo = CampNoData(bi.CampNo - 1);
		if (bi.Dest.IndexOf("@") != 0)
		{
			if (instInfo.level > 0)
			{
				// Research speed doubles per building level: level 1 adds 5, level 2 adds 10,
				// level 3 adds 20 per call; a level 0 building adds nothing.
				bi.cntResearch += (1 << instInfo.level - 1) * 5;
			}
			eCommandBtn cmd = (eCommandBtn)Enum.Parse(typeof(eCommandBtn), bi.Dest);
			switch (cmd)
			{
			case eCommandBtn.ImprConst:
				// Research table slots: 0 for ImprConst, 1 to 4 for the attack commands, 5 to 8
				// for the defense commands, each with its own COUNT target.
				if (bi.cntResearch >= TOHORATEGY.research[0].COUNT)
				{
					campInfo.UpgradeBuild();
					bi.PrayEnd();
					base.gameMgr.PlaySe("se094");
					if (bi.CampNo == tohorategy.gi.PlayerID)
					{
						int cmdNo = cmd - eCommandBtn.ImprConst;
						// The finished message text is picked from entry 67 + 2*(command -
						// ImprConst) - 1.
						string msg = getLang(eLID.Txt, 67 + cmdNo * 2 - 1) + getLang(eLID.Txt, 183);
						OutputLog(msg);
					}
				}
				bi.DoingRate = bi.cntResearch * 100 / TOHORATEGY.research[0].COUNT;
				break;
			case eCommandBtn.ImprAtkHu:
			case eCommandBtn.ImprAtkYo:
			case eCommandBtn.ImprAtkGh:
			case eCommandBtn.ImprAtkGd:
			{
				int atrb = cmd - eCommandBtn.ImprAtkHu;
				if (bi.cntResearch >= TOHORATEGY.research[1 + atrb].COUNT)
				{
					campInfo.UpgradeAtkRate(atrb);
					bi.PrayEnd();
					if (bi.CampNo == tohorategy.gi.PlayerID)
					{
						int cmdNo = cmd - eCommandBtn.ImprConst;
						string msg = getLang(eLID.Txt, 67 + cmdNo * 2 - 1) + getLang(eLID.Txt, 183);
						OutputLog(msg);
					}
				}
				bi.DoingRate = bi.cntResearch * 100 / TOHORATEGY.research[1 + atrb].COUNT;
				break;
			}
			case eCommandBtn.ImprDefHu:
			case eCommandBtn.ImprDefYo:
			case eCommandBtn.ImprDefGh:
			case eCommandBtn.ImprDefGd:
			{
				int atrb = cmd - eCommandBtn.ImprDefHu;
				if (bi.cntResearch >= TOHORATEGY.research[5 + atrb].COUNT)
				{
					campInfo.UpgradeDefRate(atrb);
					bi.PrayEnd();
					if (bi.CampNo == tohorategy.gi.PlayerID)
					{
						int cmdNo = cmd - eCommandBtn.ImprConst;
						string msg = getLang(eLID.Txt, 67 + cmdNo * 2 - 1) + getLang(eLID.Txt, 183);
						OutputLog(msg);
					}
				}
				bi.DoingRate = bi.cntResearch * 100 / TOHORATEGY.research[5 + atrb].COUNT;
				break;
			}
			case eCommandBtn.ImprSpdHu:
			case eCommandBtn.ImprSpdYo:
			case eCommandBtn.ImprSpdGh:
			case eCommandBtn.ImprSpdGd:
			{
				int atrb = (int)(cmd - 14);
				if (bi.cntResearch >= TOHORATEGY.research[1 + atrb].COUNT)
				{
					campInfo.UpgradeAtkRate(atrb);
					bi.PrayEnd();
					if (bi.CampNo == tohorategy.gi.PlayerID)
					{
						int cmdNo = cmd - eCommandBtn.ImprConst;
						string msg = getLang(eLID.Txt, 67 + cmdNo * 2 - 1) + getLang(eLID.Txt, 183);
						OutputLog(msg);
					}
				}
				bi.DoingRate = bi.cntResearch * 100 / TOHORATEGY.research[1 + atrb].COUNT;
				break;
			}
			}
		}
		else
		{
			// The card ID after "@" selects this camp's DevelopInfo, which is indexed in the same
			// order as the card data; Progress uses the building level.
			string cardID = bi.Dest.Substring(1);
			DevelopInfo developInfo = campInfo.DevelopList[tohorategy.CharaDataIndex(cardID)];
			developInfo.Progress(instInfo.level);
			bi.DoingRate = developInfo.DevelopRate * 100 / developInfo.DevelopLimit;
			if (developInfo.Developed)
			{
				if (bi.CampNo == tohorategy.gi.PlayerID)
				{
					string msg = getLang(cardID) + getLang(eLID.Txt, 181);
					OutputLog(msg);
				}
				bi.PrayEnd();
			}
		}
	}

	/// <summary>
	/// Builds a new map: copies map definition no (or a blank definition if no is past the table),
	/// applies debug overrides, runs the terrain generator, copies its cells into gi.map and the
	/// route grids, then places camps and units, loads the story script and centers on camp 0's
	/// capital.
	/// </summary>
	public void CreateMap(int no)
	{
		GI().mapNo = no;
		MapInfo info = new MapInfo();
		if (no < tohorategy.map.Length)
		{
			info = tohorategy.map[no].DeepClone();
		}
		MAP.Info = info;
		// DbgSize N gives a square map of N*25 cells per side.
		if (tohorategy.DbgSize > 0f)
		{
			MAP.Info.WIDTH = (short)((int)tohorategy.DbgSize * 25);
			MAP.Info.HEIGHT = (short)((int)tohorategy.DbgSize * 25);
		}
		tohorategy.gi.map = new CellInfo[MAP.MapWidth * MAP.MapHeight];
		OptMap = new int[MAP.MapWidth, MAP.MapHeight];
		RandomTerrain randomTerrain = new RandomTerrain();
		randomTerrain.logOutput = DebugLog;
		MAP.RandomSeed = info.SEED;
		if (tohorategy.DbgSeed > 0f)
		{
			MAP.RandomSeed = (int)tohorategy.DbgSeed;
		}
		DebugLog("Seed num = " + MAP.RandomSeed);
		if (tohorategy.DbgPara1 > 0f)
		{
			// Each DbgPara packs four 4-bit weights that become cumulative terrain thresholds out
			// of 255. Example 0x1234 (4660): weights 4, 3, 2, 1 (sum 10) give thresholds 255*4/10
			// = 102, 255*7/10 = 178 and 255*9/10 = 229.
			int part0 = (int)tohorategy.DbgPara1 % 16;
			int part1 = (int)(tohorategy.DbgPara1 / 16f) % 16;
			int part2 = (int)(tohorategy.DbgPara1 / 256f) % 16;
			int part3 = (int)(tohorategy.DbgPara1 / 4096f) % 16;
			MAP.thld[0, 0] = 255 * part0 / (part0 + part1 + part2 + part3);
			MAP.thld[0, 1] = 255 * (part0 + part1) / (part0 + part1 + part2 + part3);
			MAP.thld[0, 2] = 255 * (part0 + part1 + part2) / (part0 + part1 + part2 + part3);
		}
		if (tohorategy.DbgPara2 > 0f)
		{
			int part0 = (int)tohorategy.DbgPara2 % 16;
			int part1 = (int)(tohorategy.DbgPara2 / 16f) % 16;
			int part2 = (int)(tohorategy.DbgPara2 / 256f) % 16;
			int part3 = (int)(tohorategy.DbgPara2 / 4096f) % 16;
			MAP.thld[1, 0] = 255 * part0 / (part0 + part1 + part2 + part3);
			MAP.thld[1, 1] = 255 * (part0 + part1) / (part0 + part1 + part2 + part3);
			MAP.thld[1, 2] = 255 * (part0 + part1 + part2) / (part0 + part1 + part2 + part3);
		}
		if (tohorategy.DbgPara3 > 0f)
		{
			int part0 = (int)tohorategy.DbgPara3 % 16;
			int part1 = (int)(tohorategy.DbgPara3 / 16f) % 16;
			int part2 = (int)(tohorategy.DbgPara3 / 256f) % 16;
			int part3 = (int)(tohorategy.DbgPara3 / 4096f) % 16;
			MAP.thld[2, 0] = 255 * part0 / (part0 + part1 + part2 + part3);
			MAP.thld[2, 1] = 255 * (part0 + part1) / (part0 + part1 + part2 + part3);
			MAP.thld[2, 2] = 255 * (part0 + part1 + part2) / (part0 + part1 + part2 + part3);
		}
		if (tohorategy.DbgPara4 > 0f)
		{
			int part0 = (int)tohorategy.DbgPara4 % 16;
			int part1 = (int)(tohorategy.DbgPara4 / 16f) % 16;
			int part2 = (int)(tohorategy.DbgPara4 / 256f) % 16;
			int part3 = (int)(tohorategy.DbgPara4 / 4096f) % 16;
			MAP.thld[3, 0] = 255 * part0 / (part0 + part1 + part2 + part3);
			MAP.thld[3, 1] = 255 * (part0 + part1) / (part0 + part1 + part2 + part3);
			MAP.thld[3, 2] = 255 * (part0 + part1 + part2) / (part0 + part1 + part2 + part3);
		}
		DebugLog("Camp = " + tohorategy.DbgCamp1 + " / " + tohorategy.DbgCamp2 + " / " + tohorategy.DbgCamp3 + " / " + tohorategy.DbgCamp4);
		// DbgCamp values below 999999 replace the map's entry settings for the four camp slots.
		if (tohorategy.DbgCamp1 < 999999f)
		{
			MAP.Info.ENTRY1 = (short)tohorategy.DbgCamp1;
		}
		if (tohorategy.DbgCamp2 < 999999f)
		{
			MAP.Info.ENTRY2 = (short)tohorategy.DbgCamp2;
		}
		if (tohorategy.DbgCamp3 < 999999f)
		{
			MAP.Info.ENTRY3 = (short)tohorategy.DbgCamp3;
		}
		if (tohorategy.DbgCamp4 < 999999f)
		{
			MAP.Info.ENTRY4 = (short)tohorategy.DbgCamp4;
		}
		DebugLog("Camp = " + MAP.Info.ENTRY1 + " / " + MAP.Info.ENTRY2 + " / " + MAP.Info.ENTRY3 + " / " + MAP.Info.ENTRY4);
		randomTerrain.setMAP(MAP);
		randomTerrain.setRandomSeed(MAP.RandomSeed);
		randomTerrain.createMap();
		CellData[,] mapCell = randomTerrain.getMapCell();
		for (int i = 0; i < MAP.MapHeight; i++)
		{
			for (int j = 0; j < MAP.MapWidth; j++)
			{
				int cellIndex = j + i * MAP.MapWidth;
				tohorategy.gi.map[cellIndex] = new CellInfo();
				tohorategy.gi.map[cellIndex].X = j;
				tohorategy.gi.map[cellIndex].Y = i;
				tohorategy.gi.map[cellIndex].Hei = mapCell[j, i].height;
				tohorategy.gi.map[cellIndex].Atr = mapCell[j, i].attrib;
				tohorategy.gi.map[cellIndex].Obj = mapCell[j, i].obj;
				tohorategy.gi.map[cellIndex].Ter = mapCell[j, i].terr;
				tohorategy.gi.map[cellIndex].Own = new byte[27];
				tohorategy.gi.map[cellIndex].MgcRate = new byte[27];
				// The route grids are filled cell by cell: resist for cost, and mapw for terrain
				// values below 3.
				chrThink.map[j, i] = getTerrainResist(cellIndex);
				chrThink.mapw[j, i] = mapCell[j, i].terr < 3;
				chrThink.width = MAP.MapWidth;
				chrThink.height = MAP.MapHeight;
			}
		}
		prepareCamp();
		PrepareStarting();
		if (isStory())
		{
			LoadScn();
		}
		Centering(CampNoData(0).Capital.x, CampNoData(0).Capital.y);
	}

	/// <summary>
	/// Encodes a new MapWidth*8 by MapHeight*8 texture as PNG into map&lt;no&gt;.png one folder
	/// above Application.dataPath.
	/// </summary>
	private void makeHQ(int no)
	{
		Texture2D texture = new Texture2D(MAP.MapWidth * 8, MAP.MapHeight * 8);
		byte[] bytes = texture.EncodeToPNG();
		File.WriteAllBytes(Application.dataPath + "/../map" + no + ".png", bytes);
	}

	/// <summary>
	/// Shared setup for new and loaded games. It marks every 5×5 block dirty, creates the window
	/// sprites, rebuilds the building list before OptMap and territory are computed, draws, fills
	/// the panel with the player's units and clears the log.
	/// </summary>
	private void PrepareStarting()
	{
		bUpdMap = new bool[MAP.MapWidth / 5, MAP.MapHeight / 5];
		for (int i = 0; i < MAP.MapWidth / 5; i++)
		{
			for (int j = 0; j < MAP.MapHeight / 5; j++)
			{
				bUpdMap[i, j] = true;
			}
		}
		LoadMapSprite();
		updateBuildCell();
		makeOptiMap();
		DrawMap();
		ArrayList playerButai = new ArrayList();
		foreach (ButaiInfo item in GI().butai)
		{
			if (item.CampNo == GI().PlayerID)
			{
				playerButai.Add(item);
			}
		}
		CtrlPnl.setList(playerButai);
		outLog.Clear();
	}

	/// <summary>
	/// Income per owned cell, run every 10 ticks: power-spot cells pay their table values times
	/// (MgcRate[owner] + 1). When DbgDiff is below 2 every owned cell also adds (int)(2 - DbgDiff)
	/// to each counter: 2 at DbgDiff 0, 1 at 0.5 or 1.0, 0 at 1.5.
	/// </summary>
	public void calcBOP()
	{
		DebugLog("COUNT = " + GI().TimeCount);
		foreach (CellInfo cellInfo in tohorategy.gi.map)
		{
			int ocp = cellInfo.Ocp;
			int powerSpot = cellInfo.getPowerSpot();
			if (powerSpot >= 0 && ocp > 0)
			{
				int mgcRate = cellInfo.MgcRate[ocp] + 1;
				((CampInfo)GI().camp[ocp - 1]).TUE += BuildData(cellInfo.Obj + 13).TUE * mgcRate;
				((CampInfo)GI().camp[ocp - 1]).WED += BuildData(cellInfo.Obj + 13).WED * mgcRate;
				((CampInfo)GI().camp[ocp - 1]).THI += BuildData(cellInfo.Obj + 13).THI * mgcRate;
				((CampInfo)GI().camp[ocp - 1]).FRI += BuildData(cellInfo.Obj + 13).FRI * mgcRate;
				((CampInfo)GI().camp[ocp - 1]).SAT += BuildData(cellInfo.Obj + 13).SAT * mgcRate;
			}
			if (tohorategy.DbgDiff < 2f && ocp > 0)
			{
				((CampInfo)GI().camp[ocp - 1]).TUE += (int)(1f * (2f - tohorategy.DbgDiff));
				((CampInfo)GI().camp[ocp - 1]).WED += (int)(1f * (2f - tohorategy.DbgDiff));
				((CampInfo)GI().camp[ocp - 1]).THI += (int)(1f * (2f - tohorategy.DbgDiff));
				((CampInfo)GI().camp[ocp - 1]).FRI += (int)(1f * (2f - tohorategy.DbgDiff));
				((CampInfo)GI().camp[ocp - 1]).SAT += (int)(1f * (2f - tohorategy.DbgDiff));
			}
		}
	}

	/// <summary>
	/// For each ALTAR entry, lists the IDs of entries whose orgID names it;
	/// collectOccasionalIconList and BulidAltar offer these as upgrades.
	/// </summary>
	private void preProcessBuildInfo()
	{
		foreach (BuildInfo altar in BuildDatas)
		{
			if (altar.Type != eBuild.ALTAR)
			{
				continue;
			}
			altar.upgrade = new ArrayList();
			foreach (BuildInfo buildInfo in BuildDatas)
			{
				if (altar.ID == buildInfo.orgID)
				{
					altar.upgrade.Add(buildInfo.ID);
				}
			}
		}
	}

	/// <summary>
	/// Appends every card except those whose orgID is "C000" to its orgID card's upgrade list,
	/// creating the list on first use.
	/// </summary>
	private void preProcessCharaInfo()
	{
		foreach (CardInfo cardData in tohorategy._CardDatas)
		{
			if (!(cardData.orgID == "C000"))
			{
				if (tohorategy.CharaData(cardData.orgID).upgrade == null)
				{
					tohorategy.CharaData(cardData.orgID).upgrade = new ArrayList();
				}
				tohorategy.CharaData(cardData.orgID).upgrade.Add(cardData);
			}
		}
	}

	/// <summary>
	/// Sets up camps from capital cells 1 to 4 and the ENTRY values. An entry of 10000 or more
	/// leaves the slot empty and clears its capital object; a negative entry marks the player's
	/// camp, and its absolute value indexes the camp definitions. Each active camp gets its base
	/// object and HP, a cloned CampInfo, a CampThink, a DevelopInfo per card, two objects 106 and
	/// one object 111 near the capital, and initial sight.
	/// </summary>
	public void prepareCamp()
	{
		CellInfo[] capitals = new CellInfo[4];
		int[] entries = new int[4];
		foreach (CellInfo cellInfo in tohorategy.gi.map)
		{
			int capital = cellInfo.getCapital();
			if (0 < capital && capital <= 4)
			{
				capitals[capital - 1] = cellInfo;
				if (capital == 1)
				{
					entries[capital - 1] = MAP.Info.ENTRY1;
				}
				if (capital == 2)
				{
					entries[capital - 1] = MAP.Info.ENTRY2;
				}
				if (capital == 3)
				{
					entries[capital - 1] = MAP.Info.ENTRY3;
				}
				if (capital == 4)
				{
					entries[capital - 1] = MAP.Info.ENTRY4;
				}
			}
		}
		for (int j = 0; j < 4; j++)
		{
			if (entries[j] < 10000)
			{
				if (entries[j] < 0)
				{
					DebugLog("Player's Camp");
					entries[j] *= -1;
					GI().PlayerID = j + 1;
					tohorategy.CopyUserDeck(j);
				}
				else
				{
					DebugLog("Com's Camp");
					tohorategy.InitializePlayer(j);
				}
				capitals[j].Obj = (byte)getBuildObjIndex(CampInfoData(entries[j]).Base);
				capitals[j].HP = BuildData(capitals[j].Obj + 13).HP;
				capitals[j].Ocp = (byte)(j + 1);
				CampInfo campInfo = new CampInfo();
				campInfo = CampInfoData(entries[j]).DeepClone();
				campInfo.Capital = new POS(capitals[j].X, capitals[j].Y);
				campInfo.Index = j;
				think[campInfo.Index] = new CampThink(this, j + 1);
				GI().camp.Add(campInfo);
				foreach (CardInfo cardInfo in tohorategy._cardInfo)
				{
					DevelopInfo developInfo = new DevelopInfo();
					developInfo.Developed = cardInfo.Developed;
					// Development needs a tenth of the card's HP in progress.
					developInfo.DevelopLimit = cardInfo.HP / 10;
					campInfo.DevelopList.Add(developInfo);
				}
				InstallAltar(capitals[j].Ocp, 106, 2, capitals[j].X, capitals[j].Y);
				InstallAltar(capitals[j].Ocp, 111, 1, capitals[j].X, capitals[j].Y);
				updateBuildCell();
				// The sight array holds one byte per cell, so it covers maps of up to 10000 cells.
				campInfo.sight = new byte[10000];
				RevealByBuild(capitals[j]);
				DebugLog("entryCamp " + CampInfoData(entries[j]).ID + " x: " + capitals[j].X + " y: " + capitals[j].Y);
			}
			else
			{
				capitals[j].Obj = 0;
			}
		}
		// Second pass: computer decks are filled from the camp data, then every card that is not a
		// spell card and is not equipped by another becomes a unit, and the units are placed
		// around the capital.
		foreach (CampInfo camp in GI().camp)
		{
			if (camp.Index != GI().PlayerID - 1)
			{
				tohorategy.EntryDeckFromCampData(tohorategy.deck[camp.Index], camp);
			}
			ArrayList butaiList = new ArrayList();
			for (int l = 0; l < tohorategy.deck[camp.Index].Num; l++)
			{
				UserCardInfo userCardInfo = tohorategy.deck[camp.Index][l];
				if (userCardInfo.TYPE != eSUMMON.SPELLCARD && userCardInfo.EquipedBy == -1)
				{
					DebugLog("Camp= " + ((CampInfo)GI().camp[camp.Index]).ID + " entryButai no=" + l);
					ButaiInfo butaiInfo = entryButai(camp.Index + 1, l);
					butaiInfo.campId = camp.nID;
					butaiInfo.CampNo = camp.Index + 1;
					butaiList.Add(butaiInfo);
				}
			}
			deployChara(camp.Capital.x, camp.Capital.y, butaiList);
		}
	}

	/// <summary>
	/// Returns the unit with this ID, or a blank unit (Z &lt; 0) when none matches.
	/// </summary>
	public ButaiInfo searchButai(string id)
	{
		foreach (ButaiInfo item in GI().butai)
		{
			if (item.ID == id)
			{
				return item;
			}
		}
		return new ButaiInfo();
	}

	/// <summary>
	/// Places HexCursor over map cell mp using the same formula as the cell sprites, centering the
	/// larger cursor image on the cell. The texture row V selects the normal, raised or choosing
	/// look. Its frame advances every 8 ticks; TimeCount only moves while time runs, so the cursor
	/// freezes when time is stopped.
	/// </summary>
	public void setCursorFocus(Vector2 mp)
	{
		int rowShift = 0;
		if (mp.y % 2f == 0f)
		{
			rowShift = cellW / 2;
		}
		int homeCol = (int)home.x / cellW;
		int homeRow = (int)home.y / cellH;
		int homeOffX = (int)home.x % cellW;
		int homeOffY = (int)home.y % cellH;
		int ii = (int)mp.x + homeCol;
		int jj = (int)mp.y + homeRow;
		Sprite cursorSpr = getSpr("HexCursor");
		cursorSpr.Info.X = (ii - 2) * cellW + rowShift + homeOffX + 6 - (cursorSpr.Info.Width - cellW) / 2;
		cursorSpr.Info.Y = (jj - 1) * cellH + homeOffY + 6 - (cursorSpr.Info.Height - cellH) / 2;
		cursorSpr.Info.U = 0;
		cursorSpr.Info.V = 96;
		if (bRaised)
		{
			cursorSpr.Info.V += cursorSpr.Info.Height;
			if ((currentBi.STAT & eSTAT.CHOOSING) == eSTAT.CHOOSING)
			{
				cursorSpr.Info.V += cursorSpr.Info.Height * 2;
			}
		}
		if (GI().TimeCount % 8 == 0)
		{
			cursorSpr.Info.Cell++;
			if (cursorSpr.Info.Cell >= 4)
			{
				cursorSpr.Info.Cell = 0;
			}
		}
	}

	/// <summary>
	/// Like setCursorFocus, but for a sprite cellW tall, raised by cellW - cellH so its bottom
	/// lines up with the cell; used for summon arrows.
	/// </summary>
	private void setSpritePos(Sprite s, int x, int y)
	{
		int rowShift = 0;
		if (y % 2 == 0)
		{
			rowShift = cellW / 2;
		}
		int homeCol = (int)home.x / cellW;
		int homeRow = (int)home.y / cellH;
		int homeOffX = (int)home.x % cellW;
		int homeOffY = (int)home.y % cellH;
		int ii = x + homeCol;
		int jj = y + homeRow;
		DebugLog("x=" + x + " y=" + y + "ii=" + ii + " jj=" + jj);
		s.Info.X = (ii - 2) * cellW + rowShift + homeOffX + 6;
		s.Info.Y = (jj - 1) * cellH - (cellW - cellH) + homeOffY + 6;
	}

	public void setCharaFocus(string id)
	{
		ButaiInfo bi = searchButai(id);
		DispCharaInfo(bi);
	}

	/// <summary>
	/// Centers the view on (x, y). With idWidth 1024, viewCols is 10, so x 30 becomes 30 - 6 = 24
	/// and home.x = -2304. The result is clamped on the left and right and at the top only, and
	/// bUpdate forces a redraw.
	/// </summary>
	public void setMapFocus(int x, int y)
	{
		int viewCols = base.gameMgr.idWidth / cellW;
		int viewRows = base.gameMgr.idHeight / cellH;
		x -= viewCols / 2 + 1;
		y -= viewRows / 2;
		DebugLog("focus=" + x + "," + y);
		home.x = x * cellW * -1;
		home.y = y * cellH * -1;
		if (home.x > cellW)
		{
			home.x = cellW;
		}
		if (home.x < cellW * (MAP.MapWidth - viewCols - 2.5f) * -1f)
		{
			home.x = cellW * (MAP.MapWidth - viewCols - 2.5f) * -1f;
		}
		if (home.y > cellH * 2)
		{
			home.y = cellH * 2;
		}
		bUpdate = true;
	}

	/// <summary>
	/// Converts a row-major cell index back to (x, y).
	/// </summary>
	private Vector2 transIdx2Vec(int i)
	{
		return new Vector2(i % MAP.MapWidth, i / MAP.MapWidth);
	}

	/// <summary>
	/// Status stored in the shared game info so other modes see it. It mixes a state value with the
	/// Summoning bit, which code here clears with ModeMask.
	/// </summary>
	private eGameStatus stat
	{
		get
		{
			return ((TOHORATEGY)base.gameMgr).gi.stat;
		}
		set
		{
			((TOHORATEGY)base.gameMgr).gi.stat = value;
		}
	}

	public UserCardInfo CardData(int campno, int n)
	{
		return tohorategy.deck[campno - 1][n];
	}

	/// <summary>
	/// Returns the deck card with ID s; when none matches it returns the last card checked (or a
	/// blank card for an empty deck), not null.
	/// </summary>
	public UserCardInfo getUserCardInfo(int campno, string s)
	{
		UserCardInfo result = new UserCardInfo();
		for (int i = 0; i < tohorategy.deck[campno - 1].Num; i++)
		{
			result = tohorategy.deck[campno - 1][i];
			if (result.ID == s)
			{
				return result;
			}
		}
		return result;
	}

	public ItemInfo[] ItemDatas
	{
		get
		{
			return ((TOHORATEGY)base.gameMgr).item;
		}
	}

	public ItemInfo ItemData(int n)
	{
		return ((TOHORATEGY)base.gameMgr).item[n];
	}

	public BuildInfo[] BuildDatas
	{
		get
		{
			return ((TOHORATEGY)base.gameMgr).buildInfo;
		}
	}

	/// <summary>
	/// An index past the table is logged before the array access, which then throws
	/// IndexOutOfRangeException.
	/// </summary>
	public BuildInfo BuildData(int n)
	{
		if (((TOHORATEGY)base.gameMgr).buildInfo.Length <= n)
		{
			DebugLog("BuildData Error n = " + n);
		}
		return ((TOHORATEGY)base.gameMgr).buildInfo[n];
	}

	public BuildInfo getBuildInfo(string s)
	{
		for (int i = 0; i < BuildDatas.Length; i++)
		{
			if (BuildDatas[i].ID == s)
			{
				return BuildDatas[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Cell Obj values index the building table with an offset of 13, so this returns table index
	/// minus 13, or -1 when the ID is not found.
	/// </summary>
	public int getBuildObjIndex(string s)
	{
		for (int i = 13; i < BuildDatas.Length; i++)
		{
			if (BuildDatas[i].ID == s)
			{
				return i - 13;
			}
		}
		return -1;
	}

	public BuildInfo getInstInfo(int x, int y)
	{
		return BuildData(tohorategy.gi.map[x + y * MAP.MapWidth].Obj + 13);
	}

	public SpellCardInfo[] SpcDatas
	{
		get
		{
			return ((TOHORATEGY)base.gameMgr).spellcard;
		}
	}

	public SpellCardInfo SpcData(int n)
	{
		return ((TOHORATEGY)base.gameMgr).spellcard[n];
	}

	/// <summary>
	/// Index into this game's camp list (CampNo - 1), whereas CampInfoData indexes the master camp
	/// definitions.
	/// </summary>
	public CampInfo CampNoData(int n)
	{
		return (CampInfo)GI().camp[n];
	}

	public CampInfo CampInfoData(int n)
	{
		return ((TOHORATEGY)base.gameMgr).campInfo[n];
	}

	public int CampIndex(string id)
	{
		int result = -1;
		for (int i = 0; i < ((TOHORATEGY)base.gameMgr).campInfo.Length; i++)
		{
			if (((TOHORATEGY)base.gameMgr).campInfo[i].ID == id)
			{
				return i;
			}
		}
		return result;
	}

	/// <summary>
	/// Movement is the card's MOVE plus the held item's MOVE.
	/// </summary>
	public int getCharaMove(ButaiInfo bi)
	{
		UserCardInfo userCardInfo = tohorategy.deck[bi.CampNo - 1][bi.UID];
		int move = userCardInfo.MOVE;
		move += ItemData(bi.ITEM).MOVE;
		return move;
	}

	/// <summary>
	/// Parry rate is the terrain entry's Parry (table index Ter) plus the object entry's (index Obj
	/// + 13); off-map cells give 0.
	/// </summary>
	public int getParryRate(int x, int y)
	{
		if (0 > x || x >= MAP.MapWidth || 0 > y || y >= MAP.MapHeight)
		{
			return 0;
		}
		CellInfo cellInfo = tohorategy.gi.map[x + y * MAP.MapWidth];
		BuildInfo buildInfo = ((TOHORATEGY)base.gameMgr).buildInfo[cellInfo.Ter];
		int parry = buildInfo.Parry;
		if (0 < cellInfo.Obj)
		{
			buildInfo = ((TOHORATEGY)base.gameMgr).buildInfo[cellInfo.Obj + 13];
			parry += buildInfo.Parry;
		}
		return parry;
	}

	public int getTerrainResist(int x, int y)
	{
		if (0 > x || x >= MAP.MapWidth || 0 > y || y >= MAP.MapHeight)
		{
			return 0;
		}
		return getTerrainResist(x + y * MAP.MapWidth);
	}

	/// <summary>
	/// Resist is the terrain entry's Resist plus the object's; an object with negative Resist makes
	/// the whole cell -1, which route finding and DispTerrInfo treat separately. The coordinate
	/// overload returns 0 for off-map cells.
	/// </summary>
	public int getTerrainResist(int idx)
	{
		CellInfo cellInfo = tohorategy.gi.map[idx];
		BuildInfo buildInfo = ((TOHORATEGY)base.gameMgr).buildInfo[cellInfo.Ter];
		int resist = buildInfo.Resist;
		if (0 < cellInfo.Obj)
		{
			buildInfo = ((TOHORATEGY)base.gameMgr).buildInfo[cellInfo.Obj + 13];
			if (buildInfo.Resist >= 0)
			{
				resist += buildInfo.Resist;
			}
			else
			{
				resist = -1;
			}
		}
		return resist;
	}

	/// <summary>
	/// The language table index is the eLID base value plus num, and the column is the configured
	/// language.
	/// </summary>
	public string getLang(eLID lid, int num)
	{
		int language = (int)base.gameMgr.sysInfo.Language;
		LangInfo langInfo = ((TOHORATEGY)base.gameMgr).lang[(int)lid + num];
		return langInfo.Lang[language];
	}

	/// <summary>
	/// Character names sit at the character's data index + 1 in the language table.
	/// </summary>
	public string getLang(string cid)
	{
		int language = (int)base.gameMgr.sysInfo.Language;
		LangInfo langInfo = ((TOHORATEGY)base.gameMgr).lang[0 + tohorategy.CharaDataIndex(cid) + 1];
		return langInfo.Lang[language];
	}

	public string getLang(eLangTxt lid)
	{
		return getLang(eLID.Txt, (int)lid);
	}

	public string getLang(eLangRce lid)
	{
		return getLang(eLID.Rce, (int)lid);
	}

	public string getLang(eLangTyp lid)
	{
		return getLang(eLID.Typ, (int)lid);
	}

	/// <summary>
	/// Returns the n-th character of a text entry; if that fails (for example n past the end) it
	/// logs and returns the first character of text entry 0.
	/// </summary>
	public string getLangLetter(eLangTxt lid, int n)
	{
		try
		{
			return getLang(eLID.Txt, (int)lid).Substring(n, 1);
		}
		catch
		{
			DebugLog("getLangLetter " + lid + " n=" + n);
			return getLang(eLID.Txt, 0).Substring(0, 1);
		}
	}

	/// <summary>
	/// Fills the terrain panel for a cell: hidden for off-map cells and for fogged cells (alpha
	/// below 128 unless Reveal is on). It shows the object name (or terrain name for Ter 0 to 9),
	/// the resist (text TXT038 instead when resist is negative), HP for altars and capitals, the
	/// coordinates and the owner camp name (entry 0 when unowned).
	/// </summary>
	public void DispTerrInfo(int x, int y)
	{
		if (0 > x || x >= MAP.MapWidth || 0 > y || y >= MAP.MapHeight)
		{
			return;
		}
		if (tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[x + y * MAP.MapWidth].alpha < 128)
		{
			base.gameMgr.SM.SetVisible(getSpr("TerrPnl"), false);
			return;
		}
		base.gameMgr.SM.SetVisible(getSpr("TerrPnl"), true);
		string terrName = string.Empty;
		int height = 0;
		CellInfo cellInfo = tohorategy.gi.map[x + y * MAP.MapWidth];
		if (cellInfo.Obj == 0)
		{
			if (0 <= cellInfo.Ter && cellInfo.Ter < 10)
			{
				terrName = getLang(eLID.Terr, cellInfo.Ter);
			}
		}
		else
		{
			terrName = getLang(eLID.Obj, cellInfo.Obj);
		}
		string campName = getLang(eLID.Cmp, 0);
		if (cellInfo.Ocp > 0)
		{
			campName = getLang(eLID.Cmp, ((CampInfo)GI().camp[cellInfo.Ocp - 1]).nID);
		}
		Sprite spr = getSpr("TerrText");
		string resistText = getLang(eLangTxt.TXT038);
		int terrainResist = getTerrainResist(x, y);
		if (terrainResist >= 0)
		{
			resistText = terrainResist.ToString();
		}
		spr.Info.Text = terrName + string.Format(getLang(eLangTxt.TXT047), height, resistText);
		if (cellInfo.getAltar() >= 0 || cellInfo.getCapital() >= 0)
		{
			spr.Info.Text += string.Format(getLang(eLangTxt.TXT039), cellInfo.HP, BuildData(cellInfo.Obj + 13).HP);
		}
		spr.Info.Text = spr.Info.Text + "(" + x + "," + y + ") " + getLang(eLangTxt.TXT046) + campName;
	}

	public void DispWarning(string text)
	{
		Sprite spr = getSpr("TerrText");
		spr.Info.Visible = true;
		spr.Info.Text = text;
	}

	/// <summary>
	/// Hides the six summon arrows and switches the panel to the list of the player's units.
	/// </summary>
	public void openButaiPanel()
	{
		for (int i = 1; i < 7; i++)
		{
			getSpr("Summon" + i).Info.Visible = false;
		}
		ArrayList playerButai = new ArrayList();
		foreach (ButaiInfo item in GI().butai)
		{
			if (item.CampNo == GI().PlayerID)
			{
				playerButai.Add(item);
			}
		}
		CtrlPnl.changeStat(eBUTAILIST_STAT.ButaiList, playerButai);
	}

	public void refreshButaiPanel()
	{
		CtrlPnl.RefreshPage();
	}

	/// <summary>
	/// Keeps the panel in step with a moving unit: the command list is rebuilt, and submenus fall
	/// back to the unit list.
	/// </summary>
	public void UpdateButaiList(ButaiInfo bi)
	{
		switch (CtrlPnl.stat)
		{
		case eBUTAILIST_STAT.Command:
		{
			ArrayList icons = collectOccasionalIconList(bi);
			CtrlPnl.updateList(icons);
			break;
		}
		case eBUTAILIST_STAT.SummonSub:
		case eBUTAILIST_STAT.AdvanceSub:
		case eBUTAILIST_STAT.ImproveSub:
			openButaiPanel();
			break;
		}
	}

	/// <summary>
	/// Builds the command buttons for a unit, each with an enabled flag. Move is always offered. A
	/// unique unit also gets Build and BuildWall on an empty cell and, on its own altar, one button
	/// per upgrade entry whose orgID matches (ReBuild for the same capability, otherwise by the
	/// upgrade's capability), Summon for SUMMON buildings, and research commands for SHRINE
	/// buildings. Other units only get UpgSelf when their card has upgrades.
	/// </summary>
	public ArrayList collectOccasionalIconList(ButaiInfo b)
	{
		bool enable = false;
		ArrayList icons = new ArrayList();
		icons.Add(new CommandInfo(eCommandBtn.Move, b, true));
		DebugLog("openComPanel eCommandBtn.Move");
		if (b.isUnique())
		{
			if (tohorategy.gi.map[b.X + b.Y * MAP.MapWidth].Obj == 0)
			{
				enable = isEnableToBuildAltar(b.CampNo, 119);
				icons.Add(new CommandInfo(eCommandBtn.Build, b, enable));
				enable = isEnableToBuildAltar(b.CampNo, 172);
				icons.Add(new CommandInfo(eCommandBtn.BuildWall, b, enable));
				DebugLog("openComPanel eCommandBtn.Build");
			}
			enable = false;
			CellInfo cellInfo = tohorategy.gi.map[b.X + b.Y * MAP.MapWidth];
			int altar = cellInfo.getAltar();
			if (altar >= 0 && cellInfo.Ocp == b.CampNo)
			{
				BuildInfo buildInfo = BuildData(cellInfo.Obj + 13);
				if (buildInfo.upgrade != null)
				{
					for (int i = 0; i < buildInfo.upgrade.Count; i++)
					{
						int buildNo = matchBuildId((string)buildInfo.upgrade[i]);
						BuildInfo upgradeInfo = BuildData(buildNo);
						if (buildInfo.ID != upgradeInfo.orgID)
						{
							continue;
						}
						if (buildInfo.bldCap == upgradeInfo.bldCap)
						{
							icons.Add(new CommandInfo(eCommandBtn.ReBuild, b, isEnableToBuildAltar(b.CampNo, buildNo)));
							DebugLog("openComPanel eCommandBtn.ReBuild");
							continue;
						}
						switch (upgradeInfo.bldCap)
						{
						case eBldCap.MAGIC:
							icons.Add(new CommandInfo(eCommandBtn.BuildMana, b, isEnableToBuildAltar(b.CampNo, buildNo)));
							DebugLog("openComPanel eCommandBtn.BuildMana");
							break;
						case eBldCap.SUMMON:
							icons.Add(new CommandInfo(eCommandBtn.BuildSmmn, b, isEnableToBuildAltar(b.CampNo, buildNo)));
							DebugLog("openComPanel eCommandBtn.BuildSmmn");
							break;
						case eBldCap.BORDER:
							icons.Add(new CommandInfo(eCommandBtn.BuildFort, b, isEnableToBuildAltar(b.CampNo, buildNo)));
							DebugLog("openComPanel eCommandBtn.BuildFort");
							break;
						case eBldCap.SHRINE:
							icons.Add(new CommandInfo(eCommandBtn.BuildAltar, b, isEnableToBuildAltar(b.CampNo, buildNo)));
							DebugLog("openComPanel eCommandBtn.BuildAltar");
							break;
						}
					}
				}
				if ((buildInfo.bldCap & eBldCap.SUMMON) == eBldCap.SUMMON && CardData(b.CampNo, b.UID).SMON != eSUMMON.SPELLCARD)
				{
					ArrayList summonList = makeSummonList(b);
					enable = false;
					foreach (string cid in summonList)
					{
						// Summon is enabled when at least one candidate card is affordable and the
						// summon cap is not reached.
						enable |= isEnableToSummon(b.CampNo, cid, b);
					}
					icons.Add(new CommandInfo(eCommandBtn.Summon, b, enable));
					DebugLog("openComPanel eCommandBtn.Summon");
				}
				if ((buildInfo.bldCap & eBldCap.SHRINE) == eBldCap.SHRINE)
				{
					enable = isEnableImproveBuild(b.campId);
					icons.Add(new CommandInfo(eCommandBtn.ImprConst, b, enable));
					DebugLog("openComPanel eCommandBtn.ImprConst");
					enable = isEnableUpgradeChara(b);
					icons.Add(new CommandInfo(eCommandBtn.UpgChara, b, enable));
					DebugLog("openComPanel eCommandBtn.UpgChara");
					enable = isEnableImproveSkill(b.campId);
					icons.Add(new CommandInfo(eCommandBtn.ImprSkillAtk, b, enable));
					icons.Add(new CommandInfo(eCommandBtn.ImprSkillDef, b, enable));
					icons.Add(new CommandInfo(eCommandBtn.ImprSkillSpd, b, enable));
					DebugLog("openComPanel eCommandBtn.ImprSkill");
				}
			}
		}
		else
		{
			UserCardInfo userCardInfo = tohorategy.deck[b.CampNo - 1][b.UID];
			if (tohorategy.CharaData(userCardInfo.ID).upgrade != null)
			{
				enable = false;
				foreach (CardInfo card in tohorategy.CharaData(userCardInfo.ID).upgrade)
				{
					enable |= isEnableUpgradeSelf(b.CampNo, card);
				}
				icons.Add(new CommandInfo(eCommandBtn.UpgSelf, b, enable));
				DebugLog("openComPanel eCommandBtn.UpgSelf");
			}
		}
		return icons;
	}

	/// <summary>
	/// The panel switches to commands only when the list is non-empty; Move makes that true in
	/// practice.
	/// </summary>
	public void openComPanel(ButaiInfo b)
	{
		ArrayList icons = collectOccasionalIconList(b);
		DebugLog("openComPanel add com num = " + icons.Count);
		if (icons.Count > 0)
		{
			CtrlPnl.changeStat(eBUTAILIST_STAT.Command, icons);
		}
	}

	/// <summary>
	/// A Move command with a null unit stands for the group in collect; OnCommandClick applies it
	/// to all of them.
	/// </summary>
	public void openMassComPanel()
	{
		ArrayList icons = new ArrayList();
		icons.Add(new CommandInfo(eCommandBtn.Move, null, true));
		DebugLog("openMassComPanel eCommandBtn.Move");
		CtrlPnl.changeStat(eBUTAILIST_STAT.Command, icons);
	}

	/// <summary>
	/// Candidates are the cards attached to the unit's four append slots (non-zero deck indices)
	/// followed by every card whose TYPE equals the unit's SMON, without duplicates.
	/// </summary>
	private ArrayList makeSummonList(ButaiInfo b)
	{
		ArrayList summonList = new ArrayList();
		UserCardInfo userCardInfo = tohorategy.deck[b.CampNo - 1][b.UID];
		for (int i = 0; i < 4; i++)
		{
			if (userCardInfo.getAppend(i) != 0)
			{
				summonList.Add(tohorategy.deck[b.CampNo - 1][userCardInfo.getAppend(i)].ID);
			}
		}
		foreach (CardInfo card in tohorategy._cardInfo)
		{
			if (card.TYPE == userCardInfo.SMON && !summonList.Contains(card.ID))
			{
				summonList.Add(card.ID);
			}
		}
		return summonList;
	}

	public int matchBuildId(string id)
	{
		for (int i = 0; i < BuildDatas.Length; i++)
		{
			if (BuildDatas[i].ID == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// True only when this camp has developed the card.
	/// </summary>
	private bool isEnableUpgradeSelf(int campNo, CardInfo c)
	{
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		DevelopInfo developInfo = campInfo.DevelopList[tohorategy.CharaDataIndex(c.ID)];
		if (!developInfo.Developed)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Costs here are ten times the card's five values; each counter must cover its share.
	/// </summary>
	private bool isEnableToEnforce(int campNo, UserCardInfo c)
	{
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		if (campInfo.TUE < c.TUE * 10 || campInfo.WED < c.WED * 10 || campInfo.THI < c.THI * 10 || campInfo.FRI < c.FRI * 10 || campInfo.SAT < c.SAT * 10)
		{
			DebugLog("資金不足");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Summoning costs the card's five values once, and a master may have at most 8 summons alive
	/// (nSummon below 8).
	/// </summary>
	public bool isEnableToSummon(int campNo, string cid, ButaiInfo masterBu)
	{
		CardInfo cardInfo = tohorategy.CharaData(cid);
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		if (campInfo.TUE < cardInfo.TUE || campInfo.WED < cardInfo.WED || campInfo.THI < cardInfo.THI || campInfo.FRI < cardInfo.FRI || campInfo.SAT < cardInfo.SAT)
		{
			DebugLog("資金不足");
			return false;
		}
		if (masterBu.nSummon >= 8)
		{
			DebugLog("召喚数オーバー");
			return false;
		}
		return true;
	}

	public bool isEnableUpgradeChara(int campNo, string cid)
	{
		CardInfo cardInfo = tohorategy.CharaData(cid);
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		if (campInfo.TUE < cardInfo.TUE * 10 || campInfo.WED < cardInfo.WED * 10 || campInfo.THI < cardInfo.THI * 10 || campInfo.FRI < cardInfo.FRI * 10 || campInfo.SAT < cardInfo.SAT * 10)
		{
			DebugLog("資金不足");
			return false;
		}
		return true;
	}

	/// <summary>
	/// True when the camp can afford at least one card from CollectDevelopment.
	/// </summary>
	public bool isEnableUpgradeChara(ButaiInfo b)
	{
		ArrayList developments = CollectDevelopment(b.CampNo);
		bool enable = false;
		foreach (string cid in developments)
		{
			enable |= isEnableUpgradeChara(b.CampNo, cid);
		}
		return enable;
	}

	public bool isEnableImproveSkill(int campNo)
	{
		return true;
	}

	public bool isEnableImproveAtk(int campNo, int m)
	{
		return CampNoData(campNo - 1).isEnableUpgradeAtkRate(m);
	}

	public bool isEnableImproveDef(int campNo, int m)
	{
		return CampNoData(campNo - 1).isEnableUpgradeDefRate(m);
	}

	public bool isEnableImproveSpd(int campNo, int m)
	{
		return CampNoData(campNo - 1).isEnableUpgradeSpdRate(m);
	}

	public bool isEnableImproveBuild(int campNo)
	{
		return CampNoData(campNo - 1).isEnableUpgradeBuild();
	}

	/// <summary>
	/// n is a building-table index (Obj + 13), not a cell Obj value; every counter must cover that
	/// entry's cost.
	/// </summary>
	public bool isEnableToBuildAltar(int campNo, int n)
	{
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		if (campInfo.TUE < BuildData(n).TUE || campInfo.WED < BuildData(n).WED || campInfo.THI < BuildData(n).THI || campInfo.FRI < BuildData(n).FRI || campInfo.SAT < BuildData(n).SAT)
		{
			DebugLog("資金不足");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Subtracts without checking; isEnableToBuildAltar is the matching check, and the same pairing
	/// holds for consumeSummon/isEnableToSummon and ConsumeDevelop/isEnableUpgradeChara.
	/// </summary>
	public void ConsumeAltar(int campNo, int n)
	{
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		campInfo.TUE -= BuildData(n).TUE;
		campInfo.WED -= BuildData(n).WED;
		campInfo.THI -= BuildData(n).THI;
		campInfo.FRI -= BuildData(n).FRI;
		campInfo.SAT -= BuildData(n).SAT;
	}

	public void consumeSummon(int campNo, string cid)
	{
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		CardInfo cardInfo = tohorategy.CharaData(cid);
		campInfo.TUE -= cardInfo.TUE;
		campInfo.WED -= cardInfo.WED;
		campInfo.THI -= cardInfo.THI;
		campInfo.FRI -= cardInfo.FRI;
		campInfo.SAT -= cardInfo.SAT;
	}

	public void ConsumeDevelop(int campNo, string cid)
	{
		CampInfo campInfo = (CampInfo)GI().camp[campNo - 1];
		CardInfo cardInfo = tohorategy.CharaData(cid);
		campInfo.TUE -= cardInfo.TUE * 10;
		campInfo.WED -= cardInfo.WED * 10;
		campInfo.THI -= cardInfo.THI * 10;
		campInfo.FRI -= cardInfo.FRI * 10;
		campInfo.SAT -= cardInfo.SAT * 10;
	}

	/// <summary>
	/// Shows a unit in the status panel and makes it currentBi. A blank unit (Z &lt; 0) closes the
	/// panel and returns to the unit list instead. Bar widths are percentages of the card's HP and
	/// MP, for example HP 30 of 120 gives width 25.
	/// </summary>
	public void DispCharaInfo(ButaiInfo b)
	{
		if (b.Z < 0)
		{
			eraseCharaInfo();
			openButaiPanel();
			return;
		}
		base.gameMgr.SM.SetVisible(getSpr("StatusPnl"), true);
		UserCardInfo userCardInfo = tohorategy.deck[b.CampNo - 1][b.UID];
		currentBi = b;
		Sprite spr = getSpr("StatName");
		spr.Info.Text = b.CallSign;
		spr = getSpr("StatHP");
		spr.Info.Width = b.HP * 100 / userCardInfo.HP;
		spr = getSpr("StatHPNum");
		spr.Info.Text = getLang(eLangTxt.HP) + b.HP;
		spr = getSpr("StatMP");
		spr.Info.Width = b.MP * 100 / userCardInfo.MP;
		spr = getSpr("StatMPNum");
		spr.Info.Text = getLang(eLangTxt.MP) + b.MP;
		spr = getSpr("StatAttr");
		spr.Info.Text = getLang(eLangTxt.種族) + getLang(eLangRce.人間 + (int)userCardInfo.ATTR);
		spr = getSpr("StatHeight");
		if (b.Z == 0)
		{
			spr.Info.Text = getLang(eLangTxt.状態) + "    " + getLang(eLangTxt.地上);
		}
		else
		{
			spr.Info.Text = getLang(eLangTxt.状態) + "    " + getLang(eLangTxt.空中);
		}
		spr = getSpr("StatMove");
		spr.Info.Text = getLang(eLangTxt.移動力) + " " + b.Move();
		spr = getSpr("StatAtk");
		spr.Info.Text = getLang(eLangTxt.防御) + " " + b.Def();
		spr = getSpr("StatDest");
		if (b.isChasing())
		{
			spr.Info.Text = getLang(eLangTxt.目標) + " " + getButaiInfo(b.Dest).CallSign;
		}
		else if (b.DY < 0)
		{
			spr.Info.Text = getLang(eLangTxt.目標) + " " + getLang(eLangTxt.TXT037);
		}
		else
		{
			spr.Info.Text = getLang(eLangTxt.目標) + " (" + b.DX + "," + b.DY + ")";
		}
		if ((b.STAT & eSTAT.BUILDING) == eSTAT.BUILDING)
		{
			spr.Info.Text = spr.Info.Text + " " + getLang(eLangTxt.TXT028);
		}
		spr = getSpr("StatThk1");
		spr.Info.Text = getLang(eLangTxt.行動) + "    ";
		getSpr("StatThk1a").Info.Text = string.Format(getLang(eLangTxt.TXT178), b.Atk(0), b.AtkRange(0));
		// The combo item index is cast straight to eATKSTAT, both here and in
		// OnAttackOptionChange, so the item order must follow that enum.
		GUIContent[] attackOptions = new GUIContent[3]
		{
			new GUIContent(getLang(eLangTxt.常に攻撃)),
			new GUIContent(getLang(eLangTxt.目標のみ攻撃)),
			new GUIContent(getLang(eLangTxt.攻撃しない))
		};
		spr = getSpr("StatBtn1");
		spr.Info.obj = attackOptions;
		spr.Info.Value = (int)b.sp1stat;
		((ComboBox)getSpr("StatBtn1").ctrlobj).setSelectedItemIndex((int)getSpr("StatBtn1").Info.Value);
		((ComboBox)getSpr("StatBtn1").ctrlobj).onChange = OnAttackOptionChange;
		string spellName = getLang(eLangTxt.スペルカード1);
		// Slots 2 and 3 are shown only when the card has a spell card in that slot; their labels
		// use the spell card's name.
		if (userCardInfo.getSPC(1) > 0)
		{
			spr = getSpr("StatThk2");
			spr.Info.Visible = true;
			spellName = getLang(CardData(b.CampNo, userCardInfo.getSPC(1)).ID);
			spr.Info.Text = spellName;
			getSpr("StatThk2a").Info.Text = string.Format(getLang(eLangTxt.TXT178), b.Atk(1), b.AtkRange(1));
			spr = getSpr("StatBtn2");
			spr.Info.Visible = true;
			spr.Info.obj = attackOptions;
			spr.Info.Value = (int)b.sp2stat;
			((ComboBox)getSpr("StatBtn2").ctrlobj).setSelectedItemIndex((int)getSpr("StatBtn2").Info.Value);
			((ComboBox)getSpr("StatBtn2").ctrlobj).onChange = OnAttackOptionChange;
		}
		else
		{
			getSpr("StatThk2").Info.Visible = false;
			getSpr("StatThk2a").Info.Visible = false;
			getSpr("StatBtn2").Info.Visible = false;
		}
		if (userCardInfo.getSPC(2) > 0)
		{
			spr = getSpr("StatThk3");
			spr.Info.Visible = true;
			spellName = getLang(CardData(b.CampNo, userCardInfo.getSPC(2)).ID);
			spr.Info.Text = spellName;
			getSpr("StatThk3a").Info.Text = string.Format(getLang(eLangTxt.TXT178), b.Atk(2), b.AtkRange(2));
			spr = getSpr("StatBtn3");
			spr.Info.Visible = true;
			spr.Info.obj = attackOptions;
			spr.Info.Value = (int)b.sp3stat;
			((ComboBox)getSpr("StatBtn3").ctrlobj).setSelectedItemIndex((int)getSpr("StatBtn3").Info.Value);
			((ComboBox)getSpr("StatBtn3").ctrlobj).onChange = OnAttackOptionChange;
		}
		else
		{
			getSpr("StatThk3").Info.Visible = false;
			getSpr("StatThk3a").Info.Visible = false;
			getSpr("StatBtn3").Info.Visible = false;
		}
	}

	/// <summary>
	/// Writes the combo selections back to currentBi; slots without a spell card keep their
	/// previous stance.
	/// </summary>
	public void OnAttackOptionChange()
	{
		UserCardInfo userCardInfo = tohorategy.deck[currentBi.CampNo - 1][currentBi.UID];
		currentBi.sp1stat = (eATKSTAT)((ComboBox)getSpr("StatBtn1").ctrlobj).GetSelectedItemIndex();
		if (userCardInfo.getSPC(1) > 0)
		{
			currentBi.sp2stat = (eATKSTAT)((ComboBox)getSpr("StatBtn2").ctrlobj).GetSelectedItemIndex();
		}
		if (userCardInfo.getSPC(2) > 0)
		{
			currentBi.sp3stat = (eATKSTAT)((ComboBox)getSpr("StatBtn3").ctrlobj).GetSelectedItemIndex();
		}
	}

	/// <summary>
	/// Clears focus, the raised state and the unit's Checked flag, then hides the status panel.
	/// </summary>
	public void eraseCharaInfo()
	{
		bRaised = false;
		if (currentBi != null)
		{
			currentBi.Checked = false;
		}
		currentBi = null;
		base.gameMgr.SM.SetVisible(getSpr("StatusPnl"), false);
	}

	public void eraseTerrInfo()
	{
		base.gameMgr.SM.SetVisible(getSpr("TerrPnl"), false);
	}

	public bool isInMap(int x, int y)
	{
		if (0 <= x && x < MAP.MapWidth && 0 <= y && y < MAP.MapHeight)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Weights cells near power spots: OptMap starts at 1, and for each power spot the square rings
	/// 1 to thlOPTIDIST - 1 multiply empty cells by 2*thlOPTIDIST - ring (7, 6, 5 with the default
	/// 4). Ring corners are visited from both a row side and a column side, so a ring-1 corner
	/// becomes 49. A cell with an object ends that m step, skipping the remaining sides for it.
	/// </summary>
	private void makeOptiMap()
	{
		for (int i = 0; i < MAP.MapWidth; i++)
		{
			for (int j = 0; j < MAP.MapHeight; j++)
			{
				OptMap[i, j] = 1;
			}
		}
		for (int k = 0; k < MAP.MapWidth * MAP.MapHeight; k++)
		{
			if (tohorategy.gi.map[k].getPowerSpot() < 0)
			{
				continue;
			}
			for (int l = 1; l < thlOPTIDIST; l++)
			{
				int spotX = k % MAP.MapWidth;
				int spotY = k / MAP.MapWidth;
				for (int m = -l; m <= l; m++)
				{
					int x = spotX + m;
					int y = spotY - l;
					if (0 <= x && x < MAP.MapWidth && 0 <= y && y < MAP.MapHeight)
					{
						if (tohorategy.gi.map[x + y * MAP.MapWidth].Obj != 0)
						{
							continue;
						}
						OptMap[x, y] *= thlOPTIDIST * 2 - l;
					}
					x = spotX + m;
					y = spotY + l;
					if (0 <= x && x < MAP.MapWidth && 0 <= y && y < MAP.MapHeight)
					{
						if (tohorategy.gi.map[x + y * MAP.MapWidth].Obj != 0)
						{
							continue;
						}
						OptMap[x, y] *= thlOPTIDIST * 2 - l;
					}
					x = spotX - l;
					y = spotY + m;
					if (0 <= x && x < MAP.MapWidth && 0 <= y && y < MAP.MapHeight)
					{
						if (tohorategy.gi.map[x + y * MAP.MapWidth].Obj != 0)
						{
							continue;
						}
						OptMap[x, y] *= thlOPTIDIST * 2 - l;
					}
					x = spotX + l;
					y = spotY + m;
					if (0 <= x && x < MAP.MapWidth && 0 <= y && y < MAP.MapHeight)
					{
						if (tohorategy.gi.map[x + y * MAP.MapWidth].Obj != 0)
						{
							continue;
						}
						OptMap[x, y] *= thlOPTIDIST * 2 - l;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each empty cell has a thlPOWERSPOT percent chance to receive object 100 to 104.
	/// </summary>
	private void deployPowerSpot()
	{
		for (int i = 0; i < MAP.MapWidth * MAP.MapHeight; i++)
		{
			if (tohorategy.gi.map[i].Obj == 0 && UnityEngine.Random.Range(0, 100) < thlPOWERSPOT)
			{
				tohorategy.gi.map[i].Obj = (byte)(100 + UnityEngine.Random.Range(0, 5));
			}
		}
	}

	/// <summary>
	/// Rebuilds build from every cell whose Obj is above 99.
	/// </summary>
	public void updateBuildCell()
	{
		build = new ArrayList();
		for (int i = 0; i < MAP.MapWidth * MAP.MapHeight; i++)
		{
			if (tohorategy.gi.map[i].Obj > 99)
			{
				build.Add(tohorategy.gi.map[i]);
			}
		}
	}

	/// <summary>
	/// Creates three sprites for each window slot: Cell (terrain, clickable), Mesh (territory
	/// border, hidden at first) and Build (object, cellW tall). Names use j + i*MapWidth, which
	/// updateMap, getSpr and calcStatus rely on and which stays unique only while cols does not
	/// exceed MapWidth.
	/// </summary>
	public void LoadMapSprite()
	{
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < cols; j++)
			{
				int rowShift = 0;
				if (i % 2 == 0)
				{
					rowShift = cellW / 2;
				}
				int cellIndex = j + i * MAP.MapWidth;
				SpriteInfo spriteInfo = new SpriteInfo();
				spriteInfo.Name = "Cell" + cellIndex;
				spriteInfo.Visible = true;
				spriteInfo.Enabled = true;
				spriteInfo.X = (j - 2) * cellW + rowShift;
				spriteInfo.Y = (i - 1) * cellH;
				spriteInfo.Type = eSpriteType.ST_PLANE;
				spriteInfo.File = "MapTerr";
				spriteInfo.Width = cellW + 12;
				spriteInfo.Height = cellH + 12;
				spriteInfo.Col = 4;
				spriteInfo.Cell = tohorategy.gi.map[cellIndex].Ter;
				// Terrain Z is layered by terrain type, so higher Ter values draw above lower
				// ones.
				spriteInfo.Z = cellIndex + tohorategy.gi.map[cellIndex].Ter * rows * cols;
				Sprite sprite = base.gameMgr.preCreateSprite(spriteInfo);
				base.gameMgr.createNewSprite(sprite);
				sprite.OnLClick = OnTerrainClick;
				spriteInfo = new SpriteInfo();
				cellIndex = j + i * MAP.MapWidth;
				spriteInfo.Name = "Mesh" + cellIndex;
				spriteInfo.Visible = false;
				spriteInfo.Enabled = true;
				spriteInfo.X = (j - 2) * cellW + rowShift;
				spriteInfo.Y = (i - 1) * cellH;
				spriteInfo.Type = eSpriteType.ST_PLANE;
				spriteInfo.File = "HEXCOLOR";
				spriteInfo.Width = cellW;
				spriteInfo.Height = cellH;
				spriteInfo.Col = 10;
				spriteInfo.Cell = 0;
				spriteInfo.Z = cellIndex + 2500;
				sprite = base.gameMgr.preCreateSprite(spriteInfo);
				base.gameMgr.createNewSprite(sprite);
				spriteInfo = new SpriteInfo();
				cellIndex = j + i * MAP.MapWidth;
				spriteInfo.Name = "Build" + cellIndex;
				spriteInfo.Visible = false;
				spriteInfo.Enabled = false;
				spriteInfo.X = (j - 2) * cellW + rowShift;
				spriteInfo.Y = (i - 1) * cellH - (cellW - cellH) + cellH;
				spriteInfo.Type = eSpriteType.ST_PLANE;
				spriteInfo.File = "MapObject";
				spriteInfo.Width = cellW;
				spriteInfo.Height = cellW;
				spriteInfo.Col = 10;
				spriteInfo.Cell = tohorategy.gi.map[cellIndex].Obj;
				spriteInfo.Z = j + i * MAP.MapWidth * 2 + 5000;
				sprite = base.gameMgr.preCreateSprite(spriteInfo);
				base.gameMgr.createNewSprite(sprite);
			}
		}
	}

	/// <summary>
	/// Fog decay for the player's camp, every 10 ticks. Visible cells (alpha above 128) lose a
	/// sight count; at 0 the alpha is set to 0, and the next lines scale it by 0.95 and floor it at
	/// 128. An expired cell therefore ends at 128 (dim), and a lit cell fades 255, 242, 229… toward
	/// that floor.
	/// </summary>
	private void updateSight()
	{
		for (int i = 0; i < MAP.MapWidth * MAP.MapHeight; i++)
		{
			if (tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[i].alpha > 128)
			{
				CampNoData(GI().PlayerID - 1).sight[i]--;
				if (CampNoData(GI().PlayerID - 1).sight[i] <= 0)
				{
					tohorategy.gi.map[i].alpha = 0;
					CampNoData(GI().PlayerID - 1).sight[i] = 0;
				}
				tohorategy.gi.map[i].alpha = (byte)(tohorategy.gi.map[i].alpha * 0.95f);
				if (tohorategy.gi.map[i].alpha < 128)
				{
					tohorategy.gi.map[i].alpha = 128;
				}
			}
		}
	}

	/// <summary>
	/// Derives the calendar from ticks: 1000 ticks per hour, 12 hours per day, 360 hours per month.
	/// TimeCount 50000 gives 50 hours: month 0, day 50 % 360 / 12 + 1 = 5, hour 2. The day is
	/// spelled with digit letters from the text entry named 漢数字.
	/// </summary>
	public void updateScore()
	{
		int totalHours = GI().TimeCount / 1000;
		int month = totalHours / 360;
		int day = totalHours % 360 / 12 + 1;
		int hour = totalHours % 12;
		int dayUnits = day % 10;
		int dayTens = day / 10;
		getSpr("TimeText").Info.Text = getLang(eLID.Txt, 131 + month) + getLangLetter(eLangTxt.漢数字, dayTens) + getLangLetter(eLangTxt.漢数字, dayUnits) + "\n" + getLang(eLID.Txt, 160 + hour);
		getSpr("ManaText1").Info.Text = CampNoData(GI().PlayerID - 1).TUE.ToString("D6");
		getSpr("ManaText2").Info.Text = CampNoData(GI().PlayerID - 1).WED.ToString("D6");
		getSpr("ManaText3").Info.Text = CampNoData(GI().PlayerID - 1).THI.ToString("D6");
		getSpr("ManaText4").Info.Text = CampNoData(GI().PlayerID - 1).FRI.ToString("D6");
		getSpr("ManaText5").Info.Text = CampNoData(GI().PlayerID - 1).SAT.ToString("D6");
		getSpr("CountText").Info.Text = (GI().TimeCount % 1000).ToString("D3");
	}

	/// <summary>
	/// Repositions all window sprites from home. The whole-cell part of home picks which map cell
	/// each slot shows and the remainder gives the pixel offset; slots outside the map are hidden.
	/// </summary>
	public void updateMap()
	{
		int scrollCol = (int)home.x / cellW;
		int scrollRow = (int)home.y / cellH;
		int scrollX = (int)home.x % cellW;
		int scrollY = (int)home.y % cellH;
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < cols; j++)
			{
				int mapX = j - scrollCol;
				int mapY = i - scrollRow;
				int slot = j + i * MAP.MapWidth;
				int cellIndex = mapX + mapY * MAP.MapWidth;
				int rowShift = 0;
				if (mapY % 2 == 0)
				{
					rowShift = cellW / 2;
				}
				Sprite cellSpr = getSpr("Cell" + slot);
				cellSpr.Info.Value = cellIndex;
				if (0 <= mapX && mapX < MAP.MapWidth && 0 <= mapY && mapY < MAP.MapHeight)
				{
					cellSpr.Info.X = (j - 2) * cellW + rowShift + scrollX;
					cellSpr.Info.Y = (i - 1) * cellH + scrollY;
					cellSpr.Info.Cell = tohorategy.gi.map[cellIndex].Ter;
					cellSpr.Info.Z = slot + tohorategy.gi.map[cellIndex].Ter * cols * rows;
					cellSpr.Info.Visible = true;
					// Opacity comes from the cell's fog alpha unless Reveal is on; fully
					// transparent cells have their Z pushed up by 40001.
					cellSpr.Info.Alpha = ((tohorategy.sysInfo.Reveal != 0) ? 255f : ((tohorategy.gi.map[cellIndex].alpha | HIDDEN) / 255f));
					base.gameMgr.changeZorder(cellSpr);
					if (cellSpr.Info.Alpha == 0f)
					{
						cellSpr.Info.Z += 40001;
					}
				}
				else
				{
					cellSpr.Info.Visible = false;
				}
				Sprite meshSpr = getSpr("Mesh" + slot);
				if (0 <= mapX && mapX < MAP.MapWidth && 0 <= mapY && mapY < MAP.MapHeight)
				{
					meshSpr.Info.X = (j - 2) * cellW + rowShift + scrollX + 6;
					meshSpr.Info.Y = (i - 1) * cellH + scrollY + 6;
					// Border overlay: Mask selects the image of edges that touch another owner,
					// tinted with the owner's camp color, and it is hidden under fog.
					if (tohorategy.gi.map[cellIndex].Ocp > 0 && tohorategy.gi.map[cellIndex].Mask > 0)
					{
						meshSpr.Info.Cell = tohorategy.gi.map[cellIndex].Mask;
						meshSpr.Info.Red = CampColor[tohorategy.gi.map[cellIndex].Ocp - 1].r;
						meshSpr.Info.Green = CampColor[tohorategy.gi.map[cellIndex].Ocp - 1].g;
						meshSpr.Info.Blue = CampColor[tohorategy.gi.map[cellIndex].Ocp - 1].b;
						meshSpr.Info.Enabled = false;
						meshSpr.Info.Visible = ((tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[cellIndex].alpha < 128) ? false : true);
					}
					else
					{
						meshSpr.Info.Visible = false;
					}
				}
				else
				{
					meshSpr.Info.Visible = false;
				}
				Sprite buildSpr = getSpr("Build" + slot);
				if (0 <= mapX && mapX < MAP.MapWidth && 0 <= mapY && mapY < MAP.MapHeight)
				{
					buildSpr.Info.X = (j - 2) * cellW + rowShift + scrollX + 6;
					buildSpr.Info.Y = (i - 1) * cellH - (cellW - cellH) + scrollY + 6;
					if (tohorategy.gi.map[cellIndex].Obj > 0)
					{
						buildSpr.Info.Cell = tohorategy.gi.map[cellIndex].Obj;
						buildSpr.Info.Visible = true;
						buildSpr.Info.Value = cellIndex;
						// Under fog, buildings are drawn at fog alpha times (UCRate + 1)/2, so a
						// building at 0 construction progress is half as opaque as a finished one.
						buildSpr.Info.Alpha = ((tohorategy.sysInfo.Reveal == 0) ? (tohorategy.gi.map[cellIndex].alpha / 255f * (tohorategy.gi.map[cellIndex].UCRate + 1f) / 2f) : 255f);
					}
					else
					{
						buildSpr.Info.Visible = false;
					}
				}
				else
				{
					buildSpr.Info.Visible = false;
				}
			}
		}
		foreach (ButaiInfo bi in GI().butai)
		{
			bool childrenChanged = false;
			Sprite charaSpr = getSpr(bi.ID);
			Sprite shadowSpr = getSpr(bi.ID + "s");
			if (charaSpr == null)
			{
				DebugLog(bi.ID + " is null");
			}
			// Units with the RESIDENT or DEAD bit are hidden and skipped.
			if ((bi.STAT & eSTAT.RESIDENT) == eSTAT.RESIDENT || (bi.STAT & eSTAT.DEAD) == eSTAT.DEAD)
			{
				charaSpr.Info.Visible = false;
				shadowSpr.Info.Visible = false;
				continue;
			}
			int viewX = bi.X + scrollCol;
			int viewY = bi.Y + scrollRow;
			int rowShift = 0;
			if (bi.Y % 2 == 0)
			{
				rowShift = cellW / 2;
			}
			int leftX = -1 * scrollCol;
			int topY = -1 * scrollRow;
			if (leftX <= bi.X && bi.X < leftX + cols && topY <= bi.Y && bi.Y < topY + rows)
			{
				// Bobbing phase advances 30 degrees per redraw. Flying units are raised by sin*8 -
				// 32, so they drift between 40 and 24 pixels above ground level.
				bi.degree += 30;
				if (bi.degree > 360)
				{
					bi.degree -= 360;
				}
				int flying = 0;
				if (bi.isFlying())
				{
					flying = 1;
				}
				// The animation frame toggles only when TickCount % 3 is 0, so frame changes are
				// irregular rather than every redraw.
				if (Environment.TickCount % 3 == 0)
				{
					if (charaSpr.Info.Cell == 0)
					{
						charaSpr.Info.Cell = ((!bi.isIdle()) ? 1 : 2);
					}
					else
					{
						charaSpr.Info.Cell = 0;
					}
				}
				charaSpr.Info.X = (viewX - 2) * cellW + rowShift + scrollX + 6;
				charaSpr.Info.Y = (viewY - 1) * cellH - (cellW - cellH) + scrollY + 6 + (short)(Mathf.Sin((float)Math.PI / 180f * bi.degree) * 8f - 32f) * flying;
				charaSpr.Info.Z = viewX + viewY * MAP.MapWidth * 2 + 5000 + MAP.MapWidth;
				charaSpr.Info.Visible = ((tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[bi.X + bi.Y * MAP.MapWidth].alpha <= 128) ? false : true);
				base.gameMgr.changeZorder(charaSpr);
				int index = bi.X + bi.Y * MAP.MapWidth;
				if (bi.isAlive())
				{
					charaSpr.Info.Alpha = ((!tohorategy.gi.map[index].isAltarOrCapital()) ? 1f : 0.7f);
				}
				shadowSpr.Info.X = charaSpr.Info.X;
				shadowSpr.Info.Y = (viewY - 1) * cellH - (cellW - cellH) + scrollY + 6;
				shadowSpr.Info.Z = charaSpr.Info.Z - 1;
				shadowSpr.Info.Visible = charaSpr.Info.Visible;
				base.gameMgr.changeZorder(shadowSpr);
				// HP and MP bar sprites exist only while the unit is Checked: they are created on
				// first need, resized each redraw (50 px at full), and deleted when the flag is
				// cleared.
				if (bi.Hpbar == null && bi.Checked)
				{
					bool show = (tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[bi.X + bi.Y * MAP.MapWidth].alpha < byte.MaxValue) ? false : true;
					int hpWidth = bi.HP * 50 / bi.getMaxHP();
					bi.Hpbar = MakeSprite(charaSpr.Info.Name + "Hpbar", "FrmSlg", 23, 0, hpWidth, 4, 458, 152, hpWidth, 4, 0, 0, show, charaSpr, eGAMEMODE.GM_MAP);
					int mpWidth = bi.MP * 50 / bi.getMaxMP();
					bi.Mpbar = MakeSprite(charaSpr.Info.Name + "Mpbar", "FrmSlg", 23, 4, mpWidth, 4, 458, 156, mpWidth, 4, 0, 0, show, charaSpr, eGAMEMODE.GM_MAP);
					childrenChanged = true;
				}
				if (bi.Hpbar != null)
				{
					if (bi.Checked)
					{
						int hpWidth = bi.HP * 50 / bi.getMaxHP();
						bi.Hpbar.Info.Width = hpWidth;
						bi.Hpbar.Info.UW = hpWidth;
						bi.Hpbar.Info.scaleU = 1f;
						bi.Hpbar.Info.Visible = true;
						int mpWidth = bi.MP * 50 / bi.getMaxMP();
						bi.Mpbar.Info.Width = mpWidth;
						bi.Mpbar.Info.UW = mpWidth;
						bi.Mpbar.Info.scaleU = 1f;
						bi.Mpbar.Info.Visible = false;
						childrenChanged = true;
					}
					else
					{
						charaSpr.ChildList.Remove(bi.Hpbar);
						charaSpr.ChildList.Remove(bi.Mpbar);
						base.gameMgr.deleteSprite(bi.Hpbar);
						base.gameMgr.deleteSprite(bi.Mpbar);
						bi.Hpbar = null;
						bi.Mpbar = null;
						childrenChanged = true;
					}
				}
				// While DOING, an action icon ("sub") and a progress bar ("prg") are attached as
				// children. The bar width is DoingRate pixels (0 to 100), and a sound plays on the
				// icon's frame 3 for the player's units; both sprites are deleted once DOING
				// clears.
				if (bi.sprStat == null && (bi.STAT & eSTAT.DOING) == eSTAT.DOING)
				{
					SpriteInfo spriteInfo = new SpriteInfo();
					spriteInfo.Name = charaSpr.Info.Name + "sub";
					spriteInfo.Type = eSpriteType.ST_PLANE;
					spriteInfo.File = "Anim_Action";
					spriteInfo.Width = 64;
					spriteInfo.Height = 64;
					spriteInfo.U = (((bi.STAT & eSTAT.PRAYING) == eSTAT.PRAYING) ? 128 : 0);
					spriteInfo.V = 0;
					spriteInfo.Col = 2;
					spriteInfo.Cell = 0;
					spriteInfo.X = 0;
					spriteInfo.Y = -16;
					spriteInfo.Z = charaSpr.Info.Z + 1;
					spriteInfo.Visible = ((tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[bi.X + bi.Y * MAP.MapWidth].alpha < byte.MaxValue) ? false : true);
					spriteInfo.Enabled = false;
					Sprite statSpr = base.gameMgr.preCreateSprite(spriteInfo);
					base.gameMgr.createNewSprite(eGAMEMODE.GM_MAP, statSpr);
					bi.sprStat = statSpr;
					charaSpr.Info.Affiliation = UID;
					charaSpr.ChildList.Add(statSpr);
					spriteInfo = new SpriteInfo();
					spriteInfo.Name = charaSpr.Info.Name + "prg";
					spriteInfo.Type = eSpriteType.ST_PLANE;
					spriteInfo.File = "FrmSlg";
					spriteInfo.Width = 1;
					spriteInfo.Height = 8;
					spriteInfo.UW = 100;
					spriteInfo.VH = 8;
					spriteInfo.U = 558;
					spriteInfo.V = 104;
					spriteInfo.Col = 0;
					spriteInfo.Cell = 0;
					spriteInfo.X = 0;
					spriteInfo.Y = 88;
					spriteInfo.Z = charaSpr.Info.Z + 2;
					spriteInfo.Visible = ((tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[bi.X + bi.Y * MAP.MapWidth].alpha < byte.MaxValue) ? false : true);
					spriteInfo.Enabled = false;
					Sprite progressSpr = base.gameMgr.preCreateSprite(spriteInfo);
					base.gameMgr.createNewSprite(eGAMEMODE.GM_MAP, progressSpr);
					charaSpr.ChildList.Add(progressSpr);
					statSpr.Info.obj = progressSpr;
					childrenChanged = true;
				}
				if (bi.sprStat != null)
				{
					childrenChanged = true;
					if ((bi.STAT & eSTAT.DOING) == eSTAT.DOING)
					{
						bi.sprStat.Info.Cell++;
						bi.sprStat.Info.Visible = ((tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[bi.X + bi.Y * MAP.MapWidth].alpha < byte.MaxValue) ? false : true);
						if (bi.sprStat.Info.Cell > 3)
						{
							bi.sprStat.Info.Cell = 0;
						}
						Sprite progressSpr = (Sprite)bi.sprStat.Info.obj;
						progressSpr.Info.Visible = ((tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[bi.X + bi.Y * MAP.MapWidth].alpha < byte.MaxValue) ? false : true);
						progressSpr.Info.Width = bi.DoingRate;
						progressSpr.Info.UW = bi.DoingRate;
						progressSpr.Info.scaleU = 1f;
						if (bi.CampNo == GI().PlayerID && bi.sprStat.Info.Cell == 3)
						{
							if ((bi.STAT & eSTAT.PRAYING) == eSTAT.PRAYING)
							{
								base.gameMgr.PlaySe("se092");
							}
							else
							{
								base.gameMgr.PlaySe("se091");
							}
						}
					}
					else
					{
						Sprite childSpr = getSpr(charaSpr.Info.Name + "sub");
						charaSpr.ChildList.Remove(childSpr);
						base.gameMgr.deleteSprite(childSpr);
						bi.sprStat = null;
						childSpr = getSpr(charaSpr.Info.Name + "prg");
						charaSpr.ChildList.Remove(childSpr);
						base.gameMgr.deleteSprite(childSpr);
						childrenChanged = true;
					}
				}
			}
			else
			{
				charaSpr.Info.Visible = false;
				shadowSpr.Info.Visible = false;
				if (bi.sprStat != null)
				{
					bi.sprStat.Info.Visible = false;
					((Sprite)bi.sprStat.Info.obj).Info.Visible = false;
				}
				if (bi.Hpbar != null)
				{
					bi.Hpbar.Info.Visible = false;
					bi.Mpbar.Info.Visible = false;
				}
			}
			if (childrenChanged)
			{
				charaSpr.updateChildPosition();
			}
		}
		// DestCursor follows the target cell while visible; when hidden it is parked at x 1024.
		Sprite cursorSpr = getSpr("DestCursor");
		if (cursorSpr.Info.Visible)
		{
			int viewX = (int)target.x + scrollCol;
			int viewY = (int)target.y + scrollRow;
			int rowShift = 0;
			if ((int)target.y % 2 == 0)
			{
				rowShift = cellW / 2;
			}
			int leftX = -1 * scrollCol;
			int topY = -1 * scrollRow;
			if (leftX <= target.x && target.x < leftX + cols && topY <= target.y && target.y < topY + rows)
			{
				cursorSpr.Info.X = (viewX - 2) * cellW + rowShift + scrollX + 6;
				cursorSpr.Info.Y = (viewY - 1) * cellH - (cellW - cellH) + scrollY + 6;
				cursorSpr.Info.Z = viewX + viewY * MAP.MapWidth * 2 + 5000 + MAP.MapWidth;
				cursorSpr.Info.Visible = true;
				base.gameMgr.changeZorder(cursorSpr);
			}
			else
			{
				cursorSpr.Info.Visible = false;
			}
		}
		else
		{
			getSpr("DestCursor").Info.X = 1024;
		}
	}

	/// <summary>
	/// Rebuilds collect from the player's units whose cell rectangle overlaps the dragged
	/// rectangle; the corners are swapped first so any drag direction works, and every unit's
	/// Checked flag is reset before selecting.
	/// </summary>
	private void collectButaiInRect(int x, int y, int dx, int dy)
	{
		if (dx < x)
		{
			Common.Swap(ref x, ref dx);
		}
		if (dy < y)
		{
			Common.Swap(ref y, ref dy);
		}
		collect = new ArrayList();
		foreach (ButaiInfo bi in GI().butai)
		{
			bi.Checked = false;
		}
		foreach (ButaiInfo bi in GI().butai)
		{
			if (!bi.Checked && bi.CampNo == GI().PlayerID)
			{
				Vector2 pos = chgMAPXY2XY(bi.X, bi.Y);
				pos.y -= 36f;
				if (Common.OverlapRect(new Rect((int)pos.x, (int)pos.y + (cellW - cellH), cellW, cellH), new Rect(x, y, dx - x, dy - y)))
				{
					DebugLog("overlap x,y=(" + pos.x + ", " + (pos.y + (cellW - cellH)) + ") - x,y=(" + (pos.x + cellW) + ", " + (pos.y + cellW) + " IN x,y=(" + x + ", " + y + ") - x,y=(" + dx + ", " + dy + ")");
					bi.Checked = true;
					collect.Add(bi);
				}
			}
		}
	}

	/// <summary>
	/// Territory must be recomputed before the border masks, and both before the sprites are
	/// redrawn.
	/// </summary>
	public void DrawMap()
	{
		updateTerritory();
		updateTerritoryCell();
		updateMap();
		updateBuildColor();
	}

	public void LoadBuild()
	{
	}

	public void updateBuildColor()
	{
	}

	/// <summary>
	/// Creates the unit sprite (named by unit ID) and its shadow (ID + "s", tinted with the camp
	/// color); both start hidden, and updateMap shows them.
	/// </summary>
	public bool makeCharaSprite(string no, ButaiInfo bi)
	{
		bool result = false;
		SpriteInfo spriteInfo = new SpriteInfo();
		spriteInfo.Name = bi.ID;
		spriteInfo.Visible = false;
		spriteInfo.Enabled = false;
		spriteInfo.Type = eSpriteType.ST_PLANE;
		spriteInfo.File = "Chara/" + no;
		spriteInfo.Width = cellW;
		spriteInfo.Height = cellW;
		spriteInfo.Col = 2;
		spriteInfo.Cell = 0;
		spriteInfo.UW = 0;
		spriteInfo.VH = 0;
		Sprite sprite = base.gameMgr.preCreateSprite(spriteInfo);
		base.gameMgr.createNewSprite(sprite);
		spriteInfo = new SpriteInfo();
		spriteInfo.Name = bi.ID + "s";
		spriteInfo.Visible = false;
		spriteInfo.Enabled = false;
		spriteInfo.Type = eSpriteType.ST_PLANE;
		spriteInfo.File = "Shadow";
		spriteInfo.Width = cellW;
		spriteInfo.Height = cellW;
		spriteInfo.Col = 0;
		spriteInfo.Cell = 0;
		spriteInfo.Red = CampColor[bi.CampNo - 1].r;
		spriteInfo.Green = CampColor[bi.CampNo - 1].g;
		spriteInfo.Blue = CampColor[bi.CampNo - 1].b;
		spriteInfo.U = 0;
		spriteInfo.V = 0;
		spriteInfo.UW = 0;
		spriteInfo.VH = 0;
		sprite = base.gameMgr.preCreateSprite(spriteInfo);
		base.gameMgr.createNewSprite(sprite);
		result = true;
		return result;
	}

	/// <summary>
	/// Creates a unit sprite from an .nzs package only when that file exists under
	/// Application.dataPath; returns whether it did.
	/// </summary>
	public bool makeCharaSpriteNZS(int no, string bid)
	{
		bool result = false;
		string path = Application.dataPath + "/Chara/Chara" + no.ToString("D3") + ".nzs";
		if (File.Exists(path))
		{
			SpriteInfo spriteInfo = new SpriteInfo();
			spriteInfo.Name = bid;
			spriteInfo.Visible = false;
			spriteInfo.Enabled = false;
			spriteInfo.Type = eSpriteType.ST_PLANE;
			spriteInfo.File = "#Chara/Chara" + no.ToString("D3") + "#Chara" + no.ToString("D3") + ".png";
			spriteInfo.Width = cellW;
			spriteInfo.Height = cellW;
			spriteInfo.Col = 2;
			spriteInfo.Cell = 0;
			Sprite sprite = base.gameMgr.preCreateSprite(spriteInfo);
			base.gameMgr.createNewSprite(sprite);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Recomputes ownership. Per-camp influence and magic rate are reset, then every finished
	/// building with a positive Range floods influence through SetUnderInfl. Each cell without an
	/// altar or capital goes to the camp with the strictly highest influence, so ties go to the
	/// lower camp number, and cells with no influence keep their owner. Fog is also decayed here
	/// like in updateSight, but without the 128 floor.
	/// </summary>
	public void updateTerritory()
	{
		for (int i = 0; i < MAP.MapWidth * MAP.MapHeight; i++)
		{
			tohorategy.gi.map[i].Own = new byte[27];
			tohorategy.gi.map[i].MgcRate = new byte[27];
			if (tohorategy.sysInfo.Reveal == 0 && tohorategy.gi.map[i].alpha > 0)
			{
				CampNoData(GI().PlayerID - 1).sight[i]--;
				if (CampNoData(GI().PlayerID - 1).sight[i] <= 0)
				{
					tohorategy.gi.map[i].alpha = 0;
				}
				tohorategy.gi.map[i].alpha = (byte)(tohorategy.gi.map[i].alpha * 0.95f);
			}
		}
		for (int j = 0; j < build.Count; j++)
		{
			CellInfo cellInfo = (CellInfo)build[j];
			int range = ((TOHORATEGY)base.gameMgr).buildInfo[cellInfo.Obj + 13].Range;
			if (range <= 0 || cellInfo.UnderC != cellInfo.UnderCMax)
			{
				continue;
			}
			int magicLevel = 0;
			// Only MAGIC buildings give cells a magic rate (building level - 1), which calcBOP
			// uses as an income multiplier.
			if (((TOHORATEGY)base.gameMgr).buildInfo[cellInfo.Obj + 13].bldCap == eBldCap.MAGIC)
			{
				magicLevel = ((TOHORATEGY)base.gameMgr).buildInfo[cellInfo.Obj + 13].level - 1;
			}
			SetUnderInfl(cellInfo.X, cellInfo.Y, cellInfo.Ocp, range, magicLevel);
		}
		for (int k = 0; k < MAP.MapWidth * MAP.MapHeight; k++)
		{
			if (GI().map[k].getAltar() >= 0 || GI().map[k].getCapital() >= 0)
			{
				continue;
			}
			int maxInfl = 0;
			int owner = -1;
			for (int l = 0; l < GI().camp.Count; l++)
			{
				if (maxInfl < tohorategy.gi.map[k].Own[l + 1])
				{
					owner = l + 1;
					maxInfl = tohorategy.gi.map[k].Own[l + 1];
				}
			}
			if (owner > 0)
			{
				tohorategy.gi.map[k].Ocp = (byte)owner;
			}
		}
	}

	/// <summary>
	/// For each owned cell, builds a 6-bit mask of neighbors with the same owner (1 left-up, 2
	/// left, 4 left-down, 8 right-down, 16 right, 32 right-up) and stores its inverse, so set bits
	/// are border edges. A cell surrounded by its own camp gets 0 and its border sprite stays
	/// hidden; off-map neighbors come back as blank cells.
	/// </summary>
	public void updateTerritoryCell()
	{
		for (int i = 0; i < MAP.MapHeight; i++)
		{
			for (int j = 0; j < MAP.MapWidth; j++)
			{
				CellInfo cellInfo = tohorategy.gi.map[j + i * MAP.MapWidth];
				byte sameOwner = 0;
				if (cellInfo.Ocp == 0)
				{
					continue;
				}
				if (getAroundCellInfo(j, i, eAround.LEFTUP).Ocp == cellInfo.Ocp)
				{
					sameOwner |= 1;
				}
				if (getAroundCellInfo(j, i, eAround.LEFT).Ocp == cellInfo.Ocp)
				{
					sameOwner |= 2;
				}
				if (getAroundCellInfo(j, i, eAround.LEFTDOWN).Ocp == cellInfo.Ocp)
				{
					sameOwner |= 4;
				}
				if (getAroundCellInfo(j, i, eAround.RIGHTDOWN).Ocp == cellInfo.Ocp)
				{
					sameOwner |= 8;
				}
				if (getAroundCellInfo(j, i, eAround.RIGHT).Ocp == cellInfo.Ocp)
				{
					sameOwner |= 0x10;
				}
				if (getAroundCellInfo(j, i, eAround.RIGHTUP).Ocp == cellInfo.Ocp)
				{
					sameOwner |= 0x20;
				}
				cellInfo.Mask = (byte)(sameOwner ^ 0x3F);
			}
		}
	}

	/// <summary>
	/// Creates a unit from deck card uid. Its ID is "B_" + camp number + a 4-digit counter, for
	/// example camp 2 with counter 7 gives "B_20007". It starts RESIDENT (hidden) until placed, and
	/// its sprites are created at once.
	/// </summary>
	public ButaiInfo entryButai(int campno, int uid)
	{
		UserCardInfo userCardInfo = CardData(campno, uid);
		ButaiInfo butaiInfo = new ButaiInfo();
		butaiInfo.ID = "B_" + campno + GI().ButaiCount[campno - 1].ToString("D4");
		GI().ButaiCount[campno - 1]++;
		butaiInfo.UID = uid;
		butaiInfo.STAT = eSTAT.RESIDENT;
		butaiInfo.HP = userCardInfo.HP;
		butaiInfo.MP = userCardInfo.MP;
		butaiInfo.WEAPON = userCardInfo.WEAPON;
		butaiInfo.ARMOR = userCardInfo.ARMOR;
		butaiInfo.ITEM = userCardInfo.ITEM;
		butaiInfo.sp1stat = eATKSTAT.ALWAYS;
		// Slot 1 always starts as ALWAYS and slot 3 as TARGET; player units also start slot 2 as
		// TARGET.
		if (campno == GI().PlayerID)
		{
			butaiInfo.sp2stat = eATKSTAT.TARGET;
		}
		else
		{
			butaiInfo.sp1stat = eATKSTAT.ALWAYS;
		}
		butaiInfo.sp3stat = eATKSTAT.TARGET;
		butaiInfo.CampNo = campno;
		butaiInfo.CallSign = getLang(userCardInfo.ID);
		butaiInfo.degree = UnityEngine.Random.Range(0, 360);
		butaiInfo.setCardList(tohorategy.deck[campno - 1]);
		makeCharaSprite(userCardInfo.ID, butaiInfo);
		GI().butai.Add(butaiInfo);
		return butaiInfo;
	}

	/// <summary>
	/// Reuses the deck card with this ID when there is one, otherwise adds a new card built from
	/// the card data.
	/// </summary>
	private UserCardInfo entryProductiveCard(int campno, string cid)
	{
		int existing = tohorategy.deck[campno - 1].Indexof(cid);
		if (existing >= 0)
		{
			return tohorategy.deck[campno - 1][existing];
		}
		CardInfo cardInfo = tohorategy.CharaData(cid);
		int index = tohorategy.deck[campno - 1].AddNew(cardInfo);
		return tohorategy.deck[campno - 1][index];
	}

	/// <summary>
	/// Like entryButai, but for summoned or upgraded units: the card may be new, the call sign gets
	/// the current unit count appended, and slot 3 starts as SKILLED.
	/// </summary>
	public ButaiInfo entryProductiveButai(int campno, string cid)
	{
		UserCardInfo userCardInfo = entryProductiveCard(campno, cid);
		ButaiInfo butaiInfo = new ButaiInfo();
		butaiInfo.ID = "B_" + campno + GI().ButaiCount[campno - 1].ToString("D4");
		butaiInfo.UID = userCardInfo.UID;
		butaiInfo.STAT = eSTAT.RESIDENT;
		butaiInfo.HP = userCardInfo.HP;
		butaiInfo.MP = userCardInfo.MP;
		butaiInfo.WEAPON = userCardInfo.WEAPON;
		butaiInfo.ARMOR = userCardInfo.ARMOR;
		butaiInfo.ITEM = userCardInfo.ITEM;
		butaiInfo.sp1stat = eATKSTAT.ALWAYS;
		butaiInfo.sp2stat = eATKSTAT.TARGET;
		butaiInfo.sp3stat = eATKSTAT.SKILLED;
		butaiInfo.CampNo = campno;
		butaiInfo.CallSign = getLang(userCardInfo.ID) + GI().butai.Count;
		butaiInfo.degree = UnityEngine.Random.Range(0, 360);
		butaiInfo.setCardList(tohorategy.deck[campno - 1]);
		makeCharaSprite(userCardInfo.ID, butaiInfo);
		GI().butai.Add(butaiInfo);
		GI().ButaiCount[campno - 1]++;
		DebugLog("entryButai " + butaiInfo.ID);
		return butaiInfo;
	}

	/// <summary>
	/// After a load, gives each unit a new bobbing phase, reattaches its deck card list and
	/// recreates its sprites.
	/// </summary>
	public void reentryButai()
	{
		foreach (ButaiInfo bi in GI().butai)
		{
			UserCardInfo userCardInfo = CardData(bi.CampNo, bi.UID);
			bi.degree = UnityEngine.Random.Range(0, 360);
			bi.setCardList(tohorategy.deck[bi.CampNo - 1]);
			makeCharaSprite(userCardInfo.ID, bi);
		}
	}

	public ButaiInfo getButaiInfo(string id)
	{
		foreach (ButaiInfo bi in GI().butai)
		{
			if (bi.ID == id)
			{
				return bi;
			}
		}
		return new ButaiInfo();
	}

	/// <summary>
	/// Returns the unit with the highest Z on the cell, or a blank unit when the cell is empty.
	/// </summary>
	public ButaiInfo getButaiInfo(int x, int y)
	{
		ButaiInfo result = new ButaiInfo();
		foreach (ButaiInfo bi in GI().butai)
		{
			if (bi.X == x && bi.Y == y && result.Z < bi.Z)
			{
				result = bi;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the highest unit on the cell strictly below height z; OnCharaClick uses it to step
	/// down to a lower unit on the same cell.
	/// </summary>
	public ButaiInfo getButaiInfo(int x, int y, int z)
	{
		ButaiInfo result = new ButaiInfo();
		foreach (ButaiInfo bi in GI().butai)
		{
			if (bi.X == x && bi.Y == y && result.Z < bi.Z && bi.Z < z)
			{
				result = bi;
			}
		}
		return result;
	}

	/// <summary>
	/// Neighbor lookup for the offset-row layout: even rows are shifted right, so their diagonal
	/// neighbors are at x and x+1, while odd rows use x-1 and x. Off-map neighbors return a blank
	/// cell.
	/// </summary>
	public CellInfo getAroundCellInfo(int x, int y, eAround ard)
	{
		int dx = 0;
		int dy = 0;
		switch (ard)
		{
		case eAround.LEFTUP:
			if (y % 2 == 0)
			{
				dx = 0;
				dy = -1;
			}
			else
			{
				dx = -1;
				dy = -1;
			}
			break;
		case eAround.RIGHTUP:
			if (y % 2 == 0)
			{
				dx = 1;
				dy = -1;
			}
			else
			{
				dx = 0;
				dy = -1;
			}
			break;
		case eAround.LEFT:
			dx = -1;
			dy = 0;
			break;
		case eAround.RIGHT:
			dx = 1;
			dy = 0;
			break;
		case eAround.LEFTDOWN:
			if (y % 2 == 0)
			{
				dx = 0;
				dy = 1;
			}
			else
			{
				dx = -1;
				dy = 1;
			}
			break;
		case eAround.RIGHTDOWN:
			if (y % 2 == 0)
			{
				dx = 1;
				dy = 1;
			}
			else
			{
				dx = 0;
				dy = 1;
			}
			break;
		}
		if (0 <= x + dx && x + dx < MAP.MapWidth && 0 <= y + dy && y + dy < MAP.MapHeight)
		{
			return tohorategy.gi.map[x + dx + (y + dy) * MAP.MapWidth];
		}
		return new CellInfo();
	}

	/// <summary>
	/// Recursive flood of camp influence: a cell takes infl and rate when infl is at least its
	/// stored value for that camp, then passes infl - 1 to its six neighbors until infl reaches 1.
	/// Range 3 gives 3 at the center, 2 on the first ring and 1 on the second.
	/// </summary>
	public void SetUnderInfl(int x, int y, int cmp, int infl, int rate)
	{
		if (x < 0 || y < 0 || MAP.MapWidth - 1 < x || MAP.MapHeight - 1 < y || infl < tohorategy.gi.map[x + y * MAP.MapWidth].Own[cmp])
		{
			return;
		}
		tohorategy.gi.map[x + y * MAP.MapWidth].Own[cmp] = (byte)infl;
		tohorategy.gi.map[x + y * MAP.MapWidth].MgcRate[cmp] = (byte)rate;
		if (infl > 1)
		{
			if (y % 2 == 0)
			{
				SetUnderInfl(x, y - 1, cmp, infl - 1, rate);
			}
			else
			{
				SetUnderInfl(x - 1, y - 1, cmp, infl - 1, rate);
			}
			SetUnderInfl(x - 1, y, cmp, infl - 1, rate);
			if (y % 2 == 0)
			{
				SetUnderInfl(x, y + 1, cmp, infl - 1, rate);
			}
			else
			{
				SetUnderInfl(x - 1, y + 1, cmp, infl - 1, rate);
			}
			if (y % 2 == 0)
			{
				SetUnderInfl(x + 1, y + 1, cmp, infl - 1, rate);
			}
			else
			{
				SetUnderInfl(x, y + 1, cmp, infl - 1, rate);
			}
			SetUnderInfl(x + 1, y, cmp, infl - 1, rate);
			if (y % 2 == 0)
			{
				SetUnderInfl(x + 1, y - 1, cmp, infl - 1, rate);
			}
			else
			{
				SetUnderInfl(x, y - 1, cmp, infl - 1, rate);
			}
		}
	}

	private void setEventTrigger()
	{
		getSpr("ToolIcon1").OnLClick = OnSysMenuClick;
		getSpr("ToolIcon2").OnLClick = OnDatabaseClick;
		getSpr("ToolIcon3").OnLClick = OnTimeClick;
		getSpr("AnimClock").OnLClick = OnTimeClick;
	}

	/// <summary>
	/// Records the press time once per press and arms dragging from the current cursor.
	/// </summary>
	public override void OnLButtonDown(object obj)
	{
		base.OnLButtonDown(obj);
		if (nInLongPressing < 0)
		{
			nInLongPressing = Environment.TickCount;
		}
		bMapDrag = true;
		DragPos = base.gameMgr.nowCursor;
	}

	/// <summary>
	/// Releasing the button ends dragging, long-press timing and any rubber-band selection.
	/// </summary>
	public override void OnLButtonUp(object obj)
	{
		base.OnLButtonUp(obj);
		bMapDrag = false;
		bMapDragging = false;
		nInLongPressing = -1;
		if (bInLongPressing)
		{
			bInLongPressing = false;
			getSpr("RECT").Info.Visible = false;
		}
	}

	/// <summary>
	/// While selecting, stretches the RECT sprite between the press point and the cursor
	/// (normalizing negative sizes and scaling to the texture's UW/VH) and reselects units.
	/// Otherwise, while the button is held, the map scrolls by the cursor delta with the same
	/// clamps as the keys. DragPos is updated every move so deltas stay incremental.
	/// </summary>
	public override void OnMouseMove(object obj)
	{
		if (bInLongPressing)
		{
			Sprite spr = getSpr("RECT");
			spr.Info.Visible = true;
			spr.Info.X = (int)DragPos.x;
			spr.Info.Y = (int)DragPos.y;
			spr.Info.Width = (int)(base.gameMgr.nowCursor.x - DragPos.x);
			spr.Info.Height = (int)(base.gameMgr.nowCursor.y - DragPos.y);
			if (spr.Info.Width < 0)
			{
				spr.Info.X += spr.Info.Width;
				spr.Info.Width *= -1;
			}
			if (spr.Info.Height < 0)
			{
				spr.Info.Y += spr.Info.Height;
				spr.Info.Height *= -1;
			}
			spr.Info.scaleU = (float)spr.Info.Width / spr.Info.UW;
			spr.Info.scaleV = (float)spr.Info.Height / spr.Info.VH;
			collectButaiInRect((int)DragPos.x, (int)DragPos.y, (int)base.gameMgr.nowCursor.x, (int)base.gameMgr.nowCursor.y);
			if (collect.Count > 0)
			{
				openMassComPanel();
			}
		}
		else if (bMapDrag)
		{
			bMapDragging = true;
			Vector3 delta = base.gameMgr.nowCursor - DragPos;
			home.x += (int)delta.x;
			home.y += (int)delta.y;
			if (home.x > cellW)
			{
				home.x = cellW;
			}
			if ((cols - MAP.MapWidth - 1) * cellW - cellW / 2 + 6 > home.x)
			{
				home.x = (cols - MAP.MapWidth - 1) * cellW - cellW / 2 + 6;
			}
			if (home.y > cellH * 2)
			{
				home.y = cellH * 2;
			}
			if ((rows - MAP.MapHeight - 1) * cellH > home.y)
			{
				home.y = (rows - MAP.MapHeight - 1) * cellH;
			}
			DragPos = base.gameMgr.nowCursor;
			updateMap();
			if ((stat & eGameStatus.Summoning) == eGameStatus.Summoning)
			{
				SummonMode(summonInfo.butai, summonInfo.summonID, false);
			}
		}
	}

	public bool OnScrollArrowButtonDown(object obj)
	{
		OnMouseMove(obj);
		return true;
	}

	/// <summary>
	/// Hides the panel's speech bubble and captures a screenshot into the save folder under
	/// persistentDataPath (a root-relative path on Android), then starts the delay in bTrigSysCfg
	/// so the dialog opens a couple of frames later.
	/// </summary>
	public bool OnSysMenuClick(object obj)
	{
		base.gameMgr.PlaySe("se099");
		CtrlPnl.EraseFuki();
		string dataPath = Application.persistentDataPath;
		if (Application.platform == RuntimePlatform.Android)
		{
			dataPath = string.Empty;
		}
		Application.CaptureScreenshot(dataPath + "/GYDNSave/temp.", 1);
		bTrigSysCfg = 1;
		return true;
	}

	/// <summary>
	/// Toggles between running and stopped time and swaps the clock icon; any other status is left
	/// unchanged.
	/// </summary>
	public bool OnTimeClick(object obj)
	{
		base.gameMgr.PlaySe("se015");
		switch (stat)
		{
		case eGameStatus.TimeGoes:
			getSpr("ToolIcon3").Info.Visible = true;
			getSpr("AnimClock").Info.Visible = false;
			stat = eGameStatus.TimeStopped;
			break;
		case eGameStatus.TimeStopped:
			getSpr("ToolIcon3").Info.Visible = false;
			getSpr("AnimClock").Info.Visible = true;
			getSpr("AnimClock").startAnime(0, 6, 0f, true);
			stat = eGameStatus.TimeGoes;
			break;
		}
		return true;
	}

	public bool OnDatabaseClick(object obj)
	{
		base.gameMgr.PlaySe("se099");
		OverlapMode(eGAMEMODE.GM_CampInfoDLG);
		((GM_CampInfoDLG)base.gameMgr.CurrentMode).setMap(this);
		return true;
	}

	/// <summary>
	/// The clicked cell sprite's Value holds the map index set by updateMap, decoded as x = Value %
	/// MapWidth and y = Value / MapWidth.
	/// </summary>
	private bool CharaSelecting(object obj)
	{
		Sprite sprite = (Sprite)obj;
		int x = (int)sprite.Info.Value % MAP.MapWidth;
		int y = (int)sprite.Info.Value / MAP.MapWidth;
		return CharaSelecting(x, y);
	}

	/// <summary>
	/// Handles a click on a map cell. With no panel raised and no group, clicking a unit focuses
	/// it. With a panel raised, the cell becomes currentBi's order. With a group selected, every
	/// member is sent there. The info panel closes afterwards.
	/// </summary>
	private bool CharaSelecting(int x, int y)
	{
		DebugLog("Click Pos = " + x + " , " + y);
		CellInfo cellInfo = tohorategy.gi.map[x + y * MAP.MapWidth];
		ButaiInfo buttaiInfo = getButaiInfo(x, y);
		if (buttaiInfo.Z >= 0 && !bRaised && collect.Count == 0)
		{
			OnCharaClick(buttaiInfo);
			return false;
		}
		if (bRaised && collect.Count == 0)
		{
			base.gameMgr.PlaySe("se020");
			// A cell holding an object of another owner becomes a plain destination, so
			// isEnemyAltar later makes the unit attack it.
			if (cellInfo.Obj != 0 && cellInfo.Ocp != GI().PlayerID && currentBi != null)
			{
				currentBi.DX = x;
				currentBi.DY = y;
				currentBi.route.Clear();
			}
			else if (currentBi != null)
			{
				// Clicking another unit sets a chase (Dest = its ID, except during a long press);
				// clicking empty ground drops an earlier chase, recognized by the "B_" ID prefix.
				if (buttaiInfo != currentBi)
				{
					if (buttaiInfo.Z >= 0 && !bInLongPressing)
					{
						currentBi.Dest = buttaiInfo.ID;
					}
					else if (currentBi.Dest != null && currentBi.Dest.IndexOf("B_") == 0)
					{
						currentBi.Dest = string.Empty;
					}
				}
				CellInfo oldDest = new CellInfo();
				// A placeholder object 158 left at the previous destination is removed before the
				// destination changes.
				if (currentBi.DX >= 0 && currentBi.DY >= 0)
				{
					oldDest = tohorategy.gi.map[currentBi.DX + currentBi.DY * MAP.MapWidth];
					if (oldDest.Obj == 158)
					{
						oldDest.Obj = 0;
						oldDest.Constructor = null;
						build.Remove(oldDest);
					}
				}
				currentBi.DX = x;
				currentBi.DY = y;
				currentBi.route.Clear();
				currentBi.STAT &= ~eSTAT.RESIDENT;
				// When the unit was choosing a build site and the cell allows building, the cell
				// gets placeholder object 158 with this unit as constructor, and calcStatus starts
				// the real building once the unit arrives.
				if ((currentBi.STAT & eSTAT.CHOOSING) == eSTAT.CHOOSING && cellInfo.isEnableToBuild())
				{
					currentBi.STAT &= ~eSTAT.CHOOSING;
					currentBi.setSTAT(eSTAT.BUILDING);
					cellInfo.Obj = 158;
					cellInfo.Constructor = currentBi;
					build.Add(cellInfo);
					updateScore();
				}
				else
				{
					currentBi.STAT &= ~eSTAT.BUILDING;
				}
				BlinkDestny(x, y);
			}
		}
		if (collect.Count > 0)
		{
			foreach (ButaiInfo bi in collect)
			{
				if (buttaiInfo != bi)
				{
					if (buttaiInfo.Z >= 0)
					{
						bi.Dest = buttaiInfo.ID;
					}
					else if (bi.Dest != null && bi.Dest.IndexOf("B_") == 0)
					{
						bi.Dest = string.Empty;
					}
				}
				DebugLog(bi.CallSign + " 集団移動 = " + x + " , " + y);
				bi.route.Clear();
				bi.DX = x;
				bi.DY = y;
				bi.Checked = false;
				base.gameMgr.PlaySe("se020");
			}
			collect.Clear();
		}
		eraseCharaInfo();
		if (CtrlPnl.stat == eBUTAILIST_STAT.Resident || CtrlPnl.stat == eBUTAILIST_STAT.Command)
		{
			openButaiPanel();
		}
		return true;
	}

	/// <summary>
	/// Places a summon in the clicked direction. A summonID starting with "_" names append slot n
	/// of the master's card; any other ID summons a productive unit linked to its master, which
	/// counts toward the 8-summon cap. The cost is charged after placement and the Summoning bit is
	/// cleared.
	/// </summary>
	public bool OnSummonClick(object obj)
	{
		ButaiInfo butaiInfo;
		if (summonInfo.summonID.IndexOf("_") == 0)
		{
			base.gameMgr.PlaySe("se088");
			UserCardInfo userCardInfo = CardData(GI().PlayerID, summonInfo.butai.UID);
			int append = userCardInfo.getAppend(int.Parse(summonInfo.summonID.Substring(1)));
			butaiInfo = entryButai(GI().PlayerID, append);
		}
		else
		{
			base.gameMgr.PlaySe("se088");
			butaiInfo = entryProductiveButai(GI().PlayerID, summonInfo.summonID);
			butaiInfo.MasterID = summonInfo.butai.ID;
			summonInfo.butai.nSummon++;
		}
		eHexDir dir = (eHexDir)(int)((Sprite)obj).Info.Value;
		DebugLog("spr d= " + dir);
		CellInfo uniHex = getUniHex(summonInfo.x, summonInfo.y, dir);
		butaiInfo.X = uniHex.X;
		butaiInfo.Y = uniHex.Y;
		butaiInfo.Z = 0;
		butaiInfo.STAT = eSTAT.NORMAL;
		butaiInfo.CampNo = summonInfo.butai.CampNo;
		getSpr("Summon" + ((int)(dir + 1))).startAnime(0, 4, 0.1f, false);
		for (int i = 1; i < 7; i++)
		{
			if ((int)(dir + 1) != i)
			{
				getSpr("Summon" + i).Info.Visible = false;
			}
		}
		stat &= eGameStatus.ModeMask;
		refreshButaiPanel();
		consumeSummon(butaiInfo.CampNo, butaiInfo.getCharaData().ID);
		updateScore();
		CtrlPnl.MakeSummonSubMenu(summonInfo.butai);
		if (currentBi != null)
		{
			currentBi.Checked = false;
		}
		bRaised = false;
		return false;
	}

	public void EraseSummonSprite()
	{
		for (int i = 1; i < 7; i++)
		{
			if (getSpr("Summon" + i) != null)
			{
				getSpr("Summon" + i).Info.Visible = false;
			}
		}
		stat &= eGameStatus.ModeMask;
	}

	/// <summary>
	/// Ignored under a modal dialog, during rubber-band selection or on Shift. In summon mode, a
	/// click on an offered cell is forwarded to that cell's arrow handler through the x*1000 + y
	/// key, and a click anywhere else just reopens the unit list.
	/// </summary>
	public bool OnTerrainClick(object obj)
	{
		if (base.gameMgr.SM.isInModal())
		{
			return false;
		}
		if (bInLongPressing || Input.GetKeyDown(KeyCode.LeftShift))
		{
			return false;
		}
		if ((stat & eGameStatus.Summoning) != 0)
		{
			bool summoned = false;
			Sprite sprite = (Sprite)obj;
			int x = (int)sprite.Info.Value % MAP.MapWidth;
			int y = (int)sprite.Info.Value / MAP.MapWidth;
			for (int i = 1; i < 7; i++)
			{
				getSpr("Summon" + i).Info.Visible = false;
			}
			foreach (string key in checkTerrain.Keys)
			{
				if (key == (x * 1000 + y).ToString())
				{
					Sprite summonSpr = (Sprite)checkTerrain[key];
					summonSpr.OnLClick(summonSpr);
					summoned = true;
				}
			}
			stat &= eGameStatus.ModeMask;
			if (!summoned)
			{
				openButaiPanel();
			}
		}
		else
		{
			CharaSelecting(obj);
		}
		return true;
	}

	private void Centering(int x, int y)
	{
		setMapFocus(x, y);
	}

	/// <summary>
	/// Shows and animates DestCursor at (x, y) and forces a redraw so updateMap places it.
	/// </summary>
	private void BlinkDestny(int x, int y)
	{
		getSpr("DestCursor").Info.Visible = true;
		getSpr("DestCursor").startAnime(0, 4, 0f, false);
		target = new Vector2(x, y);
		bUpdate = true;
	}

	/// <summary>
	/// Click state machine. Without focus it shows the unit and blinks its destination. Clicking a
	/// different unit refocuses. Clicking the focused unit again first steps to a lower unit on the
	/// same cell, else closes a raised panel, else opens commands for one of the player's units.
	/// </summary>
	public bool OnCharaClick(ButaiInfo bi)
	{
		if (currentBi == null)
		{
			base.gameMgr.PlaySe("se019");
			DebugLog("現在フォーカスがない");
			if (bi.Z < 0)
			{
				return false;
			}
			focus = Cursor;
			focusID = bi.ID;
			DispCharaInfo(bi);
			if (bi.X != bi.DX || bi.Y != bi.DY)
			{
				BlinkDestny(bi.DX, bi.DY);
			}
		}
		else
		{
			DebugLog("フォーカスされている");
			if (bi.ID != focusID)
			{
				DebugLog("改めてフォーカス");
				eraseCharaInfo();
				DispCharaInfo(bi);
				focusID = bi.ID;
			}
			else
			{
				ButaiInfo buttaiInfo = getButaiInfo(bi.X, bi.Y, bi.Z);
				if (buttaiInfo.Z >= 0)
				{
					DebugLog("低高度部隊がいる");
					eraseCharaInfo();
					DispCharaInfo(buttaiInfo);
					focusID = buttaiInfo.ID;
				}
				else if (bRaised)
				{
					DebugLog("いない");
					DispCharaInfo(new ButaiInfo());
					openButaiPanel();
					focus.x = -1f;
					focusID = string.Empty;
				}
				else if (currentBi.CampNo == GI().PlayerID)
				{
					DebugLog("コマンドオープン : " + currentBi);
					base.gameMgr.PlaySe("se014");
					openComPanel(bi);
					bRaised = true;
					currentBi.Checked = true;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Applies a command button. Move sets Z to 0 for flying units and 1 for ground units and makes
	/// them NORMAL, for the single unit or the whole group. Build and BuildWall only mark the unit
	/// CHOOSING, so the next map click picks the site. Upgrade commands start building on the
	/// current cell at once.
	/// </summary>
	public void OnCommandClick(CommandInfo cm)
	{
		switch (cm.com)
		{
		case eCommandBtn.Move:
			if (cm.bu == null)
			{
				if (collect.Count > 0)
				{
					foreach (ButaiInfo bi in collect)
					{
						if (bi.isFlying())
						{
							bi.Z = 0;
						}
						else
						{
							bi.Z = 1;
						}
						bi.setSTAT(eSTAT.NORMAL);
					}
				}
			}
			else
			{
				if (cm.bu.isFlying())
				{
					cm.bu.Z = 0;
				}
				else
				{
					cm.bu.Z = 1;
				}
				cm.bu.setSTAT(eSTAT.NORMAL);
				DispCharaInfo(cm.bu);
			}
			break;
		case eCommandBtn.Build:
		case eCommandBtn.BuildWall:
			cm.bu.Dest = cm.com.ToString();
			cm.bu.STAT |= eSTAT.CHOOSING;
			break;
		case eCommandBtn.ReBuild:
		case eCommandBtn.BuildMana:
		case eCommandBtn.BuildSmmn:
		case eCommandBtn.BuildFort:
		case eCommandBtn.BuildAltar:
			cm.bu.Dest = cm.com.ToString();
			cm.bu.setSTAT(eSTAT.BUILDING);
			BulidAltar(cm.bu);
			bRaised = false;
			cm.bu.Checked = false;
			openButaiPanel();
			break;
		case eCommandBtn.Summon:
			break;
		case eCommandBtn.ImprConst:
		case eCommandBtn.ImprAtkHu:
		case eCommandBtn.ImprAtkYo:
		case eCommandBtn.ImprAtkGh:
		case eCommandBtn.ImprAtkGd:
		case eCommandBtn.ImprDefHu:
		case eCommandBtn.ImprDefYo:
		case eCommandBtn.ImprDefGh:
		case eCommandBtn.ImprDefGd:
		case eCommandBtn.ImprSpdHu:
		case eCommandBtn.ImprSpdYo:
		case eCommandBtn.ImprSpdGh:
		case eCommandBtn.ImprSpdGd:
			break;
		}
	}

	/// <summary>
	/// Returns the neighbor in direction hd, or the cell (x, y) itself when that neighbor would be
	/// off the map; SummonMode detects this by comparing coordinates.
	/// </summary>
	public CellInfo getUniHex(int x, int y, eHexDir hd)
	{
		int dx = 0;
		int dy = 0;
		bool xInMap = false;
		bool yInMap = false;
		switch (hd)
		{
		case eHexDir.LeftTop:
			if (y % 2 == 0)
			{
				dx = 0;
				xInMap = true;
			}
			else if (0 < x)
			{
				dx = -1;
				xInMap = true;
			}
			if (0 < y)
			{
				dy = -1;
				yInMap = true;
			}
			break;
		case eHexDir.RightTop:
			if (y % 2 == 0)
			{
				if (x < MAP.MapWidth - 1)
				{
					dx = 1;
					xInMap = true;
				}
			}
			else
			{
				dx = 0;
				xInMap = true;
			}
			if (0 < y)
			{
				dy = -1;
				yInMap = true;
			}
			break;
		case eHexDir.Left:
			if (0 < x)
			{
				dx = -1;
				xInMap = true;
			}
			yInMap = true;
			break;
		case eHexDir.Right:
			if (x < MAP.MapWidth - 1)
			{
				dx = 1;
				xInMap = true;
			}
			yInMap = true;
			break;
		case eHexDir.LeftBottom:
			if (y % 2 == 0)
			{
				dx = 0;
				xInMap = true;
			}
			else if (0 < x)
			{
				dx = -1;
				xInMap = true;
			}
			if (y < MAP.MapHeight - 1)
			{
				dy = 1;
				yInMap = true;
			}
			break;
		case eHexDir.RightBottom:
			if (y % 2 == 0)
			{
				if (x < MAP.MapWidth - 1)
				{
					dx = 1;
					xInMap = true;
				}
			}
			else
			{
				dx = 0;
				xInMap = true;
			}
			if (y < MAP.MapHeight - 1)
			{
				dy = 1;
				yInMap = true;
			}
			break;
		}
		CellInfo result = tohorategy.gi.map[x + y * MAP.MapWidth];
		if (xInMap && yInMap)
		{
			result = tohorategy.gi.map[x + dx + (y + dy) * MAP.MapWidth];
		}
		return result;
	}

	/// <summary>
	/// Reveals around a building with its table Range for its owner; unowned buildings (Ocp 0) give
	/// owner index -1, which Reveal ignores.
	/// </summary>
	private void RevealByBuild(CellInfo c)
	{
		BuildInfo buildInfo = BuildData(tohorategy.gi.map[c.X + c.Y * MAP.MapWidth].Obj + 13);
		Reveal(c.Ocp - 1, c.X, c.Y, buildInfo.Range);
	}

	/// <summary>
	/// Flying units use SIGHT_A and ground units SIGHT_L.
	/// </summary>
	private void RevealByChara(ButaiInfo b)
	{
		UserCardInfo charaData = b.getCharaData();
		Reveal(b.CampNo - 1, b.X, b.Y, (!b.isFlying()) ? charaData.SIGHT_L : charaData.SIGHT_A);
	}

	/// <summary>
	/// Scans the square around (x, y) and keeps cells at hex distance below range, so range 3
	/// reveals distances 0 to 2. Each such cell's sight counter is set to SIGHT_EXTINCTION; for the
	/// player it is also lit fully and its six neighbors get at least dim alpha (bit 128).
	/// </summary>
	private void Reveal(int cno, int x, int y, int range)
	{
		if (cno < 0)
		{
			return;
		}
		for (int i = -range; i < range + 1; i++)
		{
			for (int j = -range; j < range + 1; j++)
			{
				if (0 <= x + j && x + j < MAP.MapWidth && 0 <= y + i && y + i < MAP.MapHeight && getHexRange(x, y, x + j, y + i) < range)
				{
					CampNoData(cno).sight[x + j + (y + i) * MAP.MapWidth] = SIGHT_EXTINCTION;
					if (cno == GI().PlayerID - 1)
					{
						CellInfo cellInfo = tohorategy.gi.map[x + j + (y + i) * MAP.MapWidth];
						cellInfo.Revealed = 1;
						cellInfo.alpha = byte.MaxValue;
						getUniHex(x + j, y + i, eHexDir.LeftTop).alpha |= 128;
						getUniHex(x + j, y + i, eHexDir.RightTop).alpha |= 128;
						getUniHex(x + j, y + i, eHexDir.Left).alpha |= 128;
						getUniHex(x + j, y + i, eHexDir.Right).alpha |= 128;
						getUniHex(x + j, y + i, eHexDir.LeftBottom).alpha |= 128;
						getUniHex(x + j, y + i, eHexDir.RightBottom).alpha |= 128;
					}
				}
			}
		}
	}

	/// <summary>
	/// Hex distance in offset-row coordinates. When the row difference is even, the answer is distY
	/// if the horizontal gap fits inside the diagonal, else distX + distY/2: (0,0) to (2,2) gives 2
	/// + 1 = 3. For odd row differences the half-cell shift of the start row is folded in: (0,0) to
	/// (1,1) gives |2 - 1| = 1 ≤ 1, so 1.
	/// </summary>
	public int getHexRange(int x, int y, int dx, int dy)
	{
		int diffX = dx - x;
		int diffY = dy - y;
		int distX = Mathf.Abs(dx - x);
		int distY = Mathf.Abs(dy - y);
		if (diffY % 2 == 0)
		{
			if (distX * 2 <= distY)
			{
				return distY;
			}
			return distX + distY / 2;
		}
		int shift = (y % 2 != 0) ? 1 : (-1);
		int doubledX = Mathf.Abs(diffX * 2 + shift);
		if (doubledX <= distY)
		{
			return distY;
		}
		return doubledX / 2 + (distY + 1) / 2;
	}

	/// <summary>
	/// Starts construction on the unit's cell according to Dest. The cell gets the new object,
	/// owner, zero progress, progress target equal to the new building's HP and the unit as
	/// constructor; the unit is marked DOING and the camp pays. "Build" places object 106 (table
	/// entry 119) and "ReBuild" the first upgrade found.
	/// </summary>
	public void BulidAltar(ButaiInfo b)
	{
		BuildInfo buildInfo = null;
		BuildInfo upgradeInfo = null;
		switch (b.Dest)
		{
		case "Build":
		{
			buildInfo = BuildData(119);
			CellInfo cellInfo = tohorategy.gi.map[b.X + b.Y * MAP.MapWidth];
			cellInfo.Obj = 106;
			cellInfo.Ocp = (byte)b.CampNo;
			cellInfo.UnderC = 0;
			cellInfo.UnderCMax = buildInfo.HP;
			cellInfo.Constructor = b;
			cellInfo.Constructor.DoingRate = 0;
			build.Add(cellInfo);
			b.STAT |= eSTAT.DOING;
			ConsumeAltar(b.CampNo, 119);
			updateScore();
			break;
		}
		case "ReBuild":
		{
			buildInfo = BuildData(tohorategy.gi.map[b.X + b.Y * MAP.MapWidth].Obj + 13);
			foreach (string upgradeId in buildInfo.upgrade)
			{
				upgradeInfo = getBuildInfo(upgradeId);
				if (upgradeInfo != null)
				{
					CellInfo cellInfo = tohorategy.gi.map[b.X + b.Y * MAP.MapWidth];
					cellInfo.Obj = (byte)(upgradeInfo.Index - 13);
					cellInfo.Ocp = (byte)b.CampNo;
					cellInfo.UnderC = 0;
					cellInfo.UnderCMax = upgradeInfo.HP;
					cellInfo.Constructor = b;
					cellInfo.Constructor.DoingRate = 0;
					build.Add(cellInfo);
					b.STAT |= eSTAT.DOING;
					ConsumeAltar(b.CampNo, upgradeInfo.Index);
					updateScore();
					break;
				}
			}
			break;
		}
		case "BuildMana":
		case "BuildFort":
		case "BuildSmmn":
		case "BuildAltar":
		{
			buildInfo = BuildData(tohorategy.gi.map[b.X + b.Y * MAP.MapWidth].Obj + 13);
			// The command's enum value minus 3 is the bit position of the eBldCap flag it asks
			// for, so the command order must stay in step with those flag bits.
			int capBit = (int)Enum.Parse(typeof(eCommandBtn), b.Dest);
			capBit -= 3;
			int capFlag = 1 << capBit;
			{
				foreach (string upgradeId in buildInfo.upgrade)
				{
					upgradeInfo = getBuildInfo(upgradeId);
					if (upgradeInfo != null && upgradeInfo.bldCap == (eBldCap)capFlag)
					{
						CellInfo cellInfo = tohorategy.gi.map[b.X + b.Y * MAP.MapWidth];
						cellInfo.Obj = (byte)(upgradeInfo.Index - 13);
						cellInfo.Ocp = (byte)b.CampNo;
						cellInfo.UnderC = 0;
						cellInfo.UnderCMax = upgradeInfo.HP;
						cellInfo.Constructor = b;
						cellInfo.Constructor.DoingRate = 0;
						build.Add(cellInfo);
						b.STAT |= eSTAT.DOING;
						ConsumeAltar(b.CampNo, upgradeInfo.Index);
						updateScore();
						break;
					}
				}
				break;
			}
		}
		case "BuildWall":
		{
			buildInfo = BuildData(172);
			CellInfo cellInfo = tohorategy.gi.map[b.X + b.Y * MAP.MapWidth];
			cellInfo.Obj = (byte)eBuild.WALL;
			cellInfo.Ocp = (byte)b.CampNo;
			cellInfo.UnderC = 0;
			cellInfo.UnderCMax = buildInfo.HP;
			cellInfo.Constructor = b;
			cellInfo.Constructor.DoingRate = 0;
			build.Add(cellInfo);
			b.STAT |= eSTAT.DOING;
			// A wall changes the cell's resist, so the route grid is updated at once.
			chrThink.map[b.X, b.Y] = getTerrainResist(b.X + b.Y * MAP.MapWidth);
			ConsumeAltar(b.CampNo, 172);
			updateScore();
			break;
		}
		}
	}

	/// <summary>
	/// Returns the building entry the command would produce on cell (x, y), or a blank BuildInfo
	/// when no matching upgrade exists.
	/// </summary>
	public BuildInfo getUpgradeBuildNo(int x, int y, eCommandBtn cmdbtn)
	{
		int buildNo = tohorategy.gi.map[x + y * MAP.MapWidth].Obj + 13;
		BuildInfo buildInfo = BuildData(buildNo);
		BuildInfo upgradeInfo = new BuildInfo();
		switch (cmdbtn)
		{
		case eCommandBtn.Build:
			buildNo = 119;
			upgradeInfo = BuildData(buildNo);
			break;
		case eCommandBtn.ReBuild:
		{
			buildNo = tohorategy.gi.map[x + y * MAP.MapWidth].Obj + 13;
			buildInfo = BuildData(buildNo);
			foreach (string upgradeId in buildInfo.upgrade)
			{
				upgradeInfo = getBuildInfo(upgradeId);
				if (upgradeInfo != null)
				{
					return upgradeInfo;
				}
			}
			break;
		}
		case eCommandBtn.BuildMana:
		case eCommandBtn.BuildSmmn:
		case eCommandBtn.BuildFort:
		case eCommandBtn.BuildAltar:
		{
			int capBit = (int)cmdbtn;
			capBit -= 3;
			int capFlag = 1 << capBit;
			{
				foreach (string upgradeId in buildInfo.upgrade)
				{
					upgradeInfo = getBuildInfo(upgradeId);
					if (upgradeInfo != null && upgradeInfo.bldCap == (eBldCap)capFlag)
					{
						return upgradeInfo;
					}
				}
				break;
			}
		}
		}
		return upgradeInfo;
	}

	/// <summary>
	/// System-menu choices: 1 load (PreLoad clears the current state before the loader fills it), 2
	/// save (player data is packed first), 3 config, 5 confirm return to title, 6 history; 4 does
	/// nothing.
	/// </summary>
	private void processSysDlg(int value)
	{
		bTrigSysCfg = 0;
		switch (value)
		{
		case 1:
			CtrlPnl.setPanelVisible(false);
			OverlapMode(eGAMEMODE.GM_SAVELOAD);
			((GM_SAVELOAD)base.gameMgr.CurrentMode).setSaveLoadMode(false);
			((GM_SAVELOAD)base.gameMgr.CurrentMode).onPreLoad = PreLoad;
			break;
		case 2:
			CtrlPnl.setPanelVisible(false);
			prepareSave();
			OverlapMode(eGAMEMODE.GM_SAVELOAD);
			((GM_SAVELOAD)base.gameMgr.CurrentMode).setSaveLoadMode(true);
			break;
		case 3:
			OverlapMode(eGAMEMODE.GM_CONFIG);
			break;
		case 4:
			break;
		case 5:
			tohorategy.gi.stat = eGameStatus.AskReturnTitle;
			OverlapMode(eGAMEMODE.GM_YESNODLG);
			((GM_YESNODLG)base.gameMgr.CurrentMode).setText(getLang(eLID.Wrn, 1));
			break;
		case 6:
			OverlapMode(eGAMEMODE.GM_HISTORY);
			((GM_HISTORY)base.gameMgr.CurrentMode).setHistory(tohorategy.his);
			break;
		}
	}

	/// <summary>
	/// Records the win and returns the next campaign number or -1. The cleared map (one-based mapNo
	/// + 1) is marked, its campaign is found through MAP0 to MAP15, and NEXT1 to NEXT4 maps are
	/// opened. If none opened, the campaign is complete: each set bit j in NEXT0 opens campaign j +
	/// 1 and its first map, and the first such bit sets the result. Example: NEXT0 = 4 (bit 2)
	/// opens campaign 3 and returns 4.
	/// </summary>
	private int setWonFlag()
	{
		tohorategy.UserPlayerInfo.setMapClear(GI().mapNo + 1);
		int campaignNo = -1;
		foreach (CampaignInfo campaignInfo in tohorategy.campaign)
		{
			if (campaignInfo.MAP0 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP1 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP2 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP3 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP4 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP5 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP6 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP7 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP8 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP9 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP10 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP11 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP12 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP13 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP14 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
			if (campaignInfo.MAP15 == GI().mapNo + 1)
			{
				campaignNo = int.Parse(campaignInfo.ID);
				break;
			}
		}
		int openedMaps = 0;
		MapInfo mapInfo = tohorategy.map[GI().mapNo];
		if (mapInfo.NEXT1 > 0)
		{
			DebugLog("mi.NEXT1 =" + mapInfo.NEXT1);
			tohorategy.UserPlayerInfo.setMapOpen(mapInfo.NEXT1 - 1);
			openedMaps++;
		}
		if (mapInfo.NEXT2 > 0)
		{
			DebugLog("mi.NEXT2 =" + mapInfo.NEXT2);
			tohorategy.UserPlayerInfo.setMapOpen(mapInfo.NEXT2 - 1);
			openedMaps++;
		}
		if (mapInfo.NEXT3 > 0)
		{
			DebugLog("mi.NEXT3 =" + mapInfo.NEXT3);
			tohorategy.UserPlayerInfo.setMapOpen(mapInfo.NEXT3 - 1);
			openedMaps++;
		}
		if (mapInfo.NEXT4 > 0)
		{
			DebugLog("mi.NEXT4 =" + mapInfo.NEXT4);
			tohorategy.UserPlayerInfo.setMapOpen(mapInfo.NEXT4 - 1);
			openedMaps++;
		}
		int nextCampaignNo = -1;
		if (openedMaps == 0 && campaignNo >= 0)
		{
			DebugLog("Cleared campaign idx= " + (campaignNo - 1));
			CampaignInfo cleared = tohorategy.campaign[campaignNo - 1];
			for (int j = 0; j < 32; j++)
			{
				if (((long)cleared.NEXT0 & (1L << j)) != 0L)
				{
					DebugLog("i=" + j);
					if (nextCampaignNo == -1)
					{
						nextCampaignNo = j + 1 + 1;
					}
					tohorategy.UserPlayerInfo.setCampaignOpen(j + 1);
					if (j + 1 >= tohorategy.campaign.Length)
					{
						continue;
					}
					CampaignInfo nextCampaign = tohorategy.campaign[j + 1];
					tohorategy.UserPlayerInfo.setMapOpen(nextCampaign.MAP0 - 1);
				}
			}
		}
		else
		{
			nextCampaignNo = campaignNo;
		}
		// A result past the campaign table becomes -1; otherwise it is stored in capNo for the
		// map-select screen.
		if (tohorategy.campaign.Length < nextCampaignNo)
		{
			nextCampaignNo = -1;
		}
		else
		{
			tohorategy.gi.capNo = nextCampaignNo;
		}
		DebugLog("next campaign = " + nextCampaignNo);
		return nextCampaignNo;
	}

	/// <summary>
	/// Value 0 from the result dialog in story mode records the win before going to map select,
	/// which then gets the next campaign when there is one.
	/// </summary>
	private void processLabel(int value)
	{
		int nextCampaignNo = -1;
		if (value == 0 && isStory())
		{
			nextCampaignNo = setWonFlag();
		}
		base.gameMgr.LoadGame = false;
		base.gameMgr.StopBgm();
		ChangeMode(eGAMEMODE.GM_MAPSELECT);
		DebugLog("tohorategy.gi.capNo " + tohorategy.gi.capNo);
		if (isStory() && nextCampaignNo >= 0)
		{
			((GM_MAPSELECT)base.gameMgr.CurrentMode).setCampaignNo(tohorategy.gi.capNo);
		}
	}

	/// <summary>
	/// Only WinningLabel leads anywhere here: it shows label 0.
	/// </summary>
	private void processAdv(int value)
	{
		switch (tohorategy.gi.stat)
		{
		case eGameStatus.WinningLabel:
			OverlapMode(eGAMEMODE.GM_LABEL);
			((GM_LABEL)base.gameMgr.CurrentMode).setLabel(0);
			break;
		}
	}

	private void processYesNoDlg(int value)
	{
		switch (tohorategy.gi.stat)
		{
		// Return value 0 from the yes/no dialog stops the BGM and goes to the title menu.
		case eGameStatus.AskReturnTitle:
			if (base.gameMgr.returnValue.Value == 0)
			{
				base.gameMgr.LoadGame = false;
				base.gameMgr.StopBgm();
				ChangeMode(eGAMEMODE.GM_TITLEMENU);
			}
			break;
		}
	}

	/// <summary>
	/// Values above 99 mean a save was loaded, so the map is rebuilt from it; the panel is shown
	/// again in every case.
	/// </summary>
	private void processSaveLoadDlg(int value)
	{
		if (base.gameMgr.returnValue.Value > 99)
		{
			int page = base.gameMgr.returnValue.Value - 100;
			LoadGameOperate();
		}
		CtrlPnl.setPanelVisible(true);
	}

	/// <summary>
	/// Rebuild order for a loaded game: restore dimensions, players and references, load the
	/// script, create sprites, center on camp 0's capital, let computer camps plan, and start with
	/// time stopped.
	/// </summary>
	private void LoadGameOperate()
	{
		afterLoad();
		LoadScn();
		PrepareStarting();
		Centering(CampNoData(0).Capital.x, CampNoData(0).Capital.y);
		foreach (CampInfo camp in GI().camp)
		{
			if (camp.Index != GI().PlayerID - 1)
			{
				think[camp.Index].StrategicThink();
			}
		}
		stat = eGameStatus.TimeStopped;
	}

	/// <summary>
	/// Deletes unit sprites and empties the camp, unit and development lists before a load replaces
	/// them.
	/// </summary>
	public void PreLoad(object obj)
	{
		foreach (ButaiInfo bi in GI().butai)
		{
			Sprite charaSpr = getSpr(bi.ID);
			Sprite shadowSpr = getSpr(bi.ID + "s");
			base.gameMgr.deleteSprite(charaSpr);
			base.gameMgr.deleteSprite(shadowSpr);
			if (bi.Hpbar != null)
			{
				base.gameMgr.deleteSprite(bi.Hpbar);
			}
			if (bi.Mpbar != null)
			{
				base.gameMgr.deleteSprite(bi.Mpbar);
			}
		}
		GI().camp.Clear();
		GI().butai.Clear();
		GI().devInfo.Clear();
	}

	/// <summary>
	/// Packs each present player's info and deck into gi.psd for the save.
	/// </summary>
	public void prepareSave()
	{
		tohorategy.gi.psd = new ArrayList();
		for (int i = 0; i < 4; i++)
		{
			if (tohorategy.playerInfo[i] != null)
			{
				PlayerSaveData psd = new PlayerSaveData();
				tohorategy.playerInfo[i].save(ref psd, tohorategy.COMMON_KEY);
				tohorategy.deck[i].save(ref psd, tohorategy.COMMON_KEY);
				tohorategy.gi.psd.Add(psd);
			}
		}
	}

	/// <summary>
	/// Restores state after load. Map size comes from the last cell's coordinates plus one (last
	/// cell X 49, Y 39 gives 50×40). Player data and decks are restored from psd, AI objects and
	/// route grids are rebuilt, and each cell's Constructor is pointed at the unit in butai with
	/// the same ID and camp, so later changes to that unit reach the cell.
	/// </summary>
	private void afterLoad()
	{
		MAP.Info = tohorategy.map[GI().mapNo].DeepClone();
		MAP.Info.WIDTH = (short)(GI().map[GI().map.Length - 1].X + 1);
		MAP.Info.HEIGHT = (short)(GI().map[GI().map.Length - 1].Y + 1);
		OptMap = new int[MAP.MapWidth, MAP.MapHeight];
		for (int i = 0; i < tohorategy.gi.psd.Count; i++)
		{
			tohorategy.playerInfo[i] = new PlayerInfo();
			tohorategy.playerInfo[i].init();
			tohorategy.deck[i] = new Deck(tohorategy.playerInfo[i]);
			PlayerSaveData playerSaveData = (PlayerSaveData)tohorategy.gi.psd[i];
			tohorategy.playerInfo[i].load(playerSaveData, tohorategy.COMMON_KEY);
			tohorategy.deck[i].load(playerSaveData, tohorategy.COMMON_KEY);
		}
		foreach (CampInfo camp in GI().camp)
		{
			think[camp.Index] = new CampThink(this, camp.Index + 1);
		}
		for (int j = 0; j < MAP.MapHeight; j++)
		{
			for (int k = 0; k < MAP.MapWidth; k++)
			{
				int cellIndex = k + j * MAP.MapWidth;
				chrThink.map[k, j] = getTerrainResist(cellIndex);
				chrThink.mapw[k, j] = ((tohorategy.gi.map[cellIndex].Ter < 3) ? true : false);
				chrThink.width = MAP.MapWidth;
				chrThink.height = MAP.MapHeight;
				if (mapdata(k, j).Constructor != null)
				{
					ButaiInfo constructor = mapdata(k, j).Constructor;
					foreach (ButaiInfo bi in GI().butai)
					{
						if (bi.ID == constructor.ID && bi.CampNo == constructor.CampNo)
						{
							mapdata(k, j).Constructor = bi;
							break;
						}
					}
				}
			}
		}
		reentryButai();
	}

	private bool isExistButai(int x, int y)
	{
		foreach (ButaiInfo bi in GI().butai)
		{
			if (bi.X == x && bi.Y == y)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows summon arrows on free neighbors (no object, no unit) around a unit. A building above
	/// level 2 offers all six directions; otherwise only the first three in eHexDir order.
	/// Summoning is set only when at least one arrow appeared. OnUpdate calls this again with bAnim
	/// false after redraws to follow scrolling.
	/// </summary>
	public void SummonMode(ButaiInfo bu, string id, bool bAnim)
	{
		summonInfo = new SummonInfo();
		summonInfo.x = bu.X;
		summonInfo.y = bu.Y;
		summonInfo.summonID = id;
		summonInfo.butai = bu;
		BuildInfo instInfo = getInstInfo(bu.X, bu.Y);
		bool allDirs = (instInfo.level > 2) ? true : false;
		checkTerrain = new Hashtable();
		int dirCount = 0;
		bool anyFree = false;
		foreach (eHexDir dir in Enum.GetValues(typeof(eHexDir)))
		{
			if (!allDirs && 2 < dirCount)
			{
				break;
			}
			dirCount++;
			CellInfo uniHex = getUniHex(bu.X, bu.Y, dir);
			if (uniHex.X == bu.X && uniHex.Y == bu.Y)
			{
				continue;
			}
			if (uniHex.Obj == 0 && !isExistButai(uniHex.X, uniHex.Y))
			{
				Sprite sprite = getSpr("Summon" + (int)(dir + 1));
				setSpritePos(sprite, uniHex.X, uniHex.Y);
				sprite.Info.Enabled = false;
				sprite.Info.Visible = true;
				sprite.Info.Value = (int)dir;
				if (bAnim)
				{
					sprite.startAnime(0, 2, 0.1f, true);
				}
				DebugLog("d= " + dir);
				sprite.OnLClick = OnSummonClick;
				checkTerrain.Add((uniHex.X * 1000 + uniHex.Y).ToString(), sprite);
				anyFree = true;
			}
		}
		if (anyFree)
		{
			stat |= eGameStatus.Summoning;
		}
	}

	/// <summary>
	/// Cards this camp could develop: for each of its unique units, cards of non-SPECIFIC type
	/// matching the unit's SMON that are not developed yet but whose original (orgID) card is, with
	/// no duplicates. DevelopList is indexed in the same order as _cardInfo.
	/// </summary>
	public ArrayList CollectDevelopment(int campno)
	{
		ArrayList ids = new ArrayList();
		foreach (ButaiInfo bi in GI().butai)
		{
			if (!bi.isUnique() || bi.CampNo != campno)
			{
				continue;
			}
			UserCardInfo charaData = bi.getCharaData();
			CardInfo[] cards = tohorategy._cardInfo;
			foreach (CardInfo card in cards)
			{
				if (card.TYPE == eSUMMON.SPECIFIC)
				{
					continue;
				}
				DevelopInfo developInfo = CampNoData(campno - 1).DevelopList[Array.IndexOf(cards, card)];
				int orgIndex = tohorategy.CharaDataIndex(card.orgID);
				if (charaData.SMON == card.TYPE && !developInfo.Developed && orgIndex >= 0)
				{
					DevelopInfo orgDevelop = CampNoData(campno - 1).DevelopList[orgIndex];
					if (orgDevelop.Developed && ids.IndexOf(card.ID) < 0)
					{
						ids.Add(card.ID);
					}
				}
			}
		}
		return ids;
	}

	/// <summary>
	/// Developed, non-SPECIFIC cards derived from this unit's own card.
	/// </summary>
	public ArrayList CollectUpgrade(ButaiInfo bu)
	{
		ArrayList ids = new ArrayList();
		UserCardInfo userCardInfo = CardData(bu.CampNo, bu.UID);
		CardInfo[] cards = tohorategy._cardInfo;
		foreach (CardInfo card in cards)
		{
			if (card.TYPE != eSUMMON.SPECIFIC)
			{
				DevelopInfo developInfo = CampNoData(bu.CampNo - 1).DevelopList[Array.IndexOf(cards, card)];
				if (developInfo.Developed && card.orgID == userCardInfo.ID)
				{
					ids.Add(card.ID);
				}
			}
		}
		return ids;
	}

	/// <summary>
	/// Starts development: Dest "@" + card ID tells stepResearch which card to advance; the cost
	/// (ten times the card values) is paid now.
	/// </summary>
	public void DevelopChara(ButaiInfo b, string cid)
	{
		b.Dest = "@" + cid;
		b.STAT |= eSTAT.PRAYING | eSTAT.DOING;
		bRaised = false;
		b.Checked = false;
		b.DoingRate = 0;
		ConsumeDevelop(b.CampNo, cid);
		if (b.CampNo == GI().PlayerID)
		{
			OutputLog(getLang(cid) + getLang(eLID.Txt, 180));
		}
	}

	/// <summary>
	/// Replaces a unit with a new one built from card cid in the same spot, keeping height and
	/// attack stances; the old unit's sprites and list entry are removed and the cost is paid.
	/// </summary>
	public void UpgradeChara(ButaiInfo b, string cid)
	{
		ButaiInfo butaiInfo = entryProductiveButai(b.CampNo, cid);
		butaiInfo.X = b.X;
		butaiInfo.Y = b.Y;
		butaiInfo.Z = b.Z;
		butaiInfo.sp1stat = b.sp1stat;
		butaiInfo.sp2stat = b.sp2stat;
		butaiInfo.sp3stat = b.sp3stat;
		butaiInfo.STAT = eSTAT.NORMAL;
		ConsumeDevelop(b.CampNo, cid);
		base.gameMgr.deleteSprite(getSpr(b.ID));
		base.gameMgr.deleteSprite(getSpr(b.ID + "s"));
		if (b.Hpbar != null)
		{
			base.gameMgr.deleteSprite(b.Hpbar);
		}
		if (b.Mpbar != null)
		{
			base.gameMgr.deleteSprite(b.Mpbar);
		}
		int count = GI().butai.Count;
		GI().butai.Remove(b);
		if (b.CampNo == GI().PlayerID)
		{
			OutputLog(getLang(cid) + getLang(eLID.Txt, 185));
		}
	}

	/// <summary>
	/// Starts research named by the skill: progress restarts at 0 and the camp pays through
	/// ConsumeResearch (slot 0 for ImprConst, otherwise derived from the enum value).
	/// </summary>
	public void ImproveSkill(ButaiInfo b, eCommandBtn skill)
	{
		b.cntResearch = 0;
		b.Dest = skill.ToString();
		b.STAT |= eSTAT.PRAYING | eSTAT.DOING;
		bRaised = false;
		b.Checked = false;
		b.DoingRate = 0;
		CampInfo campInfo = (CampInfo)tohorategy.gi.camp[b.CampNo - 1];
		if (skill == eCommandBtn.ImprConst)
		{
			campInfo.ConsumeResearch(0);
		}
		else
		{
			campInfo.ConsumeResearch((int)(skill - 14) + 1);
		}
		if (b.CampNo == tohorategy.gi.PlayerID)
		{
			int skillNo = (int)(skill - 9);
			OutputLog(getLang(eLID.Txt, 67 + skillNo * 2 - 1) + getLang(eLID.Txt, 182));
		}
	}

	/// <summary>
	/// Particle definitions are numbered from 1, so the list index is idx - 1.
	/// </summary>
	public ParticleInfo[] partInfo(int idx)
	{
		return (ParticleInfo[])tohorategy.partList[idx - 1];
	}

	/// <summary>
	/// Spawns every emitter of effect no at (x, y) on the map layer, with s as the target sprite;
	/// pe's callback fires when the particle ends.
	/// </summary>
	public void CreateParticle(int no, int x, int y, stParticleEvent pe, Sprite s)
	{
		pSys.SetParent(getSpr("Map"));
		pSys.setNow();
		foreach (ParticleInfo pi in partInfo(no))
		{
			pSys.SetOrigin(pi, x, y);
			pSys.Generate(pi, pe, s);
		}
	}

	public void CreateParticle(int no, int x, int y, stParticleEvent pe)
	{
		pSys.SetParent(getSpr("Map"));
		foreach (ParticleInfo pi in partInfo(no))
		{
			pSys.SetOrigin(pi, x, y);
			pSys.Generate(pi, pe);
		}
	}

	/// <summary>
	/// Plays a stand image at absolute screen (x, y). x below 512 uses the left slot and otherwise
	/// the right; a busy slot makes the call return, and the end callbacks free the slots.
	/// </summary>
	public void CreateStandParticle(int no, int x, int y)
	{
		pSys.SetParent(getSpr("Map"));
		foreach (ParticleInfo pi in partInfo(no))
		{
			stParticleEvent pe = new stParticleEvent();
			if (x < 512)
			{
				if (bLSPC)
				{
					return;
				}
				bLSPC = true;
			}
			else
			{
				if (bRSPC)
				{
					return;
				}
				bRSPC = true;
			}
			if (x < 512)
			{
				pe.setOnNotify(OnLSPCEnd);
			}
			else
			{
				pe.setOnNotify(OnRSPCEnd);
			}
			pSys.SetAbsOrigin(pi, x, y);
			pSys.Generate(pi, pe);
		}
	}

	public void OnLSPCEnd(object obj)
	{
		bLSPC = false;
	}

	public void OnRSPCEnd(object obj)
	{
		bRSPC = false;
	}

	/// <summary>
	/// Screen position of the top-left of map cell (x, y), using the same scroll split as updateMap
	/// but without its +6 pixel adjustment.
	/// </summary>
	public Vector2 chgMAPXY2XY(int x, int y)
	{
		int rowShift = 0;
		if (y % 2 == 0)
		{
			rowShift = cellW / 2;
		}
		int scrollCol = (int)home.x / cellW;
		int scrollRow = (int)home.y / cellH;
		int scrollX = (int)home.x % cellW;
		int scrollY = (int)home.y % cellH;
		int viewX = x + scrollCol;
		int viewY = y + scrollRow;
		int screenX = (viewX - 2) * cellW + rowShift + scrollX;
		int screenY = (viewY - 1) * cellH + scrollY;
		return new Vector2(screenX, screenY);
	}

	/// <summary>
	/// Debug window contents: a seed slider and a sight toggle that sets Reveal directly.
	/// </summary>
	private void DebugWinFunc(int windowID)
	{
		GUI.Label(new Rect(25f, 25f, 340f, 20f), "Seed");
		tohorategy.DbgSeed = GUI.HorizontalSlider(new Rect(50f, 25f, 200f, 20f), tohorategy.DbgSeed, 0f, 60000f);
		tohorategy.DbgSight = GUI.Toggle(new Rect(25f, 175f, 40f, 20f), tohorategy.DbgSight, "Sight");
		tohorategy.sysInfo.Reveal = ((!tohorategy.DbgSight) ? ((byte)0) : ((byte)1));
	}

	/// <summary>
	/// Debug controls, drawn only while bDebugWin is set. "Rnd Chg" (or R) and "Change" regenerate
	/// map 0 with a random or the chosen seed after deleting unit sprites and clearing the lists;
	/// the other buttons edit camp list entry 0's counters, refill unit 0's MP or force a win.
	/// </summary>
	public override void OnGUI()
	{
		if (!bDebugWin)
		{
			return;
		}
		GUI.Window(0, new Rect(0f, 0f, 400f, 300f), DebugWinFunc, "Map Para");
		Rect position = new Rect(300f, 25f, 40f, 20f);
		int seed = (int)tohorategy.DbgSeed;
		GUI.Label(position, seed.ToString());
		if (GUI.Button(new Rect(150f, 50f, 20f, 20f), "<"))
		{
			tohorategy.DbgSeed -= 1f;
		}
		if (GUI.Button(new Rect(175f, 50f, 20f, 20f), ">"))
		{
			tohorategy.DbgSeed += 1f;
		}
		if (GUI.Button(new Rect(200f, 50f, 80f, 20f), "Rnd Chg") || Input.GetKeyDown(KeyCode.R))
		{
			bDebugWin = false;
			MAP.RandomSeed = UnityEngine.Random.Range(1, 999999999);
			tohorategy.DbgSeed = MAP.RandomSeed;
			DebugLog("MAP.RandomSeed = " + MAP.RandomSeed);
			foreach (ButaiInfo bi in GI().butai)
			{
				Sprite charaSpr = getSpr(bi.ID);
				Sprite shadowSpr = getSpr(bi.ID + "s");
				base.gameMgr.deleteSprite(charaSpr);
				base.gameMgr.deleteSprite(shadowSpr);
				if (bi.Hpbar != null)
				{
					base.gameMgr.deleteSprite(bi.Hpbar);
				}
				if (bi.Mpbar != null)
				{
					base.gameMgr.deleteSprite(bi.Mpbar);
				}
			}
			GI().camp.Clear();
			GI().butai.Clear();
			GI().devInfo.Clear();
			CreateMap(0);
		}
		if (GUI.Button(new Rect(25f, 50f, 80f, 20f), "Change"))
		{
			MAP.RandomSeed = (int)tohorategy.DbgSeed;
			foreach (ButaiInfo bi in GI().butai)
			{
				Sprite charaSpr = getSpr(bi.ID);
				Sprite shadowSpr = getSpr(bi.ID + "s");
				base.gameMgr.deleteSprite(charaSpr);
				base.gameMgr.deleteSprite(shadowSpr);
				if (bi.Hpbar != null)
				{
					base.gameMgr.deleteSprite(bi.Hpbar);
				}
				if (bi.Mpbar != null)
				{
					base.gameMgr.deleteSprite(bi.Mpbar);
				}
			}
			GI().camp.Clear();
			GI().butai.Clear();
			GI().devInfo.Clear();
			CreateMap(0);
		}
		if (GUI.Button(new Rect(25f, 75f, 80f, 20f), "C1 NoRes"))
		{
			((CampInfo)GI().camp[0]).TUE = 0;
			((CampInfo)GI().camp[0]).THI = 0;
			((CampInfo)GI().camp[0]).WED = 0;
			((CampInfo)GI().camp[0]).SAT = 0;
			((CampInfo)GI().camp[0]).FRI = 0;
		}
		if (GUI.Button(new Rect(25f, 100f, 80f, 20f), "MP回復"))
		{
			((ButaiInfo)GI().butai[0]).MP = ((ButaiInfo)GI().butai[0]).getMaxMP();
		}
		if (GUI.Button(new Rect(25f, 125f, 80f, 20f), "C1 AddRes"))
		{
			((CampInfo)GI().camp[0]).TUE += 10000;
			((CampInfo)GI().camp[0]).THI += 10000;
			((CampInfo)GI().camp[0]).WED += 10000;
			((CampInfo)GI().camp[0]).SAT += 10000;
			((CampInfo)GI().camp[0]).FRI += 10000;
		}
		if (GUI.Button(new Rect(25f, 150f, 80f, 20f), "WIN"))
		{
			stat = eGameStatus.AdvWin;
		}
	}

	/// <summary>
	/// Places units from the front of al on spiral cells around (x, y) that can be entered and have
	/// no unit, removing each placed unit from the list. Cells with objects 1 to 99 put the unit at
	/// Z 1. Units left when the 37 offsets run out get no position here.
	/// </summary>
	public void deployChara(int x, int y, ArrayList al)
	{
		for (int i = 0; i < deven.Length; i++)
		{
			int cellX = x + ((y % 2 != 0) ? ((int)dodd[i].x) : ((int)deven[i].x));
			int cellY = y + ((y % 2 != 0) ? ((int)dodd[i].y) : ((int)deven[i].y));
			if (0 <= cellX && cellX < MAP.MapWidth && 0 <= cellY && cellY < MAP.MapHeight)
			{
				CellInfo cellInfo = tohorategy.gi.map[cellX + cellY * MAP.MapWidth];
				if (cellInfo.isEnableToEnter() && !isExistButai(cellX, cellY))
				{
					((ButaiInfo)al[0]).Appear(cellX, cellY);
					if (0 < cellInfo.Obj && cellInfo.Obj < 100)
					{
						((ButaiInfo)al[0]).Z = 1;
					}
					al.RemoveAt(0);
					if (al.Count == 0)
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Marks a still-living camp as dead, with a log line, when none of its units has STAT exactly
	/// DEAD-free, that is when it has no unit whose STAT differs from DEAD. CampNo must be 1 to 4
	/// to index the counts.
	/// </summary>
	private void checkGameOver()
	{
		int[] aliveUnits = new int[4];
		foreach (ButaiInfo bi in GI().butai)
		{
			if (bi.STAT != eSTAT.DEAD)
			{
				aliveUnits[bi.CampNo - 1]++;
			}
		}
		for (int j = 0; j < GI().camp.Count; j++)
		{
			if (aliveUnits[j] == 0 && ((CampInfo)GI().camp[j]).alive)
			{
				((CampInfo)GI().camp[j]).alive = false;
				string langTxt = getLang(eLID.Txt, 151);
				OutputLog(string.Format(langTxt, getLang(eLID.Cmp, ((CampInfo)GI().camp[j]).nID)));
			}
		}
	}

	/// <summary>
	/// Script name is "story" plus the last three characters of "000" + map ID, so ID 7 loads
	/// "story007".
	/// </summary>
	public void LoadScn()
	{
		string scrNum = "story" + Common.Right("000" + tohorategy.map[GI().mapNo].ID, 3);
		base.gameMgr.scrCtrl.loadScenario(scrNum);
	}

	/// <summary>
	/// Passes time and trigger values to the script in story mode. These use 30-day months of
	/// 1000-tick days, unlike updateScore: TimeCount 50000 gives Day 20 and Month 1.
	/// </summary>
	public void setFlags(eTrigger trig)
	{
		if (isStory())
		{
			int elapsed = GI().TimeCount / 1000;
			int day = elapsed % 30;
			int month = elapsed / 30 % 12;
			base.gameMgr.scrCtrl.setValue("Day", day.ToString());
			base.gameMgr.scrCtrl.setValue("Month", month.ToString());
			base.gameMgr.scrCtrl.setValue("trig", ((int)trig).ToString());
			base.gameMgr.scrCtrl.setValue("Rand100", UnityEngine.Random.Range(0, 100).ToString());
		}
	}

	/// <summary>
	/// Places up to n objects of type no for camp cno along the spiral around (x, y), skipping the
	/// center. Each eligible cell (Obj below 106, no unit) is taken with 1-in-6 chance from a
	/// Random seeded by (RandomSeed + no)/(cno + 1), so the same seed, object and camp give the
	/// same layout. A taken cell gets the owner, terrain 6 to 8, the object, full HP and sight;
	/// fewer than n are placed if the spiral ends first.
	/// </summary>
	public void InstallAltar(int cno, int no, int n, int x, int y)
	{
		System.Random random = new System.Random((MAP.RandomSeed + no) / (cno + 1));
		int offset = 1;
		while (n > 0)
		{
			if (offset >= deven.Length)
			{
				break;
			}
			int cellX = x + ((y % 2 != 0) ? ((int)dodd[offset].x) : ((int)deven[offset].x));
			int cellY = y + ((y % 2 != 0) ? ((int)dodd[offset].y) : ((int)deven[offset].y));
			if (0 <= cellX && cellX < MAP.MapWidth && 0 <= cellY && cellY < MAP.MapHeight)
			{
				CellInfo cellInfo = tohorategy.gi.map[cellX + cellY * MAP.MapWidth];
				if (cellInfo.Obj < 106 && !isExistButai(cellX, cellY) && random.Next(6) == 0)
				{
					cellInfo.Ocp = (byte)cno;
					cellInfo.Ter = (byte)(random.Next(3) + 6);
					cellInfo.Obj = (byte)no;
					BuildInfo buildInfo = BuildData(cellInfo.Obj + 13);
					cellInfo.HP = buildInfo.HP;
					RevealByBuild(cellInfo);
					n--;
					if (n == 0)
					{
						break;
					}
				}
			}
			offset++;
		}
	}

	/// <summary>
	/// Returns the first spiral cell, center included, with Obj below 106 and no unit. If none is
	/// found it returns the last in-map cell examined (or a blank cell if none was in the map), so
	/// callers cannot tell a miss from a hit by the result alone.
	/// </summary>
	public CellInfo SearchEnableToEnter(int x, int y)
	{
		int offset = 0;
		int wanted = 1;
		CellInfo result = new CellInfo();
		while (wanted > 0)
		{
			if (offset >= deven.Length)
			{
				break;
			}
			int cellX = x + ((y % 2 != 0) ? ((int)dodd[offset].x) : ((int)deven[offset].x));
			int cellY = y + ((y % 2 != 0) ? ((int)dodd[offset].y) : ((int)deven[offset].y));
			if (0 <= cellX && cellX < MAP.MapWidth && 0 <= cellY && cellY < MAP.MapHeight)
			{
				result = tohorategy.gi.map[cellX + cellY * MAP.MapWidth];
				if (result.Obj < 106 && !isExistButai(cellX, cellY))
				{
					DebugLog("from x,y= " + x + "," + y + " find= " + cellX + "," + cellY);
					wanted--;
					if (wanted == 0)
					{
						break;
					}
				}
			}
			offset++;
		}
		return result;
	}
}
