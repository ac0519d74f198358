/*
 * Gives backend calls one callback contract on top of MySentManager.PostRequest. A reply with code
 * 0 passes its data member to the success callback. A nonzero code passes that code and msg to the
 * failure callback. A null response, a JSON null or a transport error reports code -1. The two
 * helpers build small bodies for the condition update and reward config endpoints.
 */
using System;
using UnityEngine;

/// <summary>
/// 后台请求工具类
/// </summary>
public class RequestUtils
{
    /// <summary>
    /// The private constructor blocks instances; every member is static.
    /// </summary>
    private RequestUtils() { }

    /// <summary>
    /// 请求
    /// </summary>
    /// <param name="uri">接口URI</param>
    /// <param name="d">数据</param>
    /// <param name="cbSuccess">成功回调</param>
    /// <param name="cbFail">普通失败回调</param>
    public static void Request(string uri, JSONObject d = null, Action<JSONObject> cbSuccess = null, Action<int, string> cbFail = null)
    {
        MySentManager.GetInstance().PostRequest(uri, d, (res) =>
        {
            // Checks both a missing object and a JSON null value.
            bool resHasData = res != null && !res.IsNull;

            if (resHasData)
            {
                if (res["code"].i == 0)
                {
                    cbSuccess?.Invoke(res["data"]);
                }
                else
                {
                    // The numeric code is read as a long and cast to int for the callback.
                    cbFail?.Invoke((int)res["code"].i, res["msg"].str);
                }
            }
            else
            {
                // -1 is used for both an empty reply and a transport error; only the message tells
                // them apart.
                cbFail?.Invoke(-1, "服务器错误");
            }
        }, (err) =>
        {
            cbFail?.Invoke(-1, err);
        });
    }

    /// <summary>
    /// 更新任务条件
    /// </summary>
    /// <param name="type">完成条件</param>
    /// <param name="pos">位置类型</param>
    public static void UpdateTaskCondition(string type, string pos)
    {
        JSONObject d = new JSONObject();
        d.AddField("type", type); // 完成条件
        d.AddField("pos", pos); // 位置类型
        // No callbacks are passed, so success and failure are both ignored.
        RequestUtils.Request("condition/update", d);
    }

    /// <summary>
    /// 获取红包配置数据
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="cbSuccess"></param>
    public static void GetRewardType(string pos, Action<JSONObject> cbSuccess)
    {
        JSONObject d = new JSONObject();
        d.AddField("pos", pos); // 位置类型
        // On failure a toast shows the error text; on success cbSuccess receives the reply's data
        // object.
        RequestUtils.Request("reward/ad", d, cbSuccess, (errorCode, err) =>
        {
            GameCtrl.GetInstance().OpenToastUI("请求奖励配置失败: " + err, "");
        });
    }
}
