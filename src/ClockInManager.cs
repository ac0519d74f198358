/*
 * Holds clock-in data and derives today's reward from it. InitData needs clockInData set with a
 * non-empty rewards list, and DataManager.Clear sets clockInData back to null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// game/carve/info：已打卡天数、今天是否已打卡、每天的奖励
/// </summary>
[Serializable]
public class ClockInData
{
    public int day;
    public bool is_carve;
    public List<int> rewards;
}

public class ClockInManager
{
    static ClockInManager instance;

    public ClockInData clockInData;
    public int todayReward;

    public static ClockInManager GetInstance()
    {
        if (instance == null)
        {
            instance = new ClockInManager();
        }
        return instance;
    }

    /// <summary>
    /// 今天打卡的奖励是第 day + 1 天的，超过列表时取最后一天
    /// </summary>
    public void InitData()
    {
        // The index is clamped to the last entry; with 7 rewards, day 2 picks index 2 and day 9
        // picks index 6.
        todayReward = clockInData.rewards[Math.Min(clockInData.day, clockInData.rewards.Count - 1)];
    }
}
