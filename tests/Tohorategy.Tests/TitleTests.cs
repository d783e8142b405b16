/*
 * Starts the game through Play.Start or Play.Title and checks the logo run into the title,
 * first-start defaults and the starting deck, a saved deck on a later start, the update prompt,
 * the config sliders and their saved values, the tutorial tabs, the exit dialog and the F11 debug
 * switch. Tests that change process-wide state, the environment variable or the working directory,
 * put it back in finally blocks.
 */
using System;
using System.IO;
using Xunit;

public class TitleTests
{
	[Fact]
	public void StartPlaysTheLogoSequenceAndEndsOnTheTitleMenu()
	{
		Player p = Play.Start();
		// The logo shows after one wait, and the title menu with its music by 300 more.
		Assert.Contains("guitexture sw_logo", p.Run("wait 1", "screen"));
		string title = p.Run("wait 300", "screen");
		Assert.Contains("sprite NewGame", title);
		Assert.Contains("sound TOHO_BGM000", title);
		Assert.DoesNotContain("error", title);
	}

	[Fact]
	public void FirstStartSetsDefaultsDealsTheCampDeckAndShowsTheVersion()
	{
		Player p = Play.Title();
		string version = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "version.txt")).Trim();
		string title = p.Run("screen");
		Assert.Contains("label \"Ver " + version + "\"", title);
		// The default BGM level 3 plays at volume 0.3, as level 10 plays at 1 in the config test.
		Assert.Contains("sound TOHO_BGM000 volume 0.3", title);
		Assert.Equal(3, p.Game.sysInfo.SE_Volume);
		Assert.Equal(new[] { "C001", "S001", "M001" }, new[] { p.Game.UserDeck[0].Info.ID, p.Game.UserDeck[1].Info.ID, p.Game.UserDeck[2].Info.ID });
		// Only the three starting cards are dealt, so index 3 reads null.
		Assert.Null(p.Game.UserDeck[3]);
	}

	[Fact]
	public void LaterStartReadsTheSavedDeck()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = Play.Title(dir);
		p.Game.UserDeck.AddNew(p.Game.CharaData("C002"));
		p.Game.SaveUserDeck();
		// SaveUserDeck writes the added card, so a new title on the same folder reads it at index
		// 3.
		Assert.Equal("C002", Play.Title(dir).Game.UserDeck[3].Info.ID);
	}

	[Theory]
	[InlineData("Btn_YES", true)]
	[InlineData("Btn_NO", false)]
	public void UpdatePromptYesQuitsToThePatcherNoCloses(string button, bool quits)
	{
		string online = Path.GetTempFileName();
		File.WriteAllText(online, "5");
		// The variable points to a file holding online version 5, which makes the title show the
		// update prompt; it is cleared and the file deleted afterwards so other tests start
		// without it.
		Environment.SetEnvironmentVariable("TOHO_PATCHER_ONLINE", online);
		try
		{
			Player p = Play.Title();
			Assert.Contains("\"最新のバージョン(5)があります\"", p.Run("screen"));
			string after = p.Run("click " + button, "wait 2", "screen");
			Assert.Equal(quits, after.Contains("quit by M2HPatcher_Runtime.QuitAndStartPatcher"));
			// No must close the dialog, leaving no DLG_BG.
			if (!quits) Assert.DoesNotContain("DLG_BG", after);
		}
		finally
		{
			Environment.SetEnvironmentVariable("TOHO_PATCHER_ONLINE", null);
			File.Delete(online);
		}
	}

	[Theory]
	[InlineData("click Btn_OK")]
	[InlineData("key Escape")]
	public void ConfigSlidersDragApplyAndSaveForTheNextStart(string close)
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Player p = Play.Title(dir);
		// Dragging the BGM knob to 700 caps it at 10, knob x 596 and volume 1; dragging the SE
		// knob to 100 floors it at 0, knob x 392.
		string cfg = p.Run("click Config", "wait 2", "drag 461 154 700 154", "drag 461 210 100 210", "screen");
		Assert.Contains("sprite Slider_BGM at 596,138", cfg);
		Assert.Contains("sound TOHO_BGM000 volume 1\n", cfg);
		Assert.DoesNotContain("sprite CfgBG", p.Run(close, "wait 2", "screen"));
		p = Play.Title(dir);
		Assert.Equal((10, 0), (p.Game.sysInfo.BGM_Volume, p.Game.sysInfo.SE_Volume));
		Assert.Contains("sprite Slider_SE at 392,194", p.Run("click Config", "wait 2", "screen"));
	}

	// The value follows the knob's centre along the background in tenths, rounded, kept within 0..10; a drag must start on the knob.
	[Theory]
	[InlineData(461, 700, 10)]
	[InlineData(461, 100, 0)]
	[InlineData(461, 511, 5)]
	[InlineData(461, 513, 6)]
	[InlineData(420, 700, 3)]
	public void SliderValueComesFromTheDrag(int from, int to, int value)
	{
		Player p = Play.Title();
		string cfg = p.Run("click Config", "wait 2", $"drag {from} 154 {to} 154", "screen");
		Assert.Equal(value, p.Game.sysInfo.BGM_Volume);
		// Knob x is 392 plus 204 times the value over ten in integer maths: 5 gives 494 and 6
		// gives 514, from drags of 50 and 52 pixels off 461. The drag from 420 misses the knob, so
		// the value stays at the default 3.
		Assert.Contains($"sprite Slider_BGM at {392 + 204 * value / 10},138", cfg);
	}

	[Fact]
	public void TutorialTabsSwitchThePageAndBackOrEscapeReturn()
	{
		Player p = Play.Title();
		Assert.Contains("texture TUTO001 sprite TUTO_BG", p.Run("click Tutorial", "wait 2", "screen"));
		Assert.Contains("texture TUTO007 sprite TUTO_BG", p.Run("click TAB007", "wait 1", "screen"));
		Assert.Contains("sprite NewGame", p.Run("click Btn_BACK", "wait 2", "screen"));
		string title = p.Run("click Tutorial", "wait 2", "key Escape", "wait 2", "screen");
		Assert.Contains("sprite NewGame", title);
		// A single BGM line after coming back shows the title music is not started a second time.
		Assert.Single(title.Split('\n'), l => l.StartsWith("sound TOHO_BGM000"));
	}

	[Fact]
	public void ExitAsksAndOkEndsTheGame()
	{
		Player p = Play.Title();
		Assert.Contains("\"ゲームを終了します。\"", p.Run("click Exit", "wait 2", "screen"));
		// OK quits through Application.Quit, as the dump reports.
		Assert.Contains("quit by Application.Quit", p.Run("click Btn_OK", "wait 2"));
	}

	[Theory]
	[InlineData(true, "1")]
	[InlineData(false, "")]
	public void F11SetsDebugmodeOnlyWithTheMarkerFile(bool marker, string debugmode)
	{
		// F11 sets debugmode to "1" only when the marker file is in the working directory, so the
		// test moves into a temporary folder and restores the old directory before deleting it;
		// without the file the value stays unset and reads empty.
		string cwd = Directory.GetCurrentDirectory();
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		Directory.SetCurrentDirectory(dir);
		try
		{
			if (marker) File.WriteAllText("yuriyurarararayuruyuridaijiken.txt", "");
			Player p = Play.Title(dir);
			p.Run("key F11");
			Assert.Equal(debugmode, p.Game.scrCtrl.getValue("debugmode"));
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(dir, true);
		}
	}
}
