/*
 * Plays maps through the Player's scripted input, from either a random map with the panel's
 * default settings or story map 1 after its opening scene is skipped. Helpers find units by camp,
 * turn a cell into a click at its hex's screen centre, send the first unit out of its capital, and
 * mark whole camps as dying. Tests then run the clock with ToolIcon3 for a number of frames and
 * check unit positions and flags, cell buildings and camp mana, or call the computer camp's
 * private thinking by reflection. A frame is 1/30 s, so "wait 300" is ten seconds of map time.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// Playing a map: a random map (BTN_RND, btn_Rand2) or story map 1 (fixed layout) after its opening scene.
public class MapTests
{
	internal static Player Random(string dir = null)
	{
		Player p = Play.Title(dir);
		// Uses the random panel's default settings; the last 30 frames give the map time to build.
		p.Run("click NewGame", "wait 5", "click BTN_RND", "wait 5", "click btn_Rand2", "wait 30");
		return p;
	}

	internal static Player Story()
	{
		Player p = Play.Title();
		p.Run("click NewGame", "wait 5", "click BTN_MAP1", "wait 30");
		// The opening scene has to end before the map takes input.
		Skip(p);
		return p;
	}

	// Clicks through a scene (GM_ADV) until the map is back.
	internal static void Skip(Player p)
	{
		// Stops after 5 scenes, so a scene that never ends cannot loop the test forever.
		for (int i = 0; i < 5 && p.Game.CurrentMode is GM_ADV; i++)
		{
			p.Run("click SkipBtn", "wait 30");
		}
	}

	internal static GM_MAP Map(Player p) => (GM_MAP)p.Game.GetMode(eGAMEMODE.GM_MAP);

	/// <summary>
	/// The first unit of that camp in the unit list; throws if the camp has none.
	/// </summary>
	internal static ButaiInfo Unit(Player p, int camp) => p.Game.gi.butai.Cast<ButaiInfo>().First(b => b.CampNo == camp);

	// Clicks the centre of the hex drawn for cell (x, y).
	static string Cell(Player p, int x, int y)
	{
		// Matches the cell by its linear index x + y × MapWidth, and only among visible cells, so
		// the cell has to be on screen.
		Sprite s = p.Game.SM.sprOrder.Values.Cast<Sprite>().First(c => c.Info.Visible && c.Info.getName().StartsWith("Cell") && (int)c.Info.Value == x + y * Map(p).MAP.MapWidth);
		// The centre in sprite space is offset plus position plus half the size, scaled to the
		// screen by rateW and rateH; for example rx 0, X 100 and Width 64 at rateW 1 give x 132.
		return $"click {(s.Info.rx + s.Info.X + s.Info.Width / 2) * p.Game.rateW} {(s.Info.ry + s.Info.Y + s.Info.Height / 2) * p.Game.rateH}";
	}

	// Reimu leaves the capital (4,2) by the unit panel (list icon, then its Move command) and is sent to cell (x, y).
	static void Send(Player p, int x, int y)
	{
		// After the Move command, clicking the target cell sets the unit's destination.
		p.Run("click bl_0000", "wait 5", "click bl_0000", "wait 5", "click bl_0000", "wait 20", "click cmd_0000", "wait 20", Cell(p, x, y), "wait 5");
	}

	[Fact]
	public void BoardIsDrawnScrollsByKeysAndWheelSetsSpeed()
	{
		Player p = Random();
		string s = p.Run("screen");
		Assert.Contains("sprite Cell", s);
		Assert.Contains("sprite Build", s);
		Assert.Contains("sprite bl_0000", s);
		Sprite cell = p.Game.SM.sprOrder.Values.Cast<Sprite>().First(c => c.Info.getName() == "Cell0");
		// Cell0's Value is the map index it shows, so it changes when the board scrolls.
		float x0 = cell.Info.Value;
		p.Run("key D 3");
		float x1 = cell.Info.Value;
		p.Run("key A 6");
		// Passes if either of the two scrolls moves the view, so a view already at one edge still
		// passes.
		Assert.True(x0 != x1 || x1 != cell.Info.Value);
		int speed = p.Game.sysInfo.SPEED;
		p.Run("wheel -1");
		// One wheel step down raises the speed setting by 1.
		Assert.Equal(speed + 1, p.Game.sysInfo.SPEED);
		Assert.DoesNotContain("error", s + p.Run("wait 5"));
	}

	[Fact]
	public void ClockStartsAndStopsTimeWhileManaAndCountGrow()
	{
		Player p = Random();
		int mana = p.Game.gi.camp.Cast<CampInfo>().First().TUE;
		Assert.Contains("sprite AnimClock", p.Run("click ToolIcon3", "wait 300", "screen"));
		// 300 frames are 10 s of running clock.
		Assert.True(p.Game.gi.TimeCount > 100);
		Assert.True(p.Game.gi.camp.Cast<CampInfo>().First().TUE > mana);
		p.Run("click AnimClock", "wait 2");
		int t = p.Game.gi.TimeCount;
		Assert.Contains("sprite ToolIcon3", p.Run("wait 100", "screen"));
		// The clock is stopped, so 100 more frames must leave TimeCount unchanged.
		Assert.Equal(t, p.Game.gi.TimeCount);
	}

	[Fact]
	public void SelectedUnitLeavesTheCapitalAndWalksToTheClickedCell()
	{
		Player p = Story();
		ButaiInfo reimu = Unit(p, 1);
		Send(p, 6, 4);
		// The destination is set at once, and the unit is no longer resident in its capital before
		// it has moved.
		Assert.Equal((6, 4), (reimu.DX, reimu.DY));
		Assert.Equal(0, (int)(reimu.STAT & eSTAT.RESIDENT));
		string s = p.Run("click ToolIcon3", "wait 300", "screen");
		// With the clock running for 300 frames, the unit gets all the way to the target.
		Assert.Equal((6, 4), (reimu.X, reimu.Y));
		Assert.Contains("sprite B_10000", s);
	}

	[Fact]
	public void ShiftDragSelectsTheUnitsInTheRectangle()
	{
		Player p = Story();
		ButaiInfo reimu = Unit(p, 1);
		Send(p, 6, 4);
		// The clock is stopped again so no unit moves before the selection.
		p.Run("click ToolIcon3", "wait 300", "click AnimClock", "wait 5");
		// Nothing is selected before the drag.
		Assert.Empty(Map(p).collect);
		// Holding LeftShift during the drag selects the units inside the rectangle, here only
		// Reimu.
		p.Run("drag 100 100 1000 400 LeftShift", "wait 5");
		Assert.Equal(new object[] { reimu }, Map(p).collect.ToArray());
	}

	[Fact]
	public void UpgradingAnAltarFromTheCommandPanelPaysItsMana()
	{
		Player p = Story();
		ButaiInfo reimu = Unit(p, 1);
		CampInfo camp = (CampInfo)p.Game.gi.camp[0];
		Send(p, 5, 1);
		// Runs 1000 frames so Reimu reaches cell (5,1), stops the clock, then clicks that cell
		// twice.
		p.Run("click ToolIcon3", "wait 1000", "click AnimClock", "wait 2", Cell(p, 5, 1), "wait 5", Cell(p, 5, 1), "wait 20");
		// The command buttons are named by list index, so the index of BuildSmmn picks the button;
		// index 2 is cmd_0002.
		int n = Map(p).collectOccasionalIconList(reimu).Cast<CommandInfo>().ToList().FindIndex(c => c.com == eCommandBtn.BuildSmmn);
		int mana = camp.SAT;
		p.Run($"click cmd_{n:D4}", "wait 2");
		CellInfo c = p.Game.gi.map[5 + 1 * Map(p).MAP.MapWidth];
		Assert.Equal(111, c.Obj);
		Assert.Equal(reimu, c.Constructor);
		// The upgrade costs 600 of the camp's SAT.
		Assert.Equal(mana - 600, camp.SAT);
	}

	[Fact]
	public void AWallIsBuiltToTheEndAndFreesItsBuilder()
	{
		Player p = Story();
		ButaiInfo reimu = Unit(p, 1);
		Send(p, 6, 4);
		// Stops the clock, then clicks (6,4) twice to open Reimu's commands.
		p.Run("click ToolIcon3", "wait 300", "click AnimClock", "wait 2", Cell(p, 6, 4), "wait 5", Cell(p, 6, 4), "wait 20");
		int n = Map(p).collectOccasionalIconList(reimu).Cast<CommandInfo>().ToList().FindIndex(c => c.com == eCommandBtn.BuildWall);
		// The wall is placed on the next cell east, (7,4), and the clock runs for 100 frames.
		p.Run($"click cmd_{n:D4}", "wait 2", Cell(p, 7, 4), "wait 2", "click ToolIcon3", "wait 100");
		CellInfo wall = p.Game.gi.map[7 + 4 * Map(p).MAP.MapWidth];
		Assert.Equal((159, reimu), (wall.Obj, wall.Constructor));
		p.Run("wait 1500");
		// After 1500 more frames the build count reaches its maximum, the wall has 300 HP and no
		// builder.
		Assert.Equal((wall.UnderCMax, 300, null), (wall.UnderC, wall.HP, wall.Constructor));
		// The builder is no longer flagged as doing a job.
		Assert.Equal(0, (int)(reimu.STAT & eSTAT.DOING));
	}

	[Fact]
	public void ComputerCampSendsItsUnitsOutOnItsOwn()
	{
		Player p = Story();
		ButaiInfo cirno = Unit(p, 2);
		(int, int) home = (cirno.X, cirno.Y);
		// 600 frames are 20 s with no order from the test.
		p.Run("click ToolIcon3", "wait 600");
		Assert.Equal(0, (int)(cirno.STAT & eSTAT.RESIDENT));
		Assert.NotEqual(home, (cirno.X, cirno.Y));
	}

	/// <summary>
	/// Picks the private overload by the runtime types of the arguments, so ints must be passed as
	/// ints, and runs it on think[1], the thinker for the second camp.
	/// </summary>
	static object Think(Player p, string name, params object[] a) =>
		typeof(CampThink).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, a.Select(o => o.GetType()).ToArray()).Invoke(Map(p).think[1], a);

	[Fact]
	public void ComputerUnitReturningToAnAltarThePlayerHoldsHeadsForItsCapital()
	{
		Player p = Story();
		ButaiInfo reimu = Unit(p, 1), cirno = Unit(p, 2);
		CellInfo altar = (CellInfo)Think(p, "searchNearestAltar", cirno.X, cirno.Y, 2);
		(reimu.X, reimu.Y, reimu.DX, reimu.DY) = (altar.X, altar.Y, altar.X, altar.Y);
		cirno.Dest = "#RETURNBASE";
		// One thinking step for Cirno, whose destination is the return-to-base marker.
		Map(p).think[1].IndvisualThink(cirno);
		POS capital = ((CampInfo)p.Game.gi.camp[1]).Capital;
		Assert.Equal((capital.x, capital.y), (cirno.DX, cirno.DY));
		// Only Cirno's destination changes; Reimu's stays on the altar.
		Assert.Equal((altar.X, altar.Y), (reimu.DX, reimu.DY));
	}

	// Cells of the unit's 10x10 block (20..29) that its camp has not seen: it heads for the one farthest from it.
	[Fact]
	public void ComputerUnitExploresTheFarthestUnseenCellOfItsBlock()
	{
		Player p = Story();
		// Clearing the second camp's sight array leaves no cell seen.
		System.Array.Clear(((CampInfo)p.Game.gi.camp[1]).sight);
		CellInfo c = (CellInfo)Think(p, "searchNearestUnexplored", 21, 21, 2);
		// Searching from (21,21), the chosen cell lies in the block's far corner, x and y of 25 or
		// more.
		Assert.True(c.X >= 25 && c.Y >= 25, $"{c.X},{c.Y}");
	}

	[Fact]
	public void DatabaseIconShowsEachCampAndSpaceClosesIt()
	{
		Player p = Random();
		string s = p.Run("click ToolIcon2", "wait 5", "screen");
		// The database lists the player camp and the computer camp by their labels.
		Assert.Contains("\"プレイヤー\"", s);
		Assert.Contains("\"コンピュータ\"", s);
		// Space closes the database and its OK button is no longer drawn.
		Assert.DoesNotContain("sprite Btn_OK", p.Run("key Space", "wait 5", "screen"));
	}

	[Fact]
	public void WinningStoryMapPlaysWinSceneSetsClearFlagAndReturnsToMapSelect()
	{
		Player p = Story();
		foreach (ButaiInfo b in p.Game.gi.butai.Cast<ButaiInfo>().Where(b => b.CampNo == 2))
		{
			b.STAT = eSTAT.DYING;
			b.DeadCount = 0.2f;
		}
		// 20 frames with the clock running are enough for the win scene to start.
		p.Run("click ToolIcon3", "wait 20");
		Assert.IsType<GM_ADV>(p.Game.CurrentMode);
		Skip(p);
		Assert.Contains("sound se097", p.Run("screen"));
		Assert.Contains("sprite BTN_MAP1", p.Run("wait 100", "click Btn_OK", "wait 5", "screen"));
		// The first map is recorded as cleared.
		Assert.True(p.Game.UserPlayerInfo.getMapClear(1));
	}

	/// <summary>
	/// Sets every unit of the camp to dying with a short death count; the tests then run frames for
	/// it to take effect.
	/// </summary>
	internal static void Defeat(Player p, int camp)
	{
		foreach (ButaiInfo b in p.Game.gi.butai.Cast<ButaiInfo>().Where(b => b.CampNo == camp))
		{
			b.STAT = eSTAT.DYING;
			b.DeadCount = 0.2f;
		}
	}

	[Fact]
	public void LosingAStoryMapLeavesTheNextMapLocked()
	{
		Player p = Story();
		Defeat(p, 1);
		// Defeat, the result dialog's OK, then back to campaign 1 on map select.
		string s = p.Run("click ToolIcon3", "wait 130", "click Btn_OK", "wait 5", "click BTN_CMPN1", "wait 5", "screen");
		Assert.Contains("sprite BTN_MAP2", s);
		Assert.DoesNotContain("error", s);
		Assert.False(p.Game.UserPlayerInfo.getMapClear(1));
		// Without a win, map 2's button is drawn but stays disabled.
		Assert.False(p.Game.CurrentMode.getSpr("BTN_MAP2").Info.Enabled);
	}

	[Fact]
	public void TheResultDialogAfterTheLabelShowsEachCampAndSpaceGoesOnToMapSelect()
	{
		Player p = Random();
		Defeat(p, 2);
		string s = p.Run("click ToolIcon3", "wait 150", "screen");
		CampInfo player = (CampInfo)p.Game.gi.camp[0];
		// Each camp's name heads a column on the result dialog, at x 280 and 430 on row 62.
		Assert.Contains("\"博麗神社\" at 280,62", s);
		Assert.Contains("\"紅魔館\" at 430,62", s);
		// The player's TUE is printed in its column at row 98.
		Assert.Contains($"\"{player.TUE}\" at 280,98", s);
		p.Run("key Space", "wait 5");
		Assert.IsType<GM_MAPSELECT>(p.Game.CurrentMode);
	}

	[Fact]
	public void SystemMenuOpensConfigAndReturnsToTitleAfterYes()
	{
		Player p = Random();
		Assert.Contains("sprite Slider_SPEED", p.Run("click ToolIcon1", "wait 5", "click Btn_CONFIG", "wait 5", "screen"));
		// Closes config, opens the system menu again and backs out of it before trying the title
		// button.
		p.Run("click Btn_OK", "wait 5", "click ToolIcon1", "wait 5", "click Btn_BACK", "wait 5");
		// The title button asks for confirmation first.
		Assert.Contains("ゲームを中断しますか", p.Run("click ToolIcon1", "wait 5", "click Btn_TITLE", "wait 5", "screen"));
		Assert.Contains("sprite NewGame", p.Run("click Btn_YES", "wait 30", "screen"));
	}

	[Fact]
	public void LogInTheSystemMenuShowsTheBacklogAndReturnsToTheMap()
	{
		Player p = Story();
		string s = p.Run("click ToolIcon1", "wait 5", "click Btn_LOG", "wait 5", "screen");
		Assert.Contains("sprite HisBG", s);
		// The backlog holds a line spoken in the opening scene.
		Assert.Contains("はいはい、妖精退治も巫女の仕事よ。", s);
		s = p.Run("click Btn_BACK", "wait 5", "screen");
		Assert.DoesNotContain("HisBG", s);
		Assert.IsType<GM_MAP>(p.Game.CurrentMode);
	}

	[Fact]
	public void DebugWindowAddsManaAndWins()
	{
		// Created before the player starts and deleted in finally, so no other test runs with it
		// present.
		string marker = "yuriyurarararayuruyuridaijiken.txt";
		File.WriteAllText(marker, "");
		try
		{
			Player p = Random();
			CampInfo camp = (CampInfo)p.Game.gi.camp[0];
			int mana = camp.TUE;
			Assert.Contains("window \"Map Para\"", p.Run("key Escape", "wait 2", "screen"));
			// The first button in the debug window adds 10000 TUE.
			p.Run("click 65 135", "wait 2");
			Assert.Equal(mana + 10000, camp.TUE);
			// The next button wins the map, and the win label shows once Escape closes the window.
			Assert.Contains("sprite WinLbl", p.Run("click 65 160", "wait 2", "key Escape", "wait 3", "screen"));
		}
		finally
		{
			File.Delete(marker);
		}
	}
}
