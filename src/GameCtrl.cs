/*
 * Opens and closes the game's panels by toggling the objects the scene assigns to its fields. Init
 * must run first: it sets the instance, gives script-less popups a close-on-tap button, and shows
 * the protection guidelines until isProtocolOK is 1. Panels with scripts are activated before
 * their InitUI or InitData call. The packet reward flow posts to the server and opens the
 * receive-complete panel when code is 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面控制：打开、关闭各个面板。和 GameMain 挂在同一个物体上，面板由场景设置。
/// </summary>
public class GameCtrl : MonoBehaviour
{
    static GameCtrl instance;

    public GameObject loadingUI; //带 Slider 的加载条
    public GameObject wXLoadingUI;
    public GameObject mainUI;
    public GameObject homeUI;
    public GameObject taskUI;
    public GameObject withdrawUI;
    public GameObject withdrawalsRecordUI;
    public GameObject signInUI;
    public GameObject luckyTurntableUI;
    public GameObject clockInUI;
    public GameObject friendUI;
    public GameObject stealUI;
    public GameObject eggCollectUI;
    public GameObject redPacketUI;
    public GameObject userAgreementUI;
    public GameObject receiveUI;
    public GameObject receiveCompleteUI;
    public GameObject accelerateTipsUI;
    public AccelerateUI accelerateUI;
    public GameObject piggyBankUI;
    public GameObject henHouseUI;
    public GameObject redpacketGratefulUI;
    public GameObject privacyPolicyUI;
    public GameObject protectionGuidelinesUI;
    public Text toastText;

    /// <summary>
    /// 底部菜单：0 主页，1 任务，2 提现
    /// </summary>
    [HideInInspector]
    public int currentMenuStatus = 0;

    public static GameCtrl GetInstance()
    {
        return instance;
    }

    public void Init()
    {
        // Set here rather than in Awake, so GetInstance returns null until Init has been called.
        instance = this;
        // 没有自己脚本的弹窗，点一下就关闭
        foreach (GameObject panel in new[] { wXLoadingUI, signInUI, luckyTurntableUI, clockInUI, friendUI, stealUI, eggCollectUI, redPacketUI, userAgreementUI, withdrawalsRecordUI })
        {
            // Each lambda captures its own panel, since the foreach variable is fresh per
            // iteration; tapping anywhere on the popup closes it.
            panel.AddComponent<Button>().onClick.AddListener(() => { panel.SetActive(false); });
        }
        //还没同意保护指引
        if (PlayerPrefs.GetInt("isProtocolOK") != 1)
        {
            OpenProtectionGuidelinesUI();
        }
    }

    public void OpenLoadingUI()
    {
        // Progress is reset before showing so a value from an earlier load is not seen.
        SetLoadingProgress(0);
        loadingUI.SetActive(true);
    }

    public void CloseLoadingUI()
    {
        loadingUI.SetActive(false);
    }

    public void SetLoadingProgress(float value)
    {
        loadingUI.GetComponent<Slider>().value = value;
    }

    public float GetLoadingProgress()
    {
        return loadingUI.GetComponent<Slider>().value;
    }

    public void OpenWXLoadingUI()
    {
        wXLoadingUI.SetActive(true);
    }

    public void CloseWXLoadingUI()
    {
        wXLoadingUI.SetActive(false);
    }

    public void OpenHomeUI()
    {
        ShowMenu(0);
    }

    public void OpenTaskUI()
    {
        ShowMenu(1);
    }

    public void OpenWithdrawUI()
    {
        ShowMenu(2);
    }

    private void ShowMenu(int status)
    {
        // Exactly one of the three menus is active; ShowMenu(1) hides home and withdraw, and any
        // other number hides all three.
        currentMenuStatus = status;
        homeUI.SetActive(status == 0);
        taskUI.SetActive(status == 1);
        withdrawUI.SetActive(status == 2);
    }

    public void OpenWithdrawalsRecordUI()
    {
        withdrawalsRecordUI.SetActive(true);
    }

    public void OpenSignInUI()
    {
        signInUI.SetActive(true);
    }

    public void OpenLuckyTurntableUI()
    {
        luckyTurntableUI.SetActive(true);
    }

    public void OpenClockInUI()
    {
        clockInUI.SetActive(true);
    }

    public void OpenFriendUI()
    {
        friendUI.SetActive(true);
    }

    public void OpenUserAgreementUI()
    {
        userAgreementUI.SetActive(true);
    }

    /// <summary>
    /// 新人红包或红包雨（RedPacketType）
    /// </summary>
    public void OpenRedPacketUI(int type)
    {
        redPacketUI.SetActive(true);
    }

    public void OpenPrivacyPolicyUI()
    {
        privacyPolicyUI.SetActive(true);
    }

    public void ClosePrivacyPolicyUI()
    {
        privacyPolicyUI.SetActive(false);
    }

    public void OpenProtectionGuidelinesUI()
    {
        protectionGuidelinesUI.SetActive(true);
    }

    public void CloseProtectionGuidelinesUI()
    {
        protectionGuidelinesUI.SetActive(false);
    }

    public void OpenHenHouseUI()
    {
        henHouseUI.SetActive(true);
        // Activated before InitUI, so the panel is set up while already active.
        henHouseUI.GetComponent<HenHouseUI>().InitUI();
    }

    public void CloseHenHouseUI()
    {
        henHouseUI.SetActive(false);
    }

    public void OpenPiggyBankUI()
    {
        piggyBankUI.SetActive(true);
        piggyBankUI.GetComponent<PiggyBankUI>().InitUI();
    }

    public void ClosePiggyBankUI()
    {
        piggyBankUI.SetActive(false);
    }

    public void OpenAccelerateTipsUI(EggAccelerateRewards info)
    {
        accelerateTipsUI.SetActive(true);
        accelerateTipsUI.GetComponent<AccelerateTipsUI>().InitUI(info);
    }

    public void OpenAccelerateTipsUI(PopupReward popupReward)
    {
        accelerateTipsUI.SetActive(true);
        accelerateTipsUI.GetComponent<AccelerateTipsUI>().InitUI(popupReward);
    }

    public void CloseAccelerateTipsUI()
    {
        accelerateTipsUI.SetActive(false);
    }

    public void OpenReceiveCompleteUI(string price, bool isSpecial)
    {
        receiveCompleteUI.SetActive(true);
        ReceiveCompleteUI ui = receiveCompleteUI.GetComponent<ReceiveCompleteUI>();
        //关闭动画把弹框缩到了 0
        ui.dlg.transform.localScale = Vector3.one;
        ui.Init(price, isSpecial);
    }

    public void CloseReceiveCompleteUI()
    {
        receiveCompleteUI.SetActive(false);
    }

    public void CloseReceiveUI()
    {
        receiveUI.SetActive(false);
    }

    public void OpenRedPakcetGratefulUI(UIParams uiParams)
    {
        redpacketGratefulUI.SetActive(true);
        redpacketGratefulUI.GetComponent<RedPackeGratefulUI>().InitData(uiParams);
    }

    public void CloseRedPakcetGratefulUI()
    {
        redpacketGratefulUI.SetActive(false);
    }

    /// <summary>
    /// 领取一种红包（packet_type），成功后打开领取完成界面；广告结果带 reward 时作为 cost 上报
    /// </summary>
    public void OpenPacketRewardUI(int packetType, JSONObject adResult, Action onSuccess = null)
    {
        JSONObject post = new JSONObject();
        post.AddField("token", GameMain.GetInstance().GetGameData().playerInfo.token);
        post.AddField("uid", GameMain.GetInstance().GetGameData().playerInfo.uid);
        post.AddField("packet_type", packetType);
        post.AddField("reward_times", 1);
        // Cost is only sent when the ad result carries a reward field.
        if (adResult != null && adResult.HasField("reward"))
        {
            post.AddField("cost", adResult["reward"]);
        }
        MySentManager.GetInstance().PostRequest("game/packet/reward", post, (res) => {
            // Only code 0 counts as success; a null response, another code or a transport error
            // all show the generic toast, and onSuccess runs after the complete panel opens.
            if (res != null && res["code"].ToInt() == 0)
            {
                // The price is passed on as its JSON text.
                OpenReceiveCompleteUI(res["data"]["price"].ToString(), false);
                onSuccess?.Invoke();
            }
            else
            {
                GameMain.GetInstance().OpenToast();
            }
        }, (error) => {
            GameMain.GetInstance().OpenToast();
        });
    }

    /// <summary>
    /// 提示两秒后消失
    /// </summary>
    public void OpenToastUI(string msg, string type = "")
    {
        toastText.text = msg;
        toastText.gameObject.SetActive(true);
        // Cancelling first restarts the timer; toasts at 0 and 1.5 seconds leave the text shown
        // until 3.5 seconds.
        CancelInvoke("CloseToastUI");
        Invoke("CloseToastUI", 2f);
    }

    private void CloseToastUI()
    {
        toastText.gameObject.SetActive(false);
    }

    public void CheckShowInsterAD(string pos, Action<JSONObject> callback)
    {
        // Simply forwards the position and callback to MySentManager.
        MySentManager.GetInstance().ShowInsterAd(pos, callback);
    }
}
