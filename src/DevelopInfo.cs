/*
 * Tracks a camp's progress on one card up to its limit.
 */
using System;

// 陣営ごとのカードの開発状況
[Serializable]
public class DevelopInfo
{
    public bool Developed;
    public int  DevelopRate;
    public int  DevelopLimit;

    // 祭壇での祈祷1回分
    public void Progress(int level)
    {
        if (level > 0)
        {
            // Doubles with each level: level 1 adds 5, level 2 adds 10, level 3 adds 20. Level 0
            // or below adds nothing, but the limit check still runs.
            DevelopRate += (1 << level - 1) * 5;
        }
        if (DevelopRate >= DevelopLimit)
        {
            DevelopRate = DevelopLimit;
            Developed = true;
        }
    }
}
