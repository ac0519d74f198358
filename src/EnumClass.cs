/// <summary>
/// Groups the game's enums. The manual-accelerate popup type uses explicit numbers that match
/// acc_tips_state. The others are red packet kinds and the sale result the egg slot checks.
/// </summary>
public class EnumClass
{
    /// <summary>
    /// 手动加速弹窗类型（acc_tips_state）
    /// </summary>
    public enum ManualAccelerateTipsType
    {
        NoInterface = 0,
        RewardRedPacket = 1,
        DontFrequentlyClick = 2, //不加速，冷却
        LayingProgress = 3
    }
}

public enum RedPacketType
{
    NewPlayerRewards,
    RedPacketRain
}

public enum AppleCollectUICloseType
{
    sellSuccess
}
