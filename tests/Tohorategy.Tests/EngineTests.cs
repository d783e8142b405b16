/*
 * Drives a started or title-menu Player through scripted frames and reaches past it into the
 * engine's own objects: the resource table, trigger lists, sprites, particles, forms, the archive
 * packer and deep cloning. Each test builds a fresh Player through Play, changes one piece of
 * state directly or by reflection, steps frames with Run and then checks the objects or the text
 * that Run returns for "screen". Frame counts rely on one frame being 1/30 s, so "wait 30" is one
 * second of game time.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine under the modes: sprites and text, modes' triggers, the logo, particles, archives, cloning, forms.
public class EngineTests
{
	/// <summary>
	/// Searches every sprite the sprite manager holds, not only the current mode's, and throws if
	/// no sprite has that name.
	/// </summary>
	static Sprite Spr(Player p, string name) => p.Game.SM.spr.Values.Cast<Sprite>().First(s => s.Info.getName() == name);

	[Theory]
	[InlineData("movie/sw_logo")]
	[InlineData("movie/opmv")]
	public void AMissingLogoMovieIsPassedOver(string movie)
	{
		Player p = Play.Start();
		// Reflects into the private static file table of Resources, which must already be filled
		// once Play.Start returns, or the cast gives null and Remove throws.
		var files = (Dictionary<string, string>)typeof(Resources).GetField("files", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		files.Remove(movie, out string file);
		p.Game.ChangeMode(eGAMEMODE.GM_LOGO);
		string s = p.Run("wait 300", "screen");
		// The entry goes back before the asserts run, so it is restored even when one of them
		// fails.
		files[movie] = file;
		Assert.Contains("sprite NewGame", s);
		Assert.DoesNotContain("error", s);
	}

	[Fact]
	public void ATriggerMaySetAnother()
	{
		Player p = Play.Title();
		GameMode m = p.Game.CurrentMode;
		int fired = 0;
		// The inner trigger is added from inside the outer trigger's callback; the outer adds 1
		// and the inner adds 10, so 11 means each ran exactly once. Five frames are 5/30 ≈ 0.167
		// s, which is past the inner trigger's 0.1 s.
		m.addTrigList(0f, o => { fired++; m.addTrigList(0.1f, o2 => fired += 10); });
		Assert.DoesNotContain("error", p.Run("wait 5"));
		Assert.Equal(11, fired);
	}

	[Fact]
	public void AFontTagColoursAndSizesItsText()
	{
		Player p = Play.Title();
		Spr(p, "Version").Info.Text = "<font color=#FF8000 size=0>Ver";
		// The tag is stripped from the label text, and the hex channels FF, 80 and 00 come out as
		// 1, 0.5 and 0.
		Assert.Contains("label \"Ver\" at 8,548 300x24 color 1,0.5,0 alpha 1", p.Run("wait 1", "screen"));
	}

	[Fact]
	public void DuplicateSpriteLeavesTheOriginalAsItWas()
	{
		Player p = Play.Title();
		Sprite v = Spr(p, "Version");
		string name = v.Info.Name;
		Sprite d = p.Game.SM.DuplicateSprite(v, "Copy");
		d.Info.Y = 500;
		// Moving the copy must not move the original, which keeps its name and Y of 548, and the
		// name must still map to the original sprite.
		Assert.Equal((name, 548), (v.Info.Name, v.Info.Y));
		Assert.Same(v, p.Game.SM.spr[name]);
		Assert.Contains("label \"Ver 1\" at 8,500", p.Run("wait 1", "screen"));
	}

	[Fact]
	public void ANoDeleteSpriteStaysDrawnAfterItsModeEnds()
	{
		Player p = Play.Title();
		p.Run("click Config", "wait 2");
		Spr(p, "CfgBG").nodelete = true;
		// Btn_OK leaves the config screen; without nodelete, CfgBG would go with it.
		Assert.Contains("sprite CfgBG", p.Run("click Btn_OK", "wait 2", "screen"));
	}

	[Fact]
	public void ADefinitionFileMakesEachOfItsSprites()
	{
		Player p = Play.Title();
		// Each #NAME line starts a new sprite, and the keys after it apply to that sprite until
		// the next #NAME; the FILE values are read back in upper case.
		p.Game.makeSprite(new TextAsset { text = "#NAME = A\n#FILE = title_btn\n#X = 10\n#WIDTH = 50\n#NAME = B\n#FILE = title_bg\n#X = 20\n#WIDTH = 60\n" });
		Sprite a = p.Game.getSpr("A"), b = p.Game.getSpr("B");
		Assert.Equal((10, 50, "TITLE_BTN"), (a.Info.X, a.Info.Width, a.Info.File));
		Assert.Equal((20, 60, "TITLE_BG"), (b.Info.X, b.Info.Width, b.Info.File));
	}

	[Fact]
	public void StackToArrayListKeepsTheStackAndArrayListToStackRebuildsIt()
	{
		Player p = Play.Start();
		// The array is pushed in order, so 3 ends on top and ToArray lists 3, 2, 1; the round trip
		// must give the same order and leave st unchanged.
		Stack st = new Stack(new[] { 1, 2, 3 });
		ArrayList l = null;
		Stack back = null;
		p.Game.StackToArrayList(st, ref l);
		p.Game.ArrayListToStack(l, ref back);
		Assert.Equal(new object[] { 3, 2, 1 }, st.ToArray());
		Assert.Equal(st.ToArray(), back.ToArray());
	}

	[Fact]
	public void AFailedFormRequestCallsItsErrorHandler()
	{
		Player p = Play.Start();
		string answer = null;
		p.Game.OnFormNG = o => answer = (string)o;
		// Nothing is expected to listen on port 1 of the loopback address, so the request fails.
		p.Game.SendForm("http://127.0.0.1:1/", new Hashtable());
		// Polls for up to 200 × 10 ms and steps a frame each time, so the handler can run from the
		// player's frame loop; the handler gets an empty string.
		for (int i = 0; i < 200 && answer == null; i++)
		{
			Thread.Sleep(10);
			p.Run("wait 1");
		}
		Assert.Equal("", answer);
	}

	[Fact]
	public void UnPackOfANameNotInTheArchiveGivesNoFile()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		File.WriteAllText(dir + "/a.txt", "AAA");
		File.WriteAllText(dir + "/b.txt", "BBB");
		GZipStorage.Pack(dir + "/x.nzs", new ArrayList { dir + "/a.txt", dir + "/b.txt" });
		// Looking up "A.TXT" finds a.txt, so the name lookup in the archive ignores case.
		Assert.Equal("AAA", Encoding.ASCII.GetString(GZipStorage.UnPack(dir + "/x.nzs", "A.TXT")));
		// This passes for an empty array and for one made only of zero bytes.
		Assert.DoesNotContain(GZipStorage.UnPack(dir + "/x.nzs", "c.txt"), b => b != 0);
	}

	class Ring
	{
		/// <summary>
		/// Held through an interface type, so the clone has to copy the runtime List rather than
		/// the declared type.
		/// </summary>
		public IList<int> List = new List<int> { 1, 2 };
		public Ring Next;
	}

	[Fact]
	public void DeepCloneCopiesNullsInterfacesAndCycles()
	{
		// sight is left null, and the clone must keep it null.
		CampInfo c = new CampInfo { ID = "X" }.DeepClone();
		Assert.Equal(("X", null), (c.ID, c.sight));
		Ring r = new Ring();
		r.Next = r;
		Ring k = r.DeepClone();
		// The cycle is kept: the clone's Next is the clone itself, not the original.
		Assert.Same(k, k.Next);
		Assert.NotSame(r.List, k.List);
		Assert.Equal(r.List, k.List);
	}

	[Fact]
	public void ARotatingParticleOnAScrolledMapPointsTheWayItFlies()
	{
		Player p = MapTests.Random();
		GM_MAP m = MapTests.Map(p);
		// Moves the map's home by (-200, -100), so the particle's parent sprite is drawn scrolled.
		m.home = new Vector2(-200, -100);
		ParticleSystem ps = new ParticleSystem(m);
		ps.SetParent(m.getSpr("Map"));
		ps.setNow();
		// InitVD 270 with InitVR 8 starts the particle moving, and Rotate makes its sprite turn to
		// face its direction of flight.
		ParticleInfo pi = new ParticleInfo { File = "eff_shot", Num = 1, InitVR = 8, InitVD = 270, Rotate = 720, Alpha = 1, StartAlpha = 1, EndAplha = 1, SpanAplha = 1, StartScale = 1, EndScale = 1, SpanScale = 1 };
		ps.SetOrigin(pi, 500, 300);
		ps.Generate(pi, null);
		ps.calc();
		ParticleSprite s = (ParticleSprite)ps.parts[0];
		Assert.True(s.partInfo.V.x > 0);
		// The particle flies toward positive x, and its sprite's angle must be 90 degrees to one
		// decimal place.
		Assert.Equal(90f, s.Info.degree, 1);
	}
}
