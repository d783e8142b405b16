/*
 * Shared game-wide types: delegates for log output and script commands, small records for returned
 * values and file entries, and enums for attack states, attributes, neighbor directions, menu
 * states, building kinds and flags, bullets, button states, camps, cards and command states.
 */
using System;
using System.Security.Cryptography;

using UnityEngine;
using System.Xml.XPath;
using System.Xml.Serialization;

#region 固有情報の定義

public delegate void LogOutput(string s);

public struct ReturnValue
{
	public eGAMEMODE From;
	public String sprName;
	public int Value;
}

public delegate bool ScriptFunc(string argv);

public struct TRec
{
	public string fname;
	public int size;
	public int offset;
}

public enum eATKSTAT
{
	ALWAYS,
	TARGET,
	NOFIGHT,
	SKILLED,
	NOSKILL,
}

public enum eATTRIB
{
	HUMAN,
	AYAKASHI,
	GHOST,
	KAMI,
	MAX,
	NULL,
}

public enum eAround
{
	LEFTUP,
	LEFT,
	LEFTDOWN,
	RIGHTDOWN,
	RIGHT,
	RIGHTUP,
}
#endregion

#region 列挙子に対する拡張メソッド
/// <summary>
/// AppearingButaiList starts at 1, and each later member counts up from it, so Command is 6.
/// </summary>
public enum eBUTAILIST_STAT
{
	None = 0,
	AppearingButaiList = 1,		// 部隊一覧出現中
	ButaiList,					// 部隊一覧
	AppearingResident,			// 対象地情報出現中
	Resident,					// 対象地情報
	Disappearing,				// 消えてるとき
	Command,					// コマンドメニュー
	SummonSub,					// 召喚サブメニュー
	AdvanceSub,					// 侵略サブメニュー
	ImproveSub,					// 建造サブメニュー
	AdvanceSelfSub,				// 自城侵略サブメニュー
	AppearingCommand,			// コマンドメニュー出現サブメニュー
	AppearingSummonSub,			// 召喚サブメニュー出現中
	AppearingAdvanceSub,		// 侵略サブメニュー出現中
	AppearingImproveSub,		// 建造サブメニュー出現中
	AppearingAdvanceSelfSub,	// 自城侵略サブメニュー出現中
}

/// <summary>
/// Capabilities combine by bitwise OR; for example, MAGIC | SUMMON is 6, and each bit can be tested
/// on its own.
/// </summary>
[Flags]
public enum eBldCap
{
	NONE = 0,
	NORMAL = 1,
	MAGIC = 2,
	SUMMON = 4,
	BORDER = 8,
	SHRINE = 16,
}

/// <summary>
/// Values are explicit and not in numeric order: WALL (159) is declared after MAX (161), and
/// MAX_TERRAIN is 13, so compare by value, not by declaration order.
/// </summary>
public enum eBuild
{
	NONE = 0,
	TERRAIN = 1,
	OBJECT = 2,
	SPOT = 100,
	ALTAR = 106,
	BASE = 120,
	BUILD = 146,
	COLOR = 160,
	MAX = 161,
	WALL = 159,
	MAX_TERRAIN = 13,
}

public enum eBulletType
{
	Bullet,
	Laser,
	Homing,
	FadeInOut,
	DelayHoming,
	Bubble,
	Emit,
}

public enum eButtonState //ボタンの状態
{
	NORMAL		= 0,
	HOVERED	= 1,
	DOWN	= 2,
	DISABLED= 3
}

/// <summary>
/// MAX is 27, one past the last camp value, HAKUREI2 at 26.
/// </summary>
public enum eCAMP
{
	NONE = 0,
	HAKUREI = 1,
	KOUMA = 2,
	EIEN = 3,
	TENGU = 4,
	MARISA = 5,
	SANAE = 6,
	NITORI = 7,
	MOKOU = 8,
	CHIRNO = 9,
	YOUMU = 10,
	YUKARI = 11,
	HAKUGYOKU = 12,
	TENKAI = 13,
	MORIYA = 14,
	MAHOUMORI = 15,
	MUGEN = 16,
	TERAKOYA = 17,
	CHIREIDEN = 18,
	MYORENJI = 19,
	SANZUNOKAWA = 20,
	SUICA = 21,
    MEIRIN = 22,
	SAKUYA = 23,
	DAICHAN = 24,
	MEIRIN2 = 25,
	HAKUREI2 = 26,

	MAX = 27,
}

/// <summary>
/// C001 to C035 take 1 to 35, and EntryDeckFromCampData adds these as lead cards. M and U members
/// start at 100, and S001 to S050 run from 180 to 229, all above C035.
/// </summary>
public enum eCARD
{
	C001 = 1,
	C002,
	C003,
	C004,
	C005,
	C006,
	C007,
	C008,
	C009,
	C010,
	C011,
	C012,
	C013,
	C014,
	C015,
	C016,
	C017,
	C018,
	C019,
	C020,
    C021,
    C022,
    C023,
    C024,
    C025,
    C026,
    C027,
    C028,
    C029,
    C030,
    C031,
    C032,
    C033,
    C034,
    C035,

	M001 = 100,
	U001 = 101,
	M011 = 102,
	U011 = 103,
	U012 = 104,
	U013 = 105,
	U014 = 106,
	U015 = 107,
	U016 = 108,
	M021 = 109,
	// 盾使い
	U021 = 110,
	U022 = 111,
	U023 = 112,
	// 亡霊(幽々子)
	M031 = 113,
	U031 = 114,
	U032 = 115,
	U033 = 116,
	U034 = 117,
	U035 = 118,
	U036 = 119,
	U037 = 120,
	// アリス
	M041 = 121,
	U041 = 122,
	U042 = 123,
	U043 = 124,
	U044 = 125,
	// ナズーリン
	M051 = 126,
	U051 = 127,
	U052 = 128,
	U053 = 129,
	U054 = 130,
	U055 = 131,
	// 壁建造重点
	M061 = 132,
	U061 = 133,
	U062 = 134,
	U063 = 135,
	U064 = 136,
	U065 = 137,
	// 火車アウトレット
	M071 = 138,
	U071 = 139,
	// 魅魔。
	M081 = 140,
	U081 = 141,
	U082 = 142,
	U083 = 143,
	U084 = 144,
	// 早苗さんね。
	M091 = 145,
	U091 = 146,
	U092 = 147,
	U093 = 148,
	U094 = 149,
	U095 = 150,
	// チルノ
	M101 = 151,
	U101 = 152,
	U102 = 153,
	U103 = 154,
	U104 = 155,
	U105 = 156,
	U106 = 157,
	// からすたち(はたてとか
	M111 = 158,
	U111 = 159,
	U112 = 160,
	U113 = 161,
	// 霖之助さん
	M121 = 162,
	U121 = 163,
	U122 = 164,
	U123 = 165,
	// かりすまさん
	M131 = 166,
	U131 = 167,
	U132 = 168,
	U133 = 169,
	U134 = 170,
	// えーりん
	M141 = 171,
	U141 = 172,
	U142 = 173,
	U143 = 174,
	// 永遠亭
	M151 = 175,
	U151 = 176,
	U152 = 177,
	// 藍さん
	M161 = 178,
	U161 = 179,

	S001 = 180,
	S002,
	S003,
	S004,
	S005,
	S006,
	S007,
	S008,
	S009,
	S010,
	S011,
	S012,
	S013,
	S014,
	S015,
	S016,
	S017,
	S018,
	S019,
	S020,
	S021,
	S022,
	S023,
	S024,
	S025,
	S026,
	S027,
	S028,
	S029,
	S030,
	S031,
	S032,
	S033,
	S034,
	S035,
	S036,
	S037,
	S038,
	S039,
	S040,
	S041,
	S042,
	S043,
	S044,
	S045,
	S046,
	S047,
	S048,
	S049,
	S050,
}

/// <summary>
/// Value 2 is skipped: Destiny is 1, Build 3, Summon 4 and MAX 5.
/// </summary>
public enum eComStat
{
	None = 0,
	Destiny,
	Build = 3,
	Summon,

	MAX,
}
#endregion
