/*
 * Checks the script language's flow control: if and else with single and bracketed conditions,
 * nesting, goto, gosub and return, switch and case, exit and missing labels, plus handlers added
 * with addFunc and scenarios loaded by name. Results are read back with getValue, where a name
 * never set reads as an empty string.
 */
using Xunit;

// ScriptCtrl as the game joins it: on the game's value table, lines added one by one, run from label main.
public class ScriptTests
{
	/// <summary>
	/// One started game is shared by every test in the class.
	/// </summary>
	static readonly Player p = Play.Start();

	static ScriptCtrl Run(params string[] lines)
	{
		ScriptCtrl s = new ScriptCtrl { gameMgr = p.Game };
		s.Init();
		s.Clear();
		foreach (string l in lines) s.Add(l);
		s.Jump("main");
		s.execute();
		return s;
	}

	[Theory]
	[InlineData("a == 3", "1")]
	[InlineData("a != 3", "2")]
	[InlineData("a < 4", "1")]
	[InlineData("a < 3", "2")]
	[InlineData("a > 2", "1")]
	[InlineData("a > 3", "2")]
	[InlineData("a <= 3", "1")]
	[InlineData("a >= 4", "2")]
	[InlineData("3 == b", "1")]
	[InlineData("a == b", "1")]
	[InlineData("a == c", "2")]
	[InlineData("( a == 3 ) ( b >= 3 )", "1")]
	[InlineData("( a == 3 ) ( b != 3 )", "2")]
	public void IfTakesThenOrElse(string cond, string r)
	{
		// b is set from a, so "a == b" holds while the never-set c fails "a == c"; with two
		// bracketed groups a false one sends it to else. e shows the run goes on past endif.
		ScriptCtrl s = Run("set a = 3", "set b = a", "if " + cond, "set r = 1", "else", "set r = 2", "endif", "set e = 1");
		Assert.Equal(r, s.getValue("r"));
		Assert.Equal("1", s.getValue("e"));
	}

	[Fact]
	public void NestedIfIsSkippedWhole()
	{
		// The outer if fails, so the inner if with its own else and endif is skipped whole and the
		// outer else runs.
		ScriptCtrl s = Run("set a = 3", "if a == 0", "if a == 3", "set x = 1", "else", "set x = 2", "endif", "set x = 3", "else", "set y = 1", "endif");
		Assert.Equal(("", "1"), (s.getValue("x"), s.getValue("y")));
	}

	[Fact]
	public void GotoJumpsGosubsNestAndReturnAfterTheCall()
	{
		// Trace: gosub one calls two, which sets b to 2; the returns set c and then d, goto done
		// sets f, and exit stops before either "set e = 1".
		ScriptCtrl s = Run("gosub one", "set d = c", "goto done", "set e = 1",
			"label one", "gosub two", "set c = b", "return",
			"label two", "set b = 2", "return",
			"label done", "set f = d", "exit", "set e = 1");
		Assert.Equal(("2", "2", "2", ""), (s.getValue("c"), s.getValue("d"), s.getValue("f"), s.getValue("e")));
	}

	[Theory]
	[InlineData("1", "1")]
	[InlineData("2", "2")]
	[InlineData("3", "0")]
	public void SwitchRunsTheMatchingCaseOnly(string v, string r)
	{
		// v 1 matches case 1, which holds an if; v 2 matches case b because b holds 2; v 3 matches
		// none and r keeps 0.
		ScriptCtrl s = Run("set v = " + v, "set a = 1", "set b = 2", "set r = 0", "switch v",
			"case 1", "set r = a", "if v == 1", "set z = 1", "endif", "endcase",
			"case b", "set r = b", "endcase",
			"endswitch", "set e = 1");
		Assert.Equal(r, s.getValue("r"));
		Assert.Equal("1", s.getValue("e"));
	}

	[Fact]
	public void GotoOrGosubToAMissingLabelEndsTheScript()
	{
		Assert.Equal("", Run("set a = 1", "goto nowhere", "set e = 1").getValue("e"));
		Assert.Equal("", Run("set a = 1", "gosub nowhere", "set e = 1").getValue("e"));
	}

	[Fact]
	public void DialogueLinesRunInFileOrder()
	{
		ScriptCtrl s = new ScriptCtrl { gameMgr = p.Game };
		s.Init();
		s.Clear();
		string said = "";
		// The handler gets the rest of the line and reads v when called, so "x1 y1 z2" shows each
		// [a] line ran between the sets around it.
		s.addFunc("[a]", argv => { said += argv.Trim() + s.getValue("v") + " "; return false; });
		foreach (string l in new[] { "set v = 1", "[a] x", "[a] y", "set v = 2", "[a] z", "set v = 3" }) s.Add(l);
		s.Jump("main");
		s.execute();
		Assert.Equal("x1 y1 z2 ", said);
	}

	[Fact]
	public void ALoadedScenarioStartsAtMain()
	{
		ScriptCtrl s = new ScriptCtrl { gameMgr = p.Game };
		s.Init();
		s.Clear();
		s.loadScenario("story001");
		s.execute();
		Assert.Equal("1", s.getValue("visit"));
	}
}

