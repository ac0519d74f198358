/*
 * Handles a bubble red-packet click. The first click ever is logged once and remembered in
 * PlayerPrefs. Every click then requests a rewarded video, and on success opens reward UI type 3.
 * The callback of that UI counts the use, restarts the bubble timer and hides this button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 气泡红包：看广告领取，领完隐藏并开始下一个倒计时
/// </summary>
[RequireComponent(typeof(Button))]
public class RandomRewardBtn : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }

    private void OnClickBtn()
    {
        // The flag is an int, and any nonzero value means the participation event has already been
        // reported.
        if (!Convert.ToBoolean(TDManager.GetInstance().isParttakeBubble))
        {
            TDManager.GetInstance().isParttakeBubble = 1;
            PlayerPrefs.SetInt("isParttakeBubble", TDManager.GetInstance().isParttakeBubble);
            MySentManager.GetInstance().reportAppLog("parttake_bubble");
        }
        JSONObject post = new JSONObject();
        post.AddField("pos", "bubble");
        MySentManager.GetInstance().ADVideo(post, (json) => {
            GameCtrl.GetInstance().OpenPacketRewardUI(3, json, () => {
                GameMain.GetInstance().GetGameData().gameConfig.bubble_config.used_times++;
                GameCtrl.GetInstance().mainUI.GetComponent<MainUI>().SetBubbleTime(this);
                gameObject.SetActive(false);
            });
        }, (str) => {
            Debug.Log("气泡红包广告播放未完成");
        });
    }
}
