using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine under the modes (issue 23): sprites and text, modes' triggers, the logo, particles, archives, cloning, forms.
public class EngineTests
{
	static Sprite Spr(Player p, string name) => p.Game.SM.spr.Values.Cast<Sprite>().First(s => s.Info.getName() == name);

	[Fact]
	public void AFontTagColoursItsText()
	{
		Player p = Play.Title();
		Spr(p, "Version").Info.Text = "<font color=#FF8000>Ver";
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
		Assert.Contains("sprite CfgBG", p.Run("click Btn_OK", "wait 2", "screen"));
	}

	[Fact]
	public void UnPackOfANameNotInTheArchiveGivesNoFile()
	{
		string dir = Directory.CreateTempSubdirectory("toho").FullName;
		File.WriteAllText(dir + "/a.txt", "AAA");
		File.WriteAllText(dir + "/b.txt", "BBB");
		GZipStorage.Pack(dir + "/x.nzs", new ArrayList { dir + "/a.txt", dir + "/b.txt" });
		Assert.Equal("AAA", Encoding.ASCII.GetString(GZipStorage.UnPack(dir + "/x.nzs", "A.TXT")));
		Assert.DoesNotContain(GZipStorage.UnPack(dir + "/x.nzs", "c.txt"), b => b != 0);
	}

	class Ring
	{
		public IList<int> List = new List<int> { 1, 2 };
		public Ring Next;
	}

	[Fact]
	public void DeepCloneCopiesNullsInterfacesAndCycles()
	{
		CampInfo c = new CampInfo { ID = "X" }.DeepClone();
		Assert.Equal(("X", null), (c.ID, c.sight));
		Ring r = new Ring();
		r.Next = r;
		Ring k = r.DeepClone();
		Assert.Same(k, k.Next);
		Assert.NotSame(r.List, k.List);
		Assert.Equal(r.List, k.List);
	}
}
