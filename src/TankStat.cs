using System;

/// <summary>
/// One tank of StatsManager: its price, whether it is owned (bought or unlocked by ads) and its
/// stats.
/// </summary>
[Serializable]
public class TankStat
{
    public int TankType;
    public int TankCost;
    public bool isActive;
    public bool isActiveAdd;
    public Stat[] Stats;

    /// <summary>
    /// Value is the bought level and ValueAdd the level granted by ads; StatCost[level] is the
    /// price of that level.
    /// </summary>
    [Serializable]
    public class Stat
    {
        public StatType Type;
        public int Value;
        public int ValueAdd;
        public int MinValue;
        public int MaxValue;
        public int[] StatCost;
    }
}
