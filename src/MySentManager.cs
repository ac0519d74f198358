/*
 * Connects game code to an Android Java bridge class through AndroidJavaClass static calls.
 * Synchronous queries call the bridge and return its value directly. Asynchronous actions register
 * a Handler under a fresh key in the static _eventDictionary and send a JSON message with the
 * action name and that key to postMessage. The reply comes back into OnMessageReceive, which picks
 * the success or failure callback by key. Network posts and rewarded video results travel the same
 * keyed path. GetInstance returns null until Init has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MySentManager : MonoBehaviour
{
    private static MySentManager _instance = null;

    /// <summary>
    /// Static, so pending handlers are shared by every MySentManager and outlive any instance;
    /// AddMessageHandler adds entries, and OnMessageReceive removes them only for autoRemove
    /// handlers.
    /// </summary>
    private static readonly Dictionary<string, Handler> _eventDictionary =
        new Dictionary<string, Handler>();

    private string _strNativeTaskSuccessHandlerKey;

    public static MySentManager GetInstance()
    {
        return _instance;
    }

    public void Init()
    {
        _instance = this;
        name = "SentManager";
    }

    // 消息回调
    public void OnMessageReceive(params object[] ags)
    {
        // Expects ags[0] to be a JSON string carrying a handler key and either data or error; a
        // non-string first argument fails the cast.
        JSONObject jo = new JSONObject((string)ags[0]);
        // 成功处理 key
        string m_key = jo["handler"].str;
        // An unknown or already removed key reaches the throw below, so a second reply to an
        // autoRemove handler throws.
        if (_eventDictionary.TryGetValue(m_key, out var handler))
        {
            // 成功失败
            if (!jo.HasField("error"))
            {
                handler.Invoke(jo["data"]);
            }
            else
            {
                handler.ErrorInvoke(jo["error"].str);
            }

            // Removal happens only after the callback returns, so a callback that throws leaves
            // its entry registered.
            if (handler.autoRemove)
            {
                _eventDictionary.Remove(m_key);
            }
        }
        else
        {
            throw new Exception("SentManager-------msg has no corresponding handler.");
        }
    }


    // 添加遍历完成后的回调
    public string AddMessageHandler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true)
    {
        // Dictionary.Add throws if this key is already present, so keys from Constant.GetEventKay
        // must not repeat while a handler is still waiting.
        var eventKey = Constant.GetEventKay();
        var handler = new Handler(cbSuccess, cbFail, autoRemove);
        _eventDictionary.Add(eventKey, handler);
        return eventKey;
    }

    // 回调安卓里的函数
    public void CallAndroidNativeAsyncFunc(string actionName, Action<JSONObject> cbSuccess = null,
        Action<string> cbFail = null, JSONObject data = null)
    {
        // Always registered with autoRemove true, so the handler is dropped after the first reply;
        // with null callbacks it still sits in the dictionary until that reply arrives.
        var eventKey = AddMessageHandler(cbSuccess, cbFail);
        var jo = new JSONObject();
        jo.AddField("action_name", actionName);
        jo.AddField("handler", eventKey);
        // params_data is left out of the message entirely when data is null, rather than sent as
        // null.
        if (data != null) jo.AddField("params_data", data);
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("postMessage", jo.ToString());
    }

    /// <summary>
    /// Holds one pending request's callbacks; either may be null, and the null-conditional calls
    /// then make that outcome a no-op.
    /// </summary>
    private class Handler
    {
        public readonly bool autoRemove;
        private readonly Action<string> _cbFail;
        private readonly Action<JSONObject> _cbSuccess;

        public Handler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true)
        {
            _cbSuccess = cbSuccess;
            _cbFail = cbFail;
            this.autoRemove = autoRemove;
        }

        public void Invoke(JSONObject data = null)
        {
            _cbSuccess?.Invoke(data);
        }

        public void ErrorInvoke(string error)
        {
            _cbFail?.Invoke(error);
        }
    }

    /// <summary>
    /// Queries the bridge synchronously on every call; ADVideo calls it up to three times in one
    /// check, each a separate native call.
    /// </summary>
    public double GetNextVideoEcpm()
    {
        return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<double>("getNextVideoEcpm");
    }

    // 安卓看视频
    public void ADVideo(JSONObject data, Action<JSONObject> cbComplete = null, Action<string> cbFail = null)
    {
        // Daily hard cap: once used_times reaches day_limit, every request fails at once without
        // contacting the bridge.
        if(GameMain.GetInstance().GetGameData().gameConfig.ecpm_config.used_times >= GameMain.GetInstance().GetGameData().gameConfig.ecpm_config.day_limit){
            GameCtrl.GetInstance().OpenToastUI("视频观看已达上限，请明天再播！");
            cbFail?.Invoke("视频观看已达上限，请明天再播！");
            return;
        }
        // Throttling applies only when no click is pending and a reward ad is ready; otherwise the
        // else branch blocks only while downTime is above 0 and lets the request through at 0.
        if (!GameMain.GetInstance().isClickVideo && this.isReadyToShow("reward")){
            // Below day_times views no ecpm check applies; at or above it, a next-ad ecpm under 20
            // starts a cooldown instead of showing the ad.
            if(GameMain.GetInstance().GetGameData().gameConfig.ecpm_config.used_times >=
                GameMain.GetInstance().GetGameData().gameConfig.ecpm_config.day_times){
                // Example: ecpm 8 sets a 10 s cooldown, ecpm 15 sets 5 s, and ecpm 25 skips this
                // block so the ad is shown.
                if(this.GetNextVideoEcpm() < 20){
                    // isClickVideo stays true until a completed view resets it, so later calls go
                    // through the downTime check in the else branch.
                    GameMain.GetInstance().isClickVideo = true;
                    if(this.GetNextVideoEcpm()<10){
                        GameMain.GetInstance().SetDownTime(10);
                        
                    }else if(this.GetNextVideoEcpm()<20){
                        GameMain.GetInstance().SetDownTime(5);
                    }
                    GameMain.GetInstance().StartDownTime();
                    GameCtrl.GetInstance().OpenToastUI(
                            $"广告播放过于频繁，请稍后{GameMain.GetInstance().downTime}s后再试");
                    cbFail?.Invoke("视频未看");
                    return;
                }

            }
        }else{
            if (GameMain.GetInstance().downTime > 0)
            {
                GameCtrl.GetInstance().OpenToastUI(
                        $"广告播放过于频繁，请稍后{GameMain.GetInstance().downTime}s后再试");
                cbFail?.Invoke("视频未看");
                return;
            }
        }
        // cbFail is also passed as the native failure callback, so a bridge error reaches it with
        // the bridge's own error text.
        CallAndroidNativeAsyncFunc("showReward", res1 =>
        {
            if (res1["is_complete"].b)
            {
                GameMain.GetInstance().isClickVideo = false;
                // Counters are raised on the client before the server report below, whether or not
                // that report succeeds.
                GameMain.GetInstance().GetGameData().gameConfig.ecpm_config.used_times++;
                GameMain.GetInstance().GetGameData().gameConfig.sign_config.ad_count++;
                GameMain.GetInstance().SetWindFallTimeInterval();
                Debug.Log("视频广告已看完");
                res1.AddField("token", GetUserToken());
                res1.AddField("uid", GetUID());
                res1.AddField("group", GameMain.GetInstance().GetGameData().playerInfo.group);
                // data is dereferenced here, so ADVideo needs a non-null data once a view
                // completes; a missing pos is reported as pos_unknown.
                res1.AddField("pos", data.HasField("pos") ? data["pos"].str : "pos_unknown");
                // is_complete is removed so the server payload carries only the view result plus
                // the identity and placement fields.
                res1.RemoveField("is_complete");
                
                // 不是特殊的把计数上报
                if (!Constant.ADVideoIsSpecial(res1["pos"].ToString()))
                {
                    // On server success the response's data member goes to cbComplete; any request
                    // failure is reported as not watched.
                    PostRequest("game/ad/ecpm/reward", res1, json => { cbComplete?.Invoke(json["data"]); },
                        jo => { cbFail?.Invoke("视频未看"); });
                }
                else
                {
                    // Special placements skip the report and complete with an empty JSONObject.
                    cbComplete?.Invoke(new JSONObject());
                }
            }
            else
            {
                Debug.Log("视频广告未看完");
                cbFail?.Invoke("视频未看完");
            }
        }, cbFail, data);
    }

    public void ShowFullVideoAd(JSONObject data, Action cbComplete = null,
        Action<string> cbFail = null)
    {
        // Same reply shape as showReward in ADVideo, but no limits, counters or server report
        // apply, and cbComplete gets no payload.
        CallAndroidNativeAsyncFunc("showFullVideoAd", res1 =>
        {
            if (res1["is_complete"].b)
            {
                Debug.Log("全屏视频广告已看完(不是激励视频)");
                cbComplete?.Invoke();
                
            }
            else
            {
                Debug.Log("全屏视频广告未看完");
                cbFail?.Invoke("全屏视频广告未看完");
            }
        }, cbFail, data);
    }

    /// <summary>
    /// Sends pos with an empty string as the second argument; ReportAppLog below calls the same
    /// native method with caller-supplied data, which defaults to null.
    /// </summary>
    public void reportAppLog(string pos){
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("reportAppLog",pos,"");
    }

    // 安卓分享
    // type 0朋友圈 type 1微信好友 type 2微信群
    public void ShareApp(int type, string imagePath)
    {
        var jo = new JSONObject();
        jo.AddField("icon", imagePath);
        jo.AddField("type", type);
        // content_type is always 2; only type and the image path vary.
        jo.AddField("content_type", 2);
        // No callbacks are given, but a Handler is still registered and is only removed when the
        // bridge replies with its key.
        CallAndroidNativeAsyncFunc("shareApp", null, null, jo);
    }

    // 安卓复制文本
    public void CopyText(string text)
    {
        var jo = new JSONObject();
        jo.AddField("text", text);
        CallAndroidNativeAsyncFunc("copyText", null, null, jo);
    }

    // 安卓将图片保存到相册
    public void SaveImageToAlbum(string imagePath)
    {
        var jo = new JSONObject();
        jo.AddField("pic_path", imagePath);
        CallAndroidNativeAsyncFunc("saveImageToAlbum", null, null, jo);
    }
    /**
     *flow
     *reward
     *instl
     *splash
     *banner
     */
    public bool isReadyToShow(string adType)
    {

       // The bridge returns an int, and Convert.ToBoolean treats any nonzero value as ready.
       return Convert.ToBoolean(new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<int>("isReadyToShow", adType));
    }
    public string GetAdPlatform(){
       // The query always passes instl as the ad type.
       return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<string>("getAdPlatform","instl");
    }
    /**
     * 请求安装权限
     */
    public void RequestInstallPersmission(string pos)
    {
        var jo = new JSONObject();
        jo.AddField("pos", pos);
        var obj = new JSONObject();
        obj.AddField("action_name", "requestInstallPersmission");
        // No Handler is registered here; the message carries the key stored in
        // _strNativeTaskSuccessHandlerKey, so a reply goes to whatever is registered under that
        // key, and OnMessageReceive throws if nothing is.
        obj.AddField("handler", _strNativeTaskSuccessHandlerKey);
        obj.AddField("params_data", jo);
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("postMessage", obj.ToString());
    }

    /**
     * 任务跳转
     * action_type： 1普通链接，2微信小程序，3H5链接，4优惠券链接，5在线电话
     * action：原生app或跳转小程序链接
     * pos：广告来源，导开司统计
     */
    public void TaskJump(string action_type, string action, string pos)
    {
        Debug.Log($"TaskJump, action_type: {action_type}, action: {action}, pos: {pos}");
        var jo = new JSONObject();
        jo.AddField("action_type", action_type);
        jo.AddField("action", action);
        jo.AddField("pos", pos);
        jo.AddField("handler", _strNativeTaskSuccessHandlerKey);
        // Sent to taskJump directly rather than through postMessage, with the handler key in the
        // same flat object as the jump fields.
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("taskJump", jo.ToString());
    }

    // 安卓打开唱吧对战页面
    public void ShowMgxq(Action<JSONObject> cbSuccess)
    {
        // Only a success callback is given, so a failure reply finds no failure callback and has
        // no effect.
        CallAndroidNativeAsyncFunc("cbdCallBack",  cbSuccess, null,null);
    }

    

    // 打开唱吧页面
    public void ShowCBD()
    {
        EventBus.GetInstance().AddListener("--h5-callback-refreshallui--", obj=>{});

        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("showCbdTaskList");
    }

    public void ShowXianWan()
    {
        EventBus.GetInstance().AddListener("--h5-callback-refreshallui--", obj=>{});
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("showXianWan");
    }

    // 安卓显示Toast消息
    public void ShowToastMsg(string data)
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("showToastMsg", data);
    }

    // 获取用户唯一标识
    public string GetUID()
    {
        return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<string>("getUID");
    }

    // 配置
    public JSONObject GetConfig()
    {
        // Parses the bridge's string reply into a new JSONObject on every call; nothing is cached.
        return new JSONObject(new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<string>("getConfig"));
    }

    // 获取用户信息
    public JSONObject GetUserInfo()
    {
        return new JSONObject(new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<string>("getUserInfo"));
    }

    // 设置震动
    public void SetVibrator(long time)
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("setVibrator", time);
    }

    // 获取 用户 token
    public string GetUserToken()
    {
        return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<string>("getUserToken");
    }

    // 广告授算权限
    public bool IsAdPermission()
    {
        return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<bool>("isAdPermission");
    }

    // 广告授算权限
    public bool IsActiveAppAdPermission()
    {
        return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<bool>("isActiveAppAdPermission");
    }

    // 请求广告授权
    public void RequestActivePersmission(string pos)
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("requestActivePersmission", pos);
    }

    // 检查任务下载任务(下载回来安装程序没安装安装但没激活的情况)
    public void CheckDownloadTaskFromLocal(Action<JSONObject> cbSuccess)
    {
        CallAndroidNativeAsyncFunc("checkDownloadTaskFromLocal", cbSuccess);
    }

    // 安卓是否登录
    public bool IsLogin()
    {
        return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<bool>("isLogin");
    }

    // 设置最大关卡数
    public void SetMaxLevel(int level)
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("setMaxLevel", level);
    }

    // 退出游戏 弹出退出弹窗
    public void AppExit()
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("appExit");
    }

    public void RemoveAccount(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
    {
        CallAndroidNativeAsyncFunc("removeAccount", cbSuccess, cbFail);
    }

    // 退出登录
    public void LogOut(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
    {
        
        CallAndroidNativeAsyncFunc("logOut", cbSuccess, cbFail);
    }

    // 插屏
    public void ShowInsterAd(string pos, Action<JSONObject> cbClose)
    {
        Debug.Log("----------------ShowInsterAd--pos " + pos);
        var jo = new JSONObject();
        jo.AddField("pos", pos);
        // The close callback runs as the success callback when the bridge replies.
        CallAndroidNativeAsyncFunc("showInster", cbClose, null, jo);
    }
    /// <summary>
    /// This overload calls showInsterAd directly, so no Handler is registered and no close
    /// notification comes back.
    /// </summary>
    public void ShowInsterAd(string pos = "")
    {
        Debug.Log("----------------ShowInsterAd--pos ");
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("showInsterAd",pos);
    }
    // 底栏广告
    public void ShowFlowAd(string data = "")
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("showFlowAd", data);
    }

    public void HideFlowAd(string data = "")
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("hideFlowAd", data);
    }
    // banner广告
    public void ShowBannerAd(string data = "")
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("showBannerAd", data);
    }

    public void HideBannerAd(string data = "")
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("hideBannerAd", data);
    }
    public void ShowSplashAd(string data = "")
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("showSplashAd", data);
    }

    public void HideSplash()
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("hideSplash");
    }

    public void ReportAppLog(string eventName, string data = null)
    {
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("reportAppLog", eventName, data);
    }

    

    public string IsRedConfig(string data)
    {
        return new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic<string>("isRedConfig", data);
    }

    public bool IsSpread()
    {
        // True only when the player's platform string is exactly juliang.
        return GameMain.GetInstance().GetGameData().playerInfo.platform == "juliang";
    }

    public void LoginWX()
    {
        // Turns the reply into EventBus events with a null payload; the response JSON and error
        // text are dropped.
        CallAndroidNativeAsyncFunc("loginWx", res =>
        {
            EventBus.GetInstance().Emit(EventDef.WX_LOGIN_SUCCESS, null);
        }, err =>
        {
            EventBus.GetInstance().Emit(EventDef.WX_LOGIN_FAIL, null);
        });
    }

    public void PostRequest(string url, JSONObject data, Action<JSONObject> cbSuccess = null,
        Action<string> cbFail = null)
    {
        // The payload is logged only as [hidden] or null, never its contents.
        Debug.Log(
            $"PostRequest, url: {url}, data: {(data != null ? "[hidden]" : "null")},   ts ");

        // Every post goes through the Android bridge; SendPost is not on this path.
        AndroidPostRequest(url, data, cbSuccess, cbFail);
    }

    private IEnumerator SendPost(string url, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
    {
        // Round-trips data through its string form, so the body is built from a separate object;
        // null becomes an empty JSON object.
        var jdata = data == null ? new JSONObject() : new JSONObject(data.ToString());

        var unityWeb = new UnityWebRequest(url, "POST");
        unityWeb.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(jdata.ToString()));
        unityWeb.downloadHandler = new DownloadHandlerBuffer();
        unityWeb.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

        yield return unityWeb.SendWebRequest();

        // The handler is registered only after the request finishes and is then fed a synthetic
        // reply through OnMessageReceive, so HTTP results use the same dispatch and removal as
        // native ones.
        var eventKey = AddMessageHandler(cbSuccess, cbFail);
        if (unityWeb.isDone)
        {
            if (unityWeb.error == null)
            {
                // A completed request with no transport error but another status, for example 404,
                // fails with the text [404].
                if (unityWeb.responseCode == 200)
                {
                    var responseText = unityWeb.downloadHandler.text;
                    Debug.Log($"SendPost success, URL: {url}, response: {responseText}");
                    var jo = new JSONObject();
                    jo.AddField("handler", eventKey);
                    jo.AddField("data", new JSONObject(responseText));
                    OnMessageReceive(jo.ToString());
                }
                else
                {
                    Debug.Log($"SendPost fail, URL: {url}, responseCode: [{unityWeb.responseCode}]");
                    var jo = new JSONObject();
                    jo.AddField("handler", eventKey);
                    jo.AddField("error", "[" + unityWeb.responseCode + "]");
                    OnMessageReceive(jo.ToString());
                }
            }
            else
            {
                Debug.Log($"SendPost fail, URL: {url}, error: {unityWeb.error}");
                var jo = new JSONObject();
                jo.AddField("handler", eventKey);
                jo.AddField("error", unityWeb.error);
                OnMessageReceive(jo.ToString());
            }
        }
    }

    private void AndroidPostRequest(string url, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
    {
        var eventKey = AddMessageHandler(cbSuccess, cbFail);
        var jo = new JSONObject();
        // The native side performs the request; url goes out as route_path, and the reply comes
        // back keyed by eventKey like any other async action.
        jo.AddField("action_name", "requestNet");
        jo.AddField("route_path", url);
        jo.AddField("handler", eventKey);
        if (data != null) jo.AddField("params_data", data);
        new AndroidJavaClass("com.evvotro.brigde.UnityBridge").CallStatic("postMessage", jo.ToString());
    }
    

    public void LoadImageByURL(string url, Action<Sprite> onComplete)
    {
        // Runs as a coroutine on this component, so this MonoBehaviour must stay active for the
        // load to progress.
        StartCoroutine(LoadImage(url, onComplete));
    }

    private IEnumerator LoadImage(string url, Action<Sprite> onComplete)
    {
        // Time.time is in seconds; a 0.2341 s wait logs as ceil(234.1) = 235 ms.
        var startTime = Time.time;
        var unityWeb = new UnityWebRequest(url, "GET");
        unityWeb.downloadHandler = new DownloadHandlerTexture();

        yield return unityWeb.SendWebRequest();

        if (unityWeb.isDone)
        {
            if (unityWeb.error == null)
            {
                if (unityWeb.responseCode == 200)
                {
                    Debug.Log(
                        $"LoadImage success, URL: {url}, used time: {Math.Ceiling((Time.time - startTime) * 1000)}ms");
                    var texture = ((DownloadHandlerTexture)unityWeb.downloadHandler).texture;
                    // The sprite covers the whole texture and has a centered pivot.
                    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                        new Vector2(0.5f, 0.5f));
                    onComplete?.Invoke(sprite);
                }
                else
                {
                    // Failures are only logged; onComplete is never called, so callers get no
                    // failure signal.
                    Debug.Log($"LoadImage fail，URL: {url}, responseCode: [{unityWeb.responseCode}]");
                }
            }
            else
            {
                Debug.Log($"LoadImage fail，URL: {url}, error: {unityWeb.error}");
            }
        }
    }
}
