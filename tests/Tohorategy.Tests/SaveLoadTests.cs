/*
 * Drives the game through a Player with click, wait, key and drag commands, saves a board to a
 * slot and loads it back from the map's system menu, the title's load screen or a scene, then
 * compares the text dump made by Board before and after. Tests that start Play.Title again on the
 * same folder check what outlives a new start: slot files, the user record, cards, opened maps and
 * settings. Each save made through the screens is confirmed with Btn_YES after SaveTo. Other tests
 * build save files by hand to check paging and empty slots, and call the user record, the manager
 * and the binder directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

public class SaveLoadTests
{
	// The first story map on a new save folder, past its opening scene, after some time has gone by.
	static Player StoryMap(string dir)
	{
		Player p = Play.Title(dir);
		p.Run("click NewGame", "wait 30", "click BTN_MAP1", "wait 30");
		// Clicks through the opening scene's message frames until none is shown, stopping after 20
		// clicks so a scene that keeps its frame cannot hang the test.
		for (int i = 0; i < 20 && p.Run("screen").Contains("sprite MsgFrame_0"); i++)
			p.Run("click MsgFrame_0", "wait 10");
		p.Run("click ToolIcon3", "wait 200", "click AnimClock", "wait 5");
		return p;
	}

	/// <summary>
	/// Opens the save screen from the map's ToolIcon1 menu, picks the slot and returns the screen
	/// with the save or overwrite question, so the caller still has to click Btn_YES. Screen slots
	/// are one above file numbers: slot 3 is written as Save02 and Thumb02.
	/// </summary>
	static string SaveTo(Player p, int slot) =>
		p.Run("click ToolIcon1", "wait 10", "click Btn_SAVE", "wait 10", "click Slot" + slot, "click Done", "wait 5", "screen");

	// Camps, units, cells (territory is drawn afresh on loading), time and script values.
	static string Board(TOHORATEGY g) =>
		$"time {g.gi.TimeCount} map {g.gi.mapNo}\n"
		+ string.Concat(g.gi.camp.Cast<CampInfo>().Select(c => $"camp {c.Index} {c.nID} {c.TUE} {c.WED} {c.THI} {c.FRI} {c.SAT} {c.alive}\n"))
		+ string.Concat(g.gi.butai.Cast<ButaiInfo>().Select(b => $"unit {b.ID} {b.CampNo} {b.X},{b.Y},{b.Z} {b.STAT} hp {b.HP} mp {b.MP}\n"))
		+ string.Concat(g.gi.map.Select(c => $"{c.Ter}/{c.Obj}/{c.HP}/{c.UnderC} "))
		+ string.Concat(g.valueTable.Keys.Cast<object>().OrderBy(k => k.ToString()).Select(k => $"\n{k}={g.valueTable[k]}"));

	/// <summary>
	/// A fresh temporary folder per test keeps other tests' slot files off the save and load
	/// screens.
	/// </summary>
	[Fact]
	public void SaveFromTheMapWritesTheSlotWithItsDateAndThumbnail()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = StoryMap(dir);
		Assert.Contains("保存しますか？", SaveTo(p, 3));
		p.Run("click Btn_YES", "wait 5");
		Assert.True(File.Exists(dir + "/GYDNSave/Save02") && File.Exists(dir + "/GYDNSave/Thumb02."));
		// Reopening the save screen shows the slot's comment at its fixed place and a thumbnail
		// instead of the NoData picture, while the unused slot 4 still shows NoData.
		string s = p.Run("click ToolIcon1", "wait 10", "click Btn_SAVE", "wait 10", "screen");
		Assert.Contains($"\"{p.Game.gi.SaveComment}\" at 184,216", s);
		Assert.DoesNotContain("NoData sprite Thumb3", s);
		Assert.Contains("NoData sprite Thumb4", s);
		Assert.DoesNotContain("error", s);
	}

	[Fact]
	public void LoadFromTheTitleAfterARestartRestoresTheBoardAndPlayGoesOn()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = StoryMap(dir);
		SaveTo(p, 3);
		p.Run("click Btn_YES", "wait 5");
		string saved = Board(p.Game);
		// A new title on the same folder stands for a restart, so the board can only come back
		// from the files.
		p = Play.Title(dir);
		string s = p.Run("click LoadGame", "wait 10", "click Slot3", "click Done", "wait 5", "click Btn_YES", "wait 30", "screen");
		Assert.DoesNotContain("error", s);
		Assert.Equal(saved, Board(p.Game));
		// Time counting up after the load shows the loaded map is playable, not only drawn.
		int t = p.Game.gi.TimeCount;
		p.Run("click ToolIcon3", "wait 100");
		Assert.True(p.Game.gi.TimeCount > t);
	}

	[Fact]
	public void LoadFromTheMapsSystemMenuGoesBackToTheSavedBoard()
	{
		Player p = StoryMap(null);
		SaveTo(p, 1);
		p.Run("click Btn_YES", "wait 5");
		string saved = Board(p.Game);
		p.Run("click ToolIcon3", "wait 100", "click AnimClock", "wait 5");
		// Letting time run first makes the board differ, so the equal boards after the load prove
		// the load replaced it.
		Assert.NotEqual(saved, Board(p.Game));
		string s = p.Run("click ToolIcon1", "wait 10", "click Btn_LOAD", "wait 10", "click Slot1", "click Done", "wait 5", "click Btn_YES", "wait 5", "screen");
		Assert.DoesNotContain("error", s);
		Assert.Equal(saved, Board(p.Game));
	}

	// Opens the load screen by the given commands and loads slot 1.
	static string Load(Player p, params string[] open) =>
		p.Run(open.Concat(new[] { "wait 10", "click Slot1", "click Done", "wait 5", "click Btn_YES", "wait 30", "screen" }).ToArray());

	// Time runs on the loaded board.
	static string RunTime(Player p)
	{
		int t = p.Game.gi.TimeCount;
		string s = p.Run("click ToolIcon3", "wait 100", "screen");
		Assert.True(p.Game.gi.TimeCount > t);
		return s;
	}

	// The opening scene of story map 1, on a new game.
	static Player Scene(string dir)
	{
		Player p = Play.Title(dir);
		p.Run("click NewGame", "wait 30", "click BTN_MAP1", "wait 30");
		Assert.IsType<GM_ADV>(p.Game.CurrentMode);
		return p;
	}

	[Fact]
	public void ARandomMapsSaveLoadsAtItsOwnSizeAfterARestart()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = MapTests.Random(dir);
		SaveTo(p, 1);
		p.Run("click Btn_YES", "wait 5");
		string saved = Board(p.Game);
		p = Play.Title(dir);
		string s = Load(p, "click LoadGame");
		Assert.Equal(saved, Board(p.Game));
		// The width is checked after the restart, where only the save file can supply the random
		// map's size.
		Assert.Equal(25, MapTests.Map(p).MAP.MapWidth);
		Assert.DoesNotContain("error", s + RunTime(p));
	}

	[Fact]
	public void LoadFromTheTitleAfterALoadFromTheMapsMenuLoadsTheBoard()
	{
		Player p = StoryMap(null);
		SaveTo(p, 1);
		p.Run("click Btn_YES", "wait 5");
		string saved = Board(p.Game);
		// One load from the map's menu, then back to the title, checks that the title's load still
		// works after that first load.
		Load(p, "click ToolIcon1", "wait 10", "click Btn_LOAD");
		p.Run("click ToolIcon1", "wait 5", "click Btn_TITLE", "wait 5", "click Btn_YES", "wait 30");
		string s = Load(p, "click LoadGame");
		Assert.Equal(saved, Board(p.Game));
		Assert.DoesNotContain("error", s + RunTime(p));
	}

	/// <summary>
	/// Saving through a scene's SysBtn keeps the unit list, which must not come back empty after
	/// the restart.
	/// </summary>
	[Fact]
	public void ASaveFromASceneHoldsTheDecksAndLoadsAfterARestart()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = Scene(dir);
		p.Run("click SysBtn", "wait 5", "click Btn_SAVE", "wait 10", "click Slot1", "click Done", "wait 5", "click Btn_YES", "wait 5");
		string saved = Board(p.Game);
		p = Play.Title(dir);
		string s = Load(p, "click LoadGame");
		Assert.Equal(saved, Board(p.Game));
		Assert.NotEmpty(p.Game.gi.butai);
		Assert.DoesNotContain("error", s + RunTime(p));
	}

	[Fact]
	public void ALoadFromASceneEndsItAndGivesTheLoadedBoard()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = StoryMap(dir);
		SaveTo(p, 1);
		p.Run("click Btn_YES", "wait 5");
		string saved = Board(p.Game);
		// The scene is opened after the save, so loading from its SysBtn menu has to end the scene
		// and switch to the map mode.
		p = Scene(dir);
		string s = Load(p, "click SysBtn", "wait 5", "click Btn_LOAD");
		Assert.IsType<GM_MAP>(p.Game.CurrentMode);
		Assert.Equal(saved, Board(p.Game));
		Assert.DoesNotContain("error", s + RunTime(p));
	}

	[Fact]
	public void OpenedMapsAndCardsStayAfterARestart()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = Play.Title(dir);
		p.Game.UserDeck.AddNew(p.Game.CharaData("C002"));	// as the first map's won scene does
		p.Game.UserPlayerInfo.setMapOpen(1);
		int cards = p.Game.UserDeck.Num;
		// Clicking NewGame is what this test and the user record test rely on to write the user
		// record before the restart.
		p.Run("click NewGame", "wait 30");
		p = Play.Title(dir);
		Assert.Equal(cards, p.Game.UserDeck.Num);
		p.Run("click NewGame", "wait 30");
		Assert.True(p.Game.CurrentMode.getSpr("BTN_MAP2").Info.Enabled);
	}

	[Fact]
	public void SettingsSurviveARestart()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = Play.Title(dir);
		p.Run("click Config", "wait 10", "drag 461 154 600 154", "drag 400 266 560 266", "click Btn_OK", "wait 5");
		(short, short) set = (p.Game.sysInfo.BGM_Volume, p.Game.sysInfo.SPEED);
		// Comparing with (3, 0) makes sure the drags moved at least one value off its start, so
		// the restart check is not passing on defaults.
		Assert.NotEqual(((short)3, (short)0), set);
		p = Play.Title(dir);
		Assert.Equal(set, (p.Game.sysInfo.BGM_Volume, p.Game.sysInfo.SPEED));
	}

	/// <summary>
	/// File numbers run one below slots, so Save05, Save20 and Save31 are slots 6, 21 and 32, which
	/// open pages 1, 3 and 4. The older file's write time is set an hour back so the newest is
	/// never in doubt, and exactly one page tab must be toggled.
	/// </summary>
	[Theory]
	[InlineData(20, 5, 1)]
	[InlineData(5, 20, 3)]
	[InlineData(0, 31, 4)]
	public void ThePageOfTheNewestSaveOpensFirst(int older, int newer, int page)
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Directory.CreateDirectory(dir + "/GYDNSave");
		File.WriteAllText(dir + "/GYDNSave/Save" + older.ToString("D2"), "");
		File.SetLastWriteTime(dir + "/GYDNSave/Save" + older.ToString("D2"), DateTime.Now.AddHours(-1));
		File.WriteAllText(dir + "/GYDNSave/Save" + newer.ToString("D2"), "");
		Player p = Play.Title(dir);
		p.Run("click LoadGame", "wait 5");
		for (int i = 1; i <= 4; i++)
			Assert.Equal(i == page, p.Game.CurrentMode.getSpr("Page" + i).Info.Toggled);
	}

	[Theory]
	[InlineData("click Back")]
	[InlineData("key Escape")]
	public void LoadScreenDisablesEmptySlotsAndBackOrEscapeLeavesIt(string leave)
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Directory.CreateDirectory(dir + "/GYDNSave");
		// A hand-made save holding only a SaveComment, plus a copied NoData thumbnail, is enough
		// for slot 3 to be listed with its comment and enabled; slot 4, with no file, stays
		// disabled.
		File.WriteAllText(dir + "/GYDNSave/Save02", "<GameInfo><SaveComment>2000/1/1 00:00</SaveComment></GameInfo>");
		File.Copy(AppContext.BaseDirectory + "Assets/Resources/Graph/NoData.png", dir + "/GYDNSave/Thumb02.");
		Player p = Play.Title(dir);
		Assert.Contains("\"2000/1/1 00:00\" at 184,216", p.Run("click LoadGame", "wait 5", "screen"));
		Assert.True(p.Game.CurrentMode.getSpr("Slot3").Info.Enabled);
		Assert.False(p.Game.CurrentMode.getSpr("Slot4").Info.Enabled);
		p.Run(leave, "wait 5");
		Assert.IsType<GM_TITLEMENU>(p.Game.CurrentMode);
	}

	/// <summary>
	/// After slot 3 is saved once, saving there again asks the overwrite question, while the empty
	/// slot 4 asks the plain save question.
	/// </summary>
	[Theory]
	[InlineData(3, "上書きしますか？")]
	[InlineData(4, "保存しますか？")]
	public void SavingAsksToOverwriteOnlyAUsedSlot(int slot, string question)
	{
		Player p = StoryMap(null);
		SaveTo(p, 3);
		p.Run("click Btn_YES", "wait 5");
		Assert.Contains(question, SaveTo(p, slot));
	}

	[Fact]
	public void TheUserRecordIsStoredUnderTheCommonKey()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = Play.Title(dir);
		p.Game.UserPlayerInfo.setMapOpen(3);
		p.Run("click NewGame", "wait 5");
		PlayerSaveData d;
		using (FileStream f = File.OpenRead(dir + "/FENSABEXSave/User"))
			d = (PlayerSaveData)new XmlSerializer(typeof(PlayerSaveData)).Deserialize(f);
		// The record is XML read back with XmlSerializer; entry 13 of sPlayerInfo must differ from
		// its plain text and give "4" only when decrypted with the game's COMMON_KEY.
		string flag1 = (string)d.sPlayerInfo[13];
		Assert.NotEqual("4", flag1);
		Assert.Equal("4", Encrypt.DecryptString(flag1, p.Game.COMMON_KEY));
	}

	[Fact]
	public void TheManagersSlotIsKeptInItsFolderUnderTheSaveFolder()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		SaveLoadManager m = Play.Start(dir).Game.saveloadMgr;
		// The manager keeps its own slots in TOHOPOLY_Sys and names the file by the slot number as
		// passed, unlike the screens' Save02 for slot 3.
		m.gameInfo = new GameInfo { SaveComment = "slot 1" };
		m.SaveData(1);
		Assert.True(File.Exists(dir + "/TOHOPOLY_Sys/GYDNSave1.dat"));
		Assert.True(m.isExistsSaveData(1) && !m.isExistsSaveData(2));
		// Clearing gameInfo before LoadData shows the comment comes back from the file.
		m.gameInfo = null;
		m.LoadData(1);
		Assert.Equal("slot 1", m.gameInfo.SaveComment);
	}

	/// <summary>
	/// BindToType must resolve plain and generic array type names, including one that carries an
	/// assembly version.
	/// </summary>
	[Theory]
	[InlineData("System.Int32[]", typeof(int[]))]
	[InlineData("System.Collections.Generic.List`1[[System.Int32, mscorlib, Version=4.0.0.0]][]", typeof(System.Collections.Generic.List<int>[]))]
	public void TheBinderReadsArrayTypes(string name, Type type)
	{
		Assert.Equal(type, new IgnoreVersionBinder().BindToType("mscorlib", name));
	}
}
