/// <summary>
/// 事件名
/// </summary>
public class EventDef
{
    /// <summary>
    /// EventBus matches these values as exact strings, so a listener and its Emit must use the same
    /// constant.
    /// </summary>
    public const string LOAD_TASK_DATA_SUCCESS = "--load-task-data-success--";
    public const string REFRESH_ALL_UI = "--refresh-all-ui--";
    public const string REFRESH_CASH_DATA = "--refresh-cash-data--";
    public const string REFRESH_FRIEND_DATA = "--refresh-friend-data--";
    public const string REFRESH_STEALEGG_DATA = "--refresh-stealegg-data--";
    public const string REFRESH_TASK_DATA = "--refresh-task-data--";
    public const string REFRESH_TURNTABLE_DATA = "--refresh-turntable-data--";
    public const string UPDATE_USER_WX_INFO = "--update-user-wx-info--";
    public const string WX_LOGIN_SUCCESS = "--wx-login-success--";
    public const string WX_LOGIN_FAIL = "--wx-login-fail--";
}
