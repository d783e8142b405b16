using System.Security.Cryptography;

using UnityEngine;
using System.Xml.XPath;
using System.Xml.Serialization;

#region 定数宣言

public struct BGMInfo
{
	public string bgmname;
	public float inTime;
	public float outTime;
}

public enum eAdvMode
{
	/// <summary>
	/// HALT is 0, so a freshly defaulted eAdvMode reads as halted.
	/// </summary>
	HALT= 0,		// 停止中
	PROCESS,		// 処理中
	DISPSTD,		// 標準出力
	DISPSERIF,		// 立ち絵付き
	WAITTIME,		// 時間待ち
	WAITUSER		// キーオン待ち
}
#endregion

#region AchiveEnum

/// <summary>
/// Values are implicit, 0 through 14 in declaration order, so inserting or reordering members
/// changes the number of every member after it.
/// </summary>
public enum eAcheive
{
    ClearFirst = 0,         // 初クリア
    LoseFirst,              // 初敗北
    EnabledAll,             // 3キャンペーン遭遇
    ClearAll,               // 3キャンペーンクリア
    MonopoliedAll,          // 3キャンペーン占領
    NoPyramiding,           // 建築着手数3以下
    FastClear,              // 10ターン以内クリア
    FirstBuy,               // はじめてのこうにゅう
    FirstMonopolied,        // 占領者
    FirstPyramid,           // 土地はまだ余るか？
    FirstPyramidMax,        // 土地はまもだあまる
    FirstDefeated,          // 初敗北
    RoundNoPayment,         // リストラだー
    PlayNTimes,             // 通い妻
    ClearFromBottom,        // 勝ち取れ
};
#endregion
