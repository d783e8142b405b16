/*
 * Checks the map's rules one piece at a time: routing on a small hand-built grid, healing and
 * damage limits, how a cell's building index decodes, the cost and level of research, slots on
 * deck cards, and the win and lose ends of a map. Route calls CharaThink directly with its own
 * occupancy callback, and the other tests start a story map, random map or title menu and call the
 * map mode's methods, some of them private by reflection. Numbers from tables such as
 * TOHORATEGY.research are read at run time rather than written into the tests.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Xunit;

// The rules a map is played by: routes, damage and healing, building decoding, research, winning and losing.
public class RuleTests
{
	// A 5x5 field of cost 1 with water at x=2 (rows 0..3, or all rows) and one unit standing at (ox, oy).
	static ArrayList Route(bool fly, bool wall, int ox, int oy, int dx = 4, int dy = 2)
	{
		// map holds the move cost of each cell, and mapw marks the cells that are water.
		CharaThink ct = new CharaThink { width = 5, height = 5 };
		for (int y = 0; y < 5; y++)
		{
			for (int x = 0; x < 5; x++)
			{
				ct.map[x, y] = 1;
			}
			// Water fills column 2 in rows 0 to 3, leaving row 4 as the only gap, unless wall is
			// true, which fills row 4 too.
			ct.mapw[2, y] = wall || y < 4;
		}
		// Routes from (0,2) to (dx,dy). The callback gives a 12 × 12 occupancy grid whose corner
		// is (x,y), with the one unit placed relative to it: for a unit at (2,4) and corner (0,0),
		// col[2,4] is 1; (-9,-9) is outside every grid, so there is no unit at all.
		return ct.ThinkRoute(0, 2, dx, dy, fly, false, (x, y) =>
		{
			int[,] col = new int[12, 12];
			if (0 <= ox - x && ox - x < 12 && 0 <= oy - y && oy - y < 12) col[ox - x, oy - y] = 1;
			return col;
		});
	}

	/// <summary>
	/// True if the route passes through cell (x,y).
	/// </summary>
	static bool Has(ArrayList r, int x, int y) => r.Cast<Pair>().Any(p => p.x == x && p.y == y);

	[Theory]
	[InlineData(false, false, -9, -9)]
	[InlineData(false, false, 2, 4)]
	[InlineData(true, true, 1, 2)]
	public void RouteGoesAroundWaterAndOtherUnitsUnlessFlying(bool fly, bool wall, int ox, int oy)
	{
		ArrayList r = Route(fly, wall, ox, oy);
		// A walker with the unit standing in the only gap (2,4) has no way across, and the route
		// comes back empty.
		bool blocked = !fly && ox == 2 && oy == 4;
		Assert.Equal(blocked ? 0 : 1, r.Count == 0 ? 0 : 1);
		if (blocked) return;
		Pair last = (Pair)r[r.Count - 1];
		Assert.Equal((4, 2), (last.x, last.y));
		Assert.False(Has(r, ox, oy));
		// Walkers have to use the gap at (2,4); flyers cross the water and never go down to row 4.
		Assert.Equal(!fly, Has(r, 2, 4));
		// The straight line from (0,2) to (4,2) takes at most 6 steps, and the detour through row
		// 4 takes more.
		Assert.True(fly ? r.Count <= 6 : r.Count > 6);
		// With no gap and no flying, there is no route.
		Assert.Empty(Route(false, true, -9, -9));
		// A unit standing on the destination does not stop the route from ending there.
		Assert.True(Has(Route(false, false, 4, 2), 4, 2));
	}

	[Fact]
	public void HealingStopsAtMaxHPAndDamageAtZeroHP()
	{
		Player p = MapTests.Story();
		GM_MAP map = MapTests.Map(p);
		ButaiInfo reimu = MapTests.Unit(p, 1), cirno = MapTests.Unit(p, 2);
		MethodInfo damage = typeof(GM_MAP).GetMethod("ApplyDamage", BindingFlags.NonPublic | BindingFlags.Instance);
		reimu.HP = reimu.getMaxHP() - 1;
		// 200 frames of healing from one below maximum must stop exactly at maximum.
		p.Run("click ToolIcon3", "wait 200");
		Assert.Equal(reimu.getMaxHP(), reimu.HP);
		cirno.HP = 60;
		for (int i = 0; i < 50 && cirno.isAlive(); i++)
		{
			// MP is refilled before each hit, so each call must leave exactly one payment of
			// Consumption(0) spent.
			reimu.MP = reimu.getMaxMP();
			// ApplyDamage is private and is called by reflection with the attacker, attack index 0
			// and the target.
			damage.Invoke(map, new object[] { reimu, 0, cirno });
			Assert.True(cirno.HP >= 0);
			Assert.Equal(reimu.getMaxMP() - reimu.Consumption(0), reimu.MP);
		}
		Assert.Equal(0, cirno.HP);
		// The hit that takes HP to zero also sets the target to dying.
		Assert.Equal(eSTAT.DYING, cirno.STAT);
	}

	[Theory]
	[InlineData(0, -1, -1, -1, true)]
	[InlineData(101, 1, -1, -1, true)]
	[InlineData(106, -1, 0, -1, true)]
	[InlineData(119, -1, 13, -1, true)]
	[InlineData(120, -1, -1, 1, true)]
	[InlineData(145, -1, -1, 26, true)]
	[InlineData(159, -1, -1, -1, false)]
	public void BuildingIndexDecodesToSpotAltarOrCapital(int obj, int spot, int altar, int capital, bool enter)
	{
		CellInfo c = new CellInfo { X = 0, Y = 0, Ter = 5, Obj = (byte)obj };
		// The rows fit altar = obj − 106 (119 gives 13) and capital = obj − 119 (145 gives 26);
		// 101 is a power spot and 159 is none of the three.
		Assert.Equal((spot, altar, capital), (c.getPowerSpot(), c.getAltar(), c.getCapital()));
		Assert.Equal(altar >= 0 || capital >= 0, c.isAltarOrCapital());
		Assert.Equal(enter, c.isEnableToEnter());
		// A cell can be built on only if it has no building.
		Assert.Equal(obj == 0, c.isEnableToBuild());
		// A cell with terrain 1 cannot be entered, whatever its building.
		Assert.False(new CellInfo { X = 0, Y = 0, Ter = 1 }.isEnableToEnter());
	}

	[Theory]
	[InlineData(eCommandBtn.ImprConst, 0)]
	[InlineData(eCommandBtn.ImprAtkHu, 1)]
	[InlineData(eCommandBtn.ImprDefYo, 6)]
	[InlineData(eCommandBtn.ImprSpdGd, 12)]
	public void ResearchPaysLevelTimesCostAndRaisesItsOwnLevel(eCommandBtn skill, int n)
	{
		Player p = MapTests.Story();
		GM_MAP map = MapTests.Map(p);
		ButaiInfo reimu = MapTests.Unit(p, 1);
		CampInfo camp = (CampInfo)p.Game.gi.camp[0];
		(reimu.X, reimu.Y) = (5, 1);
		// Every resource is set to 10000, so any single research level is affordable.
		camp.TUE = camp.WED = camp.THI = camp.FRI = camp.SAT = 10000;
		int t = 0, w = 0, h = 0, f = 0, s = 0;
		camp.getResarchCost((int)skill, ref t, ref w, ref h, ref f, ref s);
		Assert.Equal(TOHORATEGY.research[n].TUE, t);
		map.ImproveSkill(reimu, skill);
		Assert.Equal(10000 - t, camp.TUE);
		// Steps research up to 1000 times, until Reimu stops praying.
		for (int i = 0; i < 1000 && reimu.isPraying(); i++)
		{
			map.stepResearch(reimu);
		}
		Assert.False(reimu.isPraying());
		Assert.Equal(1, camp.getResarchLevel((int)skill));
		Assert.Equal(1, camp.ResearchLevel[n]);
		// Only the researched skill's own slot n went up.
		Assert.Equal(1, camp.ResearchLevel.Sum());
		camp.getResarchCost((int)skill, ref t, ref w, ref h, ref f, ref s);
		// At level 1 the next cost is twice the table cost, so the cost is level times cost with
		// the level counted from 1.
		Assert.Equal(TOHORATEGY.research[n].TUE * 2, t);
	}

	// Reimu's deck card holds M001 in summon slot 1 of 4 and S001 in spell slot 1 of 2; the card after the last free slot stays off.
	[Theory]
	[InlineData("M001", 4)]
	[InlineData("S001", 2)]
	public void ACardForAFreeSlotStaysUnequippedWhenAllSlotsAreFull(string id, int slots)
	{
		Player p = Play.Title();
		Deck deck = p.Game.UserDeck;
		int last = 0;
		for (int i = 0; i < slots; i++)
		{
			// Each new card is added to the deck and then appended to card 0, Reimu's card.
			last = deck.AddNew(p.Game.CharaData(id));
			deck.Append(0, last, -1);
		}
		Assert.Equal(-1, deck[last].EquipedBy);
		// Card 0's last slot holds the card before the last one added.
		Assert.Equal(last - 1, slots == 4 ? deck[0].getAppend(4) : deck[0].getSPC(2));
	}

	[Theory]
	[InlineData(2, "WinLbl", "se097")]
	[InlineData(1, "LoseLbl", "se096")]
	public void LastCampStandingWinsAndLosingAllUnitsLoses(int fallen, string label, string sound)
	{
		Player p = MapTests.Random();
		foreach (ButaiInfo b in p.Game.gi.butai.Cast<ButaiInfo>().Where(b => b.CampNo == fallen))
		{
			b.STAT = eSTAT.DYING;
			b.DeadCount = 0.2f;
		}
		// The label and sound may show in either of the two screen dumps, after 8 or after 28
		// frames.
		string s = p.Run("wait 8", "screen", "wait 20", "screen");
		Assert.Contains("sprite " + label, s);
		Assert.Contains("sound " + sound, s);
		// A random map ends back on map select with the random panel's button.
		Assert.Contains("sprite BTN_RND", p.Run("wait 100", "click Btn_OK", "wait 5", "screen"));
	}
}
