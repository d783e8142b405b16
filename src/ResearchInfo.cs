/*
 * One research entry, which CampInfo reads from TOHORATEGY.research by research number.
 */
using System;

// 研究のデータ（Text/Research eRSRCH_EFFの順）
[Serializable]
public class ResearchInfo
{
    public int COUNT;   // 完了までの祈祷量
    public int TUE;     // レベル1の費用（レベルnはn倍）
    public int WED;
    public int THI;
    public int FRI;
    public int SAT;
}
