/*
 * Drives the map-select screen reached from the title menu's New Game: the map and campaign
 * buttons locked or opened by the two clear-flag bitmasks, hover text, the random-map panel and
 * its combo boxes, and the maps each path starts. Tests set flags on UserPlayerInfo before the
 * screen opens, script clicks and drags at sprite names or screen coordinates, then read GameInfo
 * and MapPara from the map mode. The random-map tests compare seed, size, difficulty and camps
 * with what was chosen on the panel; the story tests check the fixed map 1 and the flags that
 * setWonFlag writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class MapSelectTests
{
	// The title menu's New Game, with the user's clear flags set first.
	static Player MapSelect(int clear0 = 0, int clear1 = 0)
	{
		// The flags are set after the title menu is up but before New Game is clicked, so the
		// map-select screen can read them when it opens.
		Player p = Play.Title();
		p.Game.UserPlayerInfo.CLEARFLAG0 = clear0;
		p.Game.UserPlayerInfo.CLEARFLAG1 = clear1;
		p.Run("click NewGame", "wait 5");
		return p;
	}

	/// <summary>
	/// Looks only in the current mode's sprites, so the test must be on the mode that owns the
	/// name.
	/// </summary>
	static Sprite Spr(Player p, string name) => p.Game.CurrentMode.getSpr(name);

	/// <summary>
	/// The map mode's parameters, which a map fills in when it starts.
	/// </summary>
	static MapPara Map(Player p) => ((GM_MAP)p.Game.GetMode(eGAMEMODE.GM_MAP)).MAP;

	[Fact]
	public void NewGameShowsTheFirstCampaignsMapsAndHoverShowsTheirText()
	{
		Player p = MapSelect(clear1: 1);
		string s = p.Run("screen");
		Assert.Contains("sprite BTN_MAP1 at 260,300", s);
		Assert.Contains("sprite BTN_MAP2 at 620,200", s);
		Assert.Contains(p.Game.getLang(eLID.Srf, 2), s);
		Assert.Contains("sound TOHO_BGM199", s);
		// The drag starts at 292,332, 32 px inside BTN_MAP1 at 260,300, so the pointer hovers map
		// 1 and its text replaces map 2's in DLG_TEXT.
		p.Run("drag 292 332 500 500");
		Assert.Equal(p.Game.getLang(eLID.Srf, 1), Spr(p, "DLG_TEXT").Info.Text);
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(1, true)]
	public void MapsAfterTheFirstOpenByClearFlag1(int clear1, bool open)
	{
		Player p = MapSelect(clear1: clear1);
		Assert.True(Spr(p, "BTN_MAP1").Info.Enabled);
		Assert.Equal(open, Spr(p, "BTN_MAP2").Info.Enabled);
		// A locked map button shows cell 17, an open one cell 1.
		Assert.Equal(open ? 1 : 17, Spr(p, "BTN_MAP2").Info.Cell);
	}

	[Theory]
	[InlineData(0, false, 260)]
	[InlineData(1, true, 450)]
	public void CampaignsAfterTheFirstOpenByClearFlag0(int clear0, bool open, int map1X)
	{
		Player p = MapSelect(clear0);
		Assert.Equal(open, Spr(p, "BTN_CMPN2").Info.Enabled);
		// The click only takes effect on an open button; map 1 then moves from x 260 to 450, and
		// on a locked one it stays at 260.
		p.Run("click BTN_CMPN2", "wait 2");
		Assert.Equal(map1X, Spr(p, "BTN_MAP1").Info.X);
	}

	// Winning map 2, the last of campaign 1, whose next-mask names campaigns 2 (map 3), 3 (map 5, added here) and 4 (not in the list).
	[Fact]
	public void WinningACampaignsLastMapOpensEachNextCampaignAndItsFirstMap()
	{
		Player p = MapTests.Story();
		p.Game.campaign = p.Game.campaign.Append(new CampaignInfo { ID = "3", MAP0 = 5 }).ToArray();
		// 7 sets the mask bits 1, 2 and 4, naming campaigns 2, 3 and 4.
		p.Game.campaign[0].NEXT0 = 7;
		// mapNo counts from 0, so 1 is map 2.
		p.Game.gi.mapNo = 1;
		// setWonFlag is private and is called by reflection on the map mode; it returns 2.
		object next = typeof(GM_MAP).GetMethod("setWonFlag", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MapTests.Map(p), null);
		Assert.Equal(2, next);
		Assert.Equal(7, p.Game.UserPlayerInfo.CLEARFLAG0);
		// Map 3 adds bit 2 and map 5 adds bit 8, while campaign 4 has no entry and so adds no bit.
		Assert.Equal(2 | 8, p.Game.UserPlayerInfo.CLEARFLAG1);
	}

	[Fact]
	public void AnOpenMapStartsAsAStoryMapWithItsSeedCampsAndOpeningScene()
	{
		Player p = MapSelect();
		string s = p.Run("click BTN_MAP1", "wait 5", "screen");
		GameInfo gi = p.Game.gi;
		// gameMode 1 is the story map; the random-map tests expect 0.
		Assert.Equal(1, gi.gameMode);
		Assert.Equal(101, Map(p).RandomSeed);
		Assert.Equal(50 * 50, gi.map.Length);
		Assert.Equal(new[] { 1, 9 }, gi.camp.Cast<CampInfo>().Select(c => c.nID));
		// A camp-1 unit's call sign is the map mode's text for the first card in the user's deck.
		Assert.Contains(gi.butai.Cast<ButaiInfo>(), b => b.CampNo == 1 && b.CallSign == ((GM_MAP)p.Game.GetMode(eGAMEMODE.GM_MAP)).getLang(p.Game.UserDeck[0].ID));
		Assert.IsType<GM_ADV>(p.Game.CurrentMode);
		Assert.Contains("sprite MsgFrame_0", s);
		// The map-select music has stopped once the opening scene is up.
		Assert.DoesNotContain("TOHO_BGM199", s);
		Assert.DoesNotContain("error", s);
	}

	[Fact]
	public void RandomPanelStartsAMapWithTheChosenTeamsDifficultyAndTheKeysSeed()
	{
		Player p = MapSelect();
		p.Run("click BTN_RND", "wait 2");
		string key = Spr(p, "MAPNO").Info.Text;
		// BTN_MAPRAND rolls a new key into MAPNO, and the new key must differ from the first.
		p.Run("click BTN_MAPRAND", "wait 2");
		string key2 = Spr(p, "MAPNO").Info.Text;
		Assert.NotEqual(key, key2);
		// Picks the item at 350,196 in the team-2 combo and the item at 260,272 in the difficulty
		// combo, then starts the map.
		p.Run("click cbTeam2", "click 350 196", "click cbDifficult", "click 260 272", "click btn_Rand2", "wait 5");
		// Mirrors the seed derivation: the first 4 decoded bytes as a little-endian int, the sign
		// bit masked off, then through float. The float keeps 24 bits of precision, so 16777217
		// becomes 16777216.
		int seed = (int)(float)(uint)(BitConverter.ToInt32(Convert.FromBase64String(key2), 0) & int.MaxValue);
		MapPara map = Map(p);
		Assert.Equal(0, p.Game.gi.gameMode);
		Assert.Equal(seed, map.RandomSeed);
		Assert.Equal(new[] { -1, 5, 10000, 10000 }, new int[] { map.Info.ENTRY1, map.Info.ENTRY2, map.Info.ENTRY3, map.Info.ENTRY4 });
		Assert.Equal(2f, p.Game.DbgDiff);
		// No size was chosen, so the map is 25 × 25.
		Assert.Equal(25 * 25, p.Game.gi.map.Length);
	}

	// Tried until a four-team map comes (each try has a chance of one in three).
	[Fact]
	public void RandomTeamsButtonStartsAMapWithThePlayerAndOneToThreeOthers()
	{
		int most = 0;
		// With a chance of one in three per try, all 30 tries miss a four-team map only with
		// probability (2/3)^30, about 5 in a million.
		for (int i = 0; i < 30 && most < 4; i++)
		{
			Player p = MapSelect();
			p.Run("click BTN_RND", "wait 2", "click btn_Rand1", "wait 5");
			Assert.Equal(0, p.Game.gi.gameMode);
			Assert.InRange(p.Game.gi.camp.Count, 2, 4);
			// The player's camp is always first in the camp list, and its ID comes from this set.
			Assert.Contains(((CampInfo)p.Game.gi.camp[0]).nID, new[] { 1, 2, 9, 5 });
			Assert.Equal(1, p.Game.gi.PlayerID);
			most = Math.Max(most, p.Game.gi.camp.Count);
		}
		Assert.Equal(4, most);
	}

	[Fact]
	public void AFourthTeamAfterAnEmptyThirdStartsWithTheCampsChosen()
	{
		Player p = MapSelect();
		// Only team 4 is set, with team 3 left empty; the started map has camps 1, 2 and 9 and
		// draws no error.
		string s = p.Run("click BTN_RND", "wait 2", "click cbTeam4", "click 548 172", "click btn_Rand2", "wait 30");
		Assert.Equal(new[] { 1, 2, 9 }, p.Game.gi.camp.Cast<CampInfo>().Select(c => c.nID));
		Assert.DoesNotContain("error", s);
	}

	[Fact]
	public void AStoryMapAfterARandomMapIsTheMapThatMapXmlDescribes()
	{
		Player p = MapSelect(clear1: 1);
		// A 75 × 75 random map with team 2 chosen; beating camp 2 there leads back to map select.
		p.Run("click BTN_RND", "wait 2", "click cbMapsize", "click 260 222", "click cbTeam2", "click 348 196", "click btn_Rand2", "wait 30");
		Assert.Equal(75 * 75, p.Game.gi.map.Length);
		MapTests.Defeat(p, 2);
		p.Run("click ToolIcon3", "wait 150", "click Btn_OK", "wait 5", "click BTN_CMPN1", "wait 5", "click BTN_MAP2", "wait 5");
		// Map 2 must be built from its own description, 50 × 50 with camps 1 and 2, and not from
		// the random map just played.
		Assert.Equal(50 * 50, p.Game.gi.map.Length);
		Assert.Equal(new[] { 1, 2 }, p.Game.gi.camp.Cast<CampInfo>().Select(c => c.nID));
	}

	[Theory]
	[InlineData(174, 25)]
	[InlineData(198, 50)]
	[InlineData(222, 75)]
	public void MapSizeComesFromTheSizeComboBox(int itemY, int size)
	{
		Player p = MapSelect();
		p.Run("click BTN_RND", "wait 2", "click cbMapsize", "click 260 " + itemY, "click btn_Rand2", "wait 5");
		Assert.Equal(size * size, p.Game.gi.map.Length);
	}

	[Fact]
	public void TheSameMapKeyGivesTheSameTerrain()
	{
		string[] terrain = new string[2];
		for (int i = 0; i < 2; i++)
		{
			Player p = MapSelect();
			p.Run("click BTN_RND", "wait 2");
			// The same key is typed into MAPNO on two separate players.
			Spr(p, "MAPNO").Info.Text = "q83vEjRWeJAB";
			p.Run("click btn_Rand2", "wait 5");
			// Records height, terrain and attribute for every cell, so any difference between the
			// two maps shows up in the joined string.
			terrain[i] = string.Join(",", p.Game.gi.map.Select(c => c.Hei + "/" + c.Ter + "/" + c.Atr));
		}
		Assert.Equal(terrain[0], terrain[1]);
	}

	[Theory]
	[InlineData("click Btn_BACK")]
	[InlineData("key Space")]
	public void BackAndSpaceReturnToTheTitleAndStopTheBgm(string input)
	{
		Player p = MapSelect();
		string s = p.Run(input, "wait 5", "screen");
		Assert.IsType<GM_TITLEMENU>(p.Game.CurrentMode);
		Assert.DoesNotContain("TOHO_BGM199", s);
	}

	[Fact]
	public void ComboBoxOpensAndItsChoiceChangesWithClicks()
	{
		Player p = MapSelect();
		p.Run("click BTN_RND", "wait 2", "click cbTeam1");
		ComboBox cb = (ComboBox)Spr(p, "cbTeam1").ctrlobj;
		Assert.True(cb.isBusy());
		// While open, the combo draws its items as buttons, with the team-5 name at 200,184.
		Assert.Contains("button \"" + p.Game.getLang(eLID.Cmp, 5) + "\" at 200,184", p.Run("screen"));
		p.Run("click 248 196", "wait 1");
		Assert.False(cb.isBusy());
		// The click at 248,196 selects item 3, which the sprite's Value also takes as 3.
		Assert.Equal(3, cb.GetSelectedItemIndex());
		Assert.Equal(3f, Spr(p, "cbTeam1").Info.Value);
	}

	[Fact]
	public void DebugWindowSlidersSetTheNextMapsSeedAndSize()
	{
		// The file is written in the working directory before the player starts and deleted in
		// finally, so no later test runs with it present.
		File.WriteAllText("yuriyurarararayuruyuridaijiken.txt", "");
		try
		{
			Player p = MapSelect();
			// Escape opens the debug window, and the two slider drags set seed 512 and size 75
			// before map 1 is clicked.
			p.Run("key Escape", "drag 60 35 150 35", "drag 60 215 240 215", "click BTN_MAP1", "wait 5");
			Assert.Equal(512, Map(p).RandomSeed);
			Assert.Equal(75 * 75, p.Game.gi.map.Length);
		}
		finally
		{
			File.Delete("yuriyurarararayuruyuridaijiken.txt");
		}
	}
}
