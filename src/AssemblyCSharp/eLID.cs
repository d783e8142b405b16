/// <summary>
/// Ascending base numbers per category, from Chara at 0 up to Srf at 999.
/// </summary>
public enum eLID
{
	Chara = 0,
	FamiChara = 100,
	Spc = 180,
	Terr = 288,
	Obj = 301,
	Bld = 401,
	Itm = 501,
	Itx = 602,
	Wrn = 703,
	Cmp = 723,
	Txt = 750,
	Rce = 950,
	Typ = 973,
	Cnm = 991,
	Srf = 999
}
