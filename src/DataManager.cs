/// <summary>
/// 重新加载场景前清掉缓存的数据和事件监听
/// </summary>
public class DataManager
{
    public static void Clear()
    {
        // Listeners, friends and clock-in data are dropped together; clockInData stays null until
        // set again.
        EventBus.GetInstance().Clear();
        FriendManager.GetInstance().friends.Clear();
        ClockInManager.GetInstance().clockInData = null;
    }
}
