/*
 * One row of building data, covering terrain and placed objects: resource costs, defence, movement
 * load, sight and garrison recovery.
 */
using System;
using System.Collections;

// 地形・設置物・建物のデータ（Text/Build）
// 0..12は地形、13以降はマスのObj+13
[Serializable]
public class BuildInfo
{
    public string   ID;
    public string   orgID;          // 寄進元の祭壇ID
    public eBuild   Type;
    public eBldCap  bldCap;
    public int      level;          // 祭壇のレベル（祈祷の速さ）
    public int      HP;
    public int      TUE;            // 建設費用（SPOTは産出する魔力）
    public int      WED;
    public int      THI;
    public int      FRI;
    public int      SAT;
    public int      Parry;          // 回避率
    public int      Resist;         // 移動の負荷（-1:進入不可）
    public int      Range;          // 視界
    public int      HHP;            // 駐留時のHP回復
    public int      HMP;            // 駐留時のMP回復（各魔力を消費）
    public int      Index;
    /// <summary>
    /// An ArrayList, so one altar can list several donation targets.
    /// </summary>
    public ArrayList upgrade;       // 寄進先の祭壇ID
}
