/*
 * Plays the opening scene of story map 1 from a new game and checks its text, portraits, windows,
 * backlog, system menu and exit prompt against the screen dump, then starts the win scene by
 * setting the game status. Map1 is the common start, returning the dump taken 60 waits after the
 * map is picked, with the first line shown.
 */
using System.Linq;
using Xunit;

// story001 (霧の湖): its opening scene runs when the map opens, its win scene when it is won.
public class StoryTests
{
	/// <summary>
	/// Parts of the scene's first line and of the later line the tests wait for.
	/// </summary>
	const string First = "紅い霧のせいで", Cirno = "ここはあたいの縄張りだ";

	static Player Map1(out string screen)
	{
		Player p = Play.Title();
		screen = p.Run("click NewGame", "wait 30", "click BTN_MAP1", "wait 60", "screen");
		return p;
	}

	[Fact]
	public void OpeningShowsLinesWaitsForClickAndTimeTintsThenClosesOnTheMap()
	{
		Player p = Map1(out string s);
		Assert.Contains("sprite MsgFrame_0", s);
		Assert.Contains("label \"霊夢\"", s);
		Assert.Contains(First, s);
		// Waiting alone never reaches the next line, and 20 waits after a click are still too few;
		// it appears after 20 more.
		Assert.DoesNotContain(Cirno, p.Run("wait 30", "screen"));
		Assert.DoesNotContain(Cirno, p.Run("click 500 300", "wait 20", "screen"));
		s = p.Run("wait 20", "screen");
		Assert.Contains("label \"" + Cirno, s);
		Assert.Contains("sprite STD0 at 8,296 256x272 color 0.5,0.5,1", s);
		s = p.Run("click 500 300", "wait 3", "click 500 300", "wait 3", "screen");
		Assert.Matches("神社のそばに|祭祀祭壇で祈祷すれば", s);
		Assert.DoesNotContain("error", s);
		s = p.Run("click 500 300", "wait 3", "screen");
		Assert.DoesNotContain("MsgFrame", s);
		Assert.DoesNotContain("error", s);
		Assert.IsType<GM_MAP>(p.Game.CurrentMode);
		// After the last click the mode is the map, with exactly one cell holding object 113.
		Assert.Single(p.Game.gi.map.Cast<CellInfo>(), c => c.Obj == 113);
	}

	[Fact]
	public void APortraitIsScaledByItsOwnSize()
	{
		Player p = Map1(out _);
		((GM_ADV)p.Game.CurrentMode).DrawStand("TUTO001", 0, 100);
		SpriteInfo std = p.Game.CurrentMode.getSpr("STD0").Info;
		Assert.Equal((1024, 576, 0.25f), (std.UW, std.VH, std.scaleU));
	}

	/// <summary>
	/// Setting AdvWin after skipping the opening starts the win scene; a map already marked cleared
	/// gets no new cards, a first clear gets 2, and C002's SPC(1) then equals the deck count less
	/// one.
	/// </summary>
	[Theory]
	[InlineData(false, 2)]
	[InlineData(true, 0)]
	public void WinSceneSwitchesOnTheSetValuePlaysSeAndAddsCardsOnlyOnFirstClear(bool cleared, int added)
	{
		Player p = Map1(out _);
		p.Run("click SkipBtn", "wait 60");
		if (cleared) p.Game.UserPlayerInfo.setMapClear(1);
		int n = p.Game.UserDeck.Num;
		p.Game.gi.stat = eGameStatus.AdvWin;
		string s = p.Run("wait 5", "screen");
		Assert.Contains("これで湖も少しは静かになるわね。", s);
		Assert.Contains("sound se094", s);
		s = p.Run("click 500 300", "wait 3", "click 500 300", "wait 3", "screen");
		Assert.Contains("霧の出所は湖の向こうの館ね。", s);
		Assert.Equal(n + added, p.Game.UserDeck.Num);
		if (added > 0) Assert.Equal(p.Game.UserDeck.Num - 1, p.Game.UserDeck[p.Game.UserDeck.Indexof("C002")].getSPC(1));
	}

	[Fact]
	public void CloseHidesTheWindowsAutoAdvancesSkipRunsToTheEnd()
	{
		Player p = Map1(out _);
		// AUTOSPEED 4 lets auto mode reach the next line within 70 waits.
		p.Game.sysInfo.AUTOSPEED = 4;
		// After CloseBtn, a click neither brings the frame back nor moves on to the next line.
		string s = p.Run("click CloseBtn", "wait 2", "click 500 300", "wait 40", "screen");
		Assert.DoesNotContain("MsgFrame", s);
		Assert.DoesNotContain(Cirno, s);
		Assert.Contains(Cirno, p.Run("click AutoBtn", "wait 70", "screen"));
		Assert.DoesNotContain("MsgFrame", p.Run("click SkipBtn", "wait 60", "screen"));
	}

	[Fact]
	public void BacklogListsLinesScrollsByButtonsAndDragAndClosesOnEscape()
	{
		Player p = Map1(out _);
		string Log(params string[] c) => p.Run(c).Replace("\r", "");	// the backlog's lines end in \r\n
		string s = Log("click 500 300", "wait 40", "click 500 300", "wait 3", "click BackBtn", "wait 2", "screen");
		// The label holds the whole log, entries joined by newlines that the dump shows escaped as
		// \n.
		Assert.Contains("label \"霊夢\\n" + First + "、湖のまわりが騒がしいわね。\\n\\nチルノ\\n" + Cirno + "！さっさと帰れ！\\n\\n霊夢\\nはいはい", s);
		// Btn_DOWN scrolls the log to start at the second speaker, Btn_UP back to the first, and
		// the drag to the last entry.
		Assert.Contains("label \"チルノ\\n", Log("click Btn_DOWN", "wait 1", "screen"));
		Assert.Contains("label \"霊夢\\n" + First, Log("click Btn_UP", "wait 1", "screen"));
		Assert.Contains("label \"霊夢\\nはいはい", Log("drag 400 100 400 300", "wait 10", "screen"));
		// Escape closes only the backlog; the scene's message frame is still there.
		s = p.Run("key Escape", "wait 2", "screen");
		Assert.DoesNotContain("HisBG", s);
		Assert.Contains("sprite MsgFrame_0", s);
	}

	[Theory]
	[InlineData("Btn_LOAD", "sprite SaveLoadBG")]
	[InlineData("Btn_CONFIG", "sprite CfgBG")]
	[InlineData("Btn_LOG", "sprite HisBG")]
	[InlineData("Btn_TITLE", "\"ゲームを中断しますか？\"")]
	public void SystemMenuOpensEachScreen(string button, string shown)
	{
		Player p = Map1(out _);
		Assert.Contains("sprite Btn_LOG", p.Run("click SysBtn", "wait 5", "screen"));
		Assert.Contains(shown, p.Run("click " + button, "wait 5", "screen"));
	}

	[Theory]
	[InlineData("Btn_YES", false)]
	[InlineData("Btn_NO", true)]
	public void ExitAfterYesEndsTheSceneNoGoesOn(string button, bool goesOn)
	{
		Player p = Map1(out _);
		string s = p.Run("click SysBtn", "wait 5", "click Btn_TITLE", "wait 5", "click " + button, "wait 5", "screen");
		// Yes ends the scene, so neither its frame nor its mode remains; No keeps both.
		Assert.Equal(goesOn, s.Contains("sprite MsgFrame_0"));
		Assert.Equal(goesOn, p.Game.CurrentMode is GM_ADV);
	}
}
