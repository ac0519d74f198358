/// <summary>
/// 提现数据
/// </summary>
public class CashDataManager
{
    static CashDataManager instance;

    public static CashDataManager GetInstance()
    {
        // Created on the first call; later calls return the same object.
        if (instance == null)
        {
            instance = new CashDataManager();
        }
        return instance;
    }
}
