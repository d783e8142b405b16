/*
 * Holds one camp's resources, sight, per-card development and research state. Initialize must run
 * first to allocate the arrays and set every rate to 1. Checking, paying and applying research are
 * separate calls. The isEnable checks and getResarchCost price the next level, ConsumeResearch
 * deducts that price, and Upgrade raises the level and recomputes the rate. Command buttons are
 * mapped to research numbers by ResearchNo.
 */
using System;
using System.Collections.Generic;

// 陣営のデータ（Text/Camp.xml）とゲーム中の状態
[Serializable]
public class CampInfo
{
    public string   ID;
    public int      nID;                        // Camp.xml内の番号
    public int      Index;                      // マップ上の陣営番号（0..3）
    public string   Base;                       // 首都の建物ID（Text/Build）
    public string[] ENTRY = new string[8];      // 初期カード（eCARDの名前 C000:なし）
    public int      TUE;                        // 魔力
    public int      WED;
    public int      THI;
    public int      FRI;
    public int      SAT;
    public POS      Capital;
    public bool     alive;
    public byte[]   sight;                      // 視界（マスごとの残り時間）
    public List<DevelopInfo> DevelopList;       // カードごとの開発状況（Text/Cardの順）
    public int[]    ResearchLevel;              // 研究レベル（eRSRCH_EFFの順）
    public float[]  ResearchRate;               // 研究による倍率（eRSRCH_EFFの順）

    public void Initialize()
    {
        alive = true;
        // 10000 entries, matching CharaThink's 100 by 100 map arrays.
        sight = new byte[10000];
        DevelopList = new List<DevelopInfo>();
        ResearchLevel = new int[(int)eRSRCH_EFF.MAX];
        ResearchRate = new float[(int)eRSRCH_EFF.MAX];
        for (int i = 0; i < ResearchRate.Length; i++)
        {
            // Every rate starts at 1, the value for an unresearched effect.
            ResearchRate[i] = 1f;
        }
    }

    // eCommandBtn（ImprConst, ImprAtkHu..ImprSpdGd）を研究番号（eRSRCH_EFF）に
    private int ResearchNo(int com_no)
    {
        // Any button other than ImprConst is taken as an offset from ImprAtkHu, so the buttons
        // from ImprAtkHu on must follow the eRSRCH_EFF order from 人攻.
        return com_no == (int)eCommandBtn.ImprConst ? (int)eRSRCH_EFF.建設 : com_no - (int)eCommandBtn.ImprAtkHu + (int)eRSRCH_EFF.人攻;
    }

    public int getResarchLevel(int com_no)
    {
        return ResearchLevel[ResearchNo(com_no)];
    }

    // 次のレベルへの研究費用
    public void getResarchCost(int com_no, ref int tue, ref int wed, ref int thi, ref int fri, ref int sat)
    {
        Cost(ResearchNo(com_no), ref tue, ref wed, ref thi, ref fri, ref sat);
    }

    private void Cost(int n, ref int tue, ref int wed, ref int thi, ref int fri, ref int sat)
    {
        ResearchInfo r = TOHORATEGY.research[n];
        // Priced from level + 1. Example: a base TUE of 50 at level 2 costs 150.
        int lv = ResearchLevel[n] + 1;
        tue = r.TUE * lv;
        wed = r.WED * lv;
        thi = r.THI * lv;
        fri = r.FRI * lv;
        sat = r.SAT * lv;
    }

    private bool isEnableResearch(int n)
    {
        int tue = 0, wed = 0, thi = 0, fri = 0, sat = 0;
        Cost(n, ref tue, ref wed, ref thi, ref fri, ref sat);
        // All five stocks must cover their cost; one short resource blocks the research.
        return TUE >= tue && WED >= wed && THI >= thi && FRI >= fri && SAT >= sat;
    }

    public bool isEnableUpgradeBuild()
    {
        return isEnableResearch((int)eRSRCH_EFF.建設);
    }

    public bool isEnableUpgradeAtkRate(int m)
    {
        return isEnableResearch((int)eRSRCH_EFF.人攻 + m);
    }

    public bool isEnableUpgradeDefRate(int m)
    {
        return isEnableResearch((int)eRSRCH_EFF.人防 + m);
    }

    public bool isEnableUpgradeSpdRate(int m)
    {
        return isEnableResearch((int)eRSRCH_EFF.人速 + m);
    }

    // 研究開始時に費用を払う（nは研究番号）
    public void ConsumeResearch(int n)
    {
        int tue = 0, wed = 0, thi = 0, fri = 0, sat = 0;
        Cost(n, ref tue, ref wed, ref thi, ref fri, ref sat);
        // Deducts without checking, so a stock can drop below zero unless an isEnableUpgrade check
        // came first.
        TUE -= tue;
        WED -= wed;
        THI -= thi;
        FRI -= fri;
        SAT -= sat;
    }

    private void Upgrade(int n)
    {
        // ConsumeResearch prices from the current level, so it must run before Upgrade for the
        // same level, or the next level is charged.
        ResearchLevel[n]++;
        // Set from the level rather than compounded. Example: level 3 gives 1.3.
        ResearchRate[n] = 1f + ResearchLevel[n] * 0.1f;
    }

    public void UpgradeBuild()
    {
        Upgrade((int)eRSRCH_EFF.建設);
    }

    // 人攻..神攻（nが8..11のときは人速..神速）
    public void UpgradeAtkRate(int n)
    {
        Upgrade((int)eRSRCH_EFF.人攻 + n);
    }

    public void UpgradeDefRate(int n)
    {
        Upgrade((int)eRSRCH_EFF.人防 + n);
    }
}
