/*
 * Drives the main screen's buttons, tap bars, countdowns and reward bubbles. Start wires each
 * button's click to a handler, hides the energy-fly object, caches the game data and starts two
 * looping LeanTween animations. Most handlers either open another panel through GameCtrl or post a
 * request and then open a panel or a toast from the reply. The lay-egg button and the receive
 * button both add to AccelerateManager's manual_add_energy_value, save it to PlayerPrefs and fill
 * a Scrollbar in eighths; a full bar resets the count and applies the acceleration or reward. The
 * cooldowns, the finger hint and the bubble timers all run as once-a-second InvokeRepeating calls
 * on this component, and OnEnable and OnDisable add and remove the same two EventBus listeners.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainUI : MonoBehaviour
{
    public Button homePageBtn;
    public Button taskBtn;
    public Button cashOutBtn;
    public Button stealEggBtn;
    public Button highRewardBtn;
    public Button onLineRewardBtn;
    public Button accelerateBtn;
    public Button receiveBtn;
    public Button signInBtn;
    public Button turnTableBtn;
    public Button clockInBtn;
    public Button withdrawBtn;
    public Button piggyBankBtn;
    public Button henHouseBtn;
    public Text redpacketText;

    /// <summary>
    /// Progress bar for lay-egg taps. Its size is manual_add_energy_value divided by 8, so eight
    /// taps fill it.
    /// </summary>
    public Scrollbar manualaccelerateslider;
    /// <summary>
    /// Progress bar for receive taps, on the same eighths scale. It shows for five seconds after
    /// each tap.
    /// </summary>
    public Scrollbar receiveSlider;
    public GameObject energyFlyObj;

    public GameObject randomRewardBtn;

    public Image accelerateIntervalMask;
    public Text accelerateIntervalText;

    public Image onlineRewardIntervalMask;
    public Text onlineRewardIntervalText;

    public Image moneyIcon;
    public GameObject accelerateEnergyPos;
    private Canvas canvas;
    private RectTransform rectTransform;
    public GameObject lowBar;//下方UI
    private GameData gameData;
    /// <summary>
    /// Seconds left in the lay-egg cooldown. SetAccelerateCountDownText lowers it once a second and
    /// saves it to PlayerPrefs.
    /// </summary>
    private int accelerateIntervalTime;
    /// <summary>
    /// Seconds left before the online-reward mask clears. It is set from online_config.interval
    /// after a successful claim.
    /// </summary>
    private int onLineRewardIntervalTime;
    private Vector3 energyFlyObjPos;
    /// <summary>
    /// Bubble buttons. Entries in bubbleList refer to these slots by array index.
    /// </summary>
    public RandomRewardBtn[] bubbleArr;
    public GameObject hand;
    public GameObject accelerateObj;
    public GameObject receiveObj;
    /// <summary>
    /// Seconds taken off the egg's grow time by the last full lay-egg bar. SliderRun and
    /// LaySliderRun turn it into a slider fraction.
    /// </summary>
    private int accelerateTime;

    void Start()
    {
        rectTransform = transform as RectTransform;
        canvas = GameMain.GetInstance().mainCanvas;
        energyFlyObj.SetActive(false);
        // Fixed local start spot. MoveEnergySlider puts the fly object back here before each
        // flight.
        energyFlyObjPos = new Vector3(370.5f, -536.8f, 0);
        gameData = GameMain.GetInstance().GetGameData();
        homePageBtn.onClick.AddListener(() => {
            OnClickHomePageBtn();
        });
        taskBtn.onClick.AddListener(() => {
            OnClickTaskBtn();
        });
        cashOutBtn.onClick.AddListener(() => {
            OnClickCashOutBtn();
        });
        // The withdraw button shares the cash-out handler, so both buttons open the same panel and
        // run the same guide step.
        withdrawBtn.onClick.AddListener(() => {
            OnClickCashOutBtn();
        });
        highRewardBtn.onClick.AddListener(() => {
            OnClickHighRewardBtn();
        });
        onLineRewardBtn.onClick.AddListener(() => {
            OnClickOnlineRewardBtn();
        });
        stealEggBtn.onClick.AddListener(() => {
            OnClickStealEggBtn();
        });
        accelerateBtn.onClick.AddListener(() => {
            OnClickAccelerateBtn();
        });
        receiveBtn.onClick.AddListener(() => {
            OnClickReceiveBtn();
        });
        signInBtn.onClick.AddListener(() => {
            OnClickSignInBtn();
        });
        turnTableBtn.onClick.AddListener(() => {
            OnClickTurntableBtn();
        });
        clockInBtn.onClick.AddListener(() => {
            OnClickClockInBtn();
        }); 
        // The hen-house and piggy-bank buttons are optional in the scene. The null checks keep
        // Start from throwing when they are left unassigned.
        if (henHouseBtn != null)
        {
            henHouseBtn.onClick.AddListener(() => {
                OnClickHenHouseBtn();
            });
        }
		if (piggyBankBtn != null)
		{
            piggyBankBtn.onClick.AddListener(() =>
            {
                OnClickPiggyBankUI();
            });
        }
        HorseRaceLamp.GetInstance().HideHaloImg();
        // Both animations run without end: the bubble sway repeats through setRepeat(-1), and the
        // finger pulse restarts itself from its own completion callback.
        BubblePlayAnimation();
        PlayFingerAnimation();
    }



    /// <summary>
    /// Ticks once a second after ShowOrHideReceiveBtn starts it. The hand stays hidden while
    /// egg_accelerate_used_times is above the finger_tap count or eggCount is below 3. Otherwise
    /// downtime counts down and the hand shows at zero or below. Example: after a receive tap sets
    /// downtime to 60, the hand returns sixty ticks later if no other tap resets it.
    /// </summary>
    private void StartTimeDown()
    {
        if (GameMain.GetInstance().GetGameData().config != null)
        {
            if (GameMain.GetInstance().GetGameData().gameConfig.finger_tap != null) {
                if (GameMain.GetInstance().GetGameData().gameConfig.finger_tap.Count > 0)
                {
                    if (GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times > GameMain.GetInstance().GetGameData().gameConfig.finger_tap.Count || GameMain.GetInstance().eggCount < 3)
                    {
                        hand.SetActive(false);
                    }
                    else
                    {
                        downtime--;
                        if (downtime <= 0)
                        {
                            hand.SetActive(true);
                        }
                    }
                }
            }    
        }
    }

    public void ShowOrHideReceiveBtn()
    {
        if (GameMain.GetInstance().GetGameData().gameConfig.finger_tap != null) {
            if (GameMain.GetInstance().GetGameData().gameConfig.finger_tap.Count > 0)
            {
                // The hint countdown runs only when finger_tap has entries. A null or empty list
                // hides the receive control instead.
                InvokeRepeating("StartTimeDown", 0f, 1f);
            }
            else {
                receiveObj.SetActive(false);
            }
        }
        else {
            receiveObj.SetActive(false);
        }
       
    }

    /// <summary>
    /// Seconds until the hint hand may appear. SetTimeDown sets it and StartTimeDown counts it
    /// down.
    /// </summary>
    private int downtime;
    /// <summary>
    /// 倒计时
    /// </summary>
    private void SetTimeDown()
    {
        // This is sixty ticks of StartTimeDown before the hand can show again.
        downtime = 60;
        hand.SetActive(false);
    }

    private void OnEnable()
    {
        // OnDisable removes these same two handlers, so the subscriptions last only while the
        // object is active.
        EventBus.GetInstance().AddListener("--refresh-lay-egg-state--", RefreshLayEggState);
        EventBus.GetInstance().AddListener("--reset-redpacket-time--", SetBubble);
        // Unity calls OnEnable before Start, and gameData is set only in Start. On the first
        // enable this check therefore skips the text refresh.
        if (gameData != null)
        {
            redpacketText.text = gameData.config.total_packet.ToString();
        }
        if (GameMain.GetInstance() != null)
        {
            GameMain.GetInstance().GuideWithDrawBtn();
        }
    }
    public void SetHighAndOnlinePos()
    {
    }
    private void OnDisable()
    {
        if (IsInvoking("ShowBubbleRedPacket"))
        {
            CancelInvoke("ShowBubbleRedPacket");
        }
        EventBus.GetInstance().RemoveListener("--refresh-lay-egg-state--", RefreshLayEggState);
        EventBus.GetInstance().RemoveListener("--reset-redpacket-time--", SetBubble);
        GameMain.GetInstance().HideGuideHand();
    }

    /// <summary>
    /// Ignores its argument and reads the count straight from config.total_packet.
    /// </summary>
    public void RefreshRedpacketText(object obj)
    {
        redpacketText.text = gameData.config.total_packet.ToString();
    }

    /// <summary>
    /// Runs on the lay-egg refresh event. If no egg is laid, the tap bar reappears at the saved
    /// fraction (value/8), and the cooldown mask is hidden when the interval time is 0. In every
    /// case the bar hides again after five seconds, the cooldown restarts or stops according to
    /// is_layed, and the receive bar is hidden.
    /// </summary>
    private void RefreshLayEggState(object obj)
    {

        manualaccelerateslider.gameObject.SetActive(!gameData.config.is_layed);
        if (!gameData.config.is_layed && AccelerateManager.GetInstance().manual_add_energy_interval_time == 0)
        {
            accelerateIntervalMask.gameObject.SetActive(false);
        }
        if (!gameData.config.is_layed)
        {
            manualaccelerateslider.size = AccelerateManager.GetInstance().manual_add_energy_value / 8f;
        }
        // Cancelling first stops an earlier pending hide from firing early. The five seconds then
        // always count from the latest refresh.
        LeanTween.cancel(manualaccelerateslider.gameObject);
        LeanTween.delayedCall(manualaccelerateslider.gameObject, 5f, () => {
            manualaccelerateslider.gameObject.SetActive(false);
        });
        StartRefreshAccelerateTime(gameData.config.is_layed);

        receiveSlider.gameObject.SetActive(false);
    }

    //检查是否是应用商店过审包
    public void SetActiveObjByApprove()
    {
        if (GameMain.GetInstance().isApprove) {
            cashOutBtn.gameObject.SetActive(false);
            highRewardBtn.gameObject.SetActive(false);
            turnTableBtn.gameObject.SetActive(false);
            withdrawBtn.gameObject.SetActive(false);
            randomRewardBtn.SetActive(false);
            signInBtn.gameObject.SetActive(false);
            clockInBtn.gameObject.SetActive(false);
            onLineRewardBtn.gameObject.SetActive(false);
            receiveObj.gameObject.SetActive(false);
            if (piggyBankBtn != null) piggyBankBtn.gameObject.SetActive(false);
            if (henHouseBtn != null) henHouseBtn.gameObject.SetActive(false);
            taskBtn.gameObject.SetActive(false);
            lowBar.SetActive(false);
            // With the other buttons hidden, the two buttons that remain are moved to fixed local
            // positions on either side of centre.
            homePageBtn.transform.localPosition = new Vector3(-240, 66, 0f);
            stealEggBtn.transform.localPosition = new Vector3(240, 66, 0f);
        }
    }

    //开始刷新下蛋加速倒计时
    private void StartRefreshAccelerateTime(bool isLayed)
    {
        // A laid egg needs no cooldown, so the mask is hidden and nothing is scheduled.
        if (isLayed)
        {
            accelerateIntervalMask.gameObject.SetActive(false);
            return;
        }
        else
        {
            if (AccelerateManager.GetInstance() != null && AccelerateManager.GetInstance().CurEggConfigInfo != null)
            {
                accelerateIntervalMask.gameObject.SetActive(true);
                // The countdown resumes from the manager's manual_add_energy_interval_now_time.
                accelerateIntervalTime = AccelerateManager.GetInstance().manual_add_energy_interval_now_time;
                // Cancelling before InvokeRepeating keeps a single countdown running. Without it,
                // each refresh would add another tick and the time would fall faster than one
                // second per second.
                CancelInvoke("SetAccelerateCountDownText");
                InvokeRepeating("SetAccelerateCountDownText", 0f, 1f);
            }
        }
    }

    /// <summary>
    /// 加速倒计时start
    /// </summary>
    private void SetAccelerateCountDownText()
    {
        accelerateIntervalTime--;
        // The remaining seconds are written to PlayerPrefs on every tick, under the key that
        // matches the manager field read in StartRefreshAccelerateTime.
        PlayerPrefs.SetInt("manual_add_energy_interval_now_time", accelerateIntervalTime);
        accelerateIntervalText.text = Constant.FormatTime(accelerateIntervalTime);
        // The fill is remaining time over the full interval, so 30 of 120 seconds gives 0.25. The
        // float cast avoids integer division, which would give 0 until the very end.
        accelerateIntervalMask.fillAmount = (float)accelerateIntervalTime / AccelerateManager.GetInstance().manual_add_energy_interval_time;
        // At zero or below, the repeat stops and the mask hides, which ends the cooldown.
        if (accelerateIntervalTime <= 0)
        {
          
            CancelInvoke("SetAccelerateCountDownText");
            accelerateIntervalMask.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 打开主页
    /// </summary>
    private void OnClickHomePageBtn()
    {
        GameCtrl.GetInstance().OpenHomeUI();
    }

    /// <summary>
    /// 打开任务
    /// </summary>
    private void OnClickTaskBtn()
    {
        GameCtrl.GetInstance().OpenTaskUI();
    }

    /// <summary>
    /// 跳转至提现界面
    /// </summary>
    private void OnClickCashOutBtn()
    {
        GameCtrl.GetInstance().OpenWithdrawUI();
        GameMain.GetInstance().GuideWithDrawMain();
    }

    /// <summary>
    /// 高收益点击start
    /// </summary>
    private void OnClickHighRewardBtn()
    {
        // isParttakeHighReward is an int flag. The first click sets it to 1, saves it and sends
        // the participation log once; later clicks skip the report.
        if (!Convert.ToBoolean(TDManager.GetInstance().isParttakeHighReward)) {
            TDManager.GetInstance().isParttakeHighReward = 1;
            PlayerPrefs.SetInt("isParttakeHighReward", TDManager.GetInstance().isParttakeHighReward);
            MySentManager.GetInstance().reportAppLog("parttake_highReward");
        }
        // Whatever result the callback receives, it sends the user packet and emits
        // REFRESH_CASH_DATA with no payload.
        MySentManager.GetInstance().ShowMgxq((res) => {
            GameMain.GetInstance().SentUserPacket();
            EventBus.GetInstance().Emit(EventDef.REFRESH_CASH_DATA, null);
        });
    }

    /// <summary>
    /// 在线奖励click start
    /// </summary>
    private void OnClickOnlineRewardBtn()
    {
        // Claims stop once used_times reaches day_times. Otherwise a rewarded video is requested
        // with pos "onlinereward", and only its success callback goes on to claim; a failure only
        // writes a log line.
        if (gameData.gameConfig.online_config.used_times >= gameData.gameConfig.online_config.day_times)
        {
            GameCtrl.GetInstance().OpenToastUI("在线奖励今日已领取完毕！", "");
        }
        else {
            JSONObject post = new JSONObject();
            post.AddField("pos", "onlinereward");
            MySentManager.GetInstance().ADVideo(post, OnLineRewardVideoSuccess, (str) => {
                Debug.Log("在线奖励广告播放未完成");
            });
        }
    }

    /// <summary>
    /// 播放在线奖励广告成功后请求数据
    /// </summary>
    private void OnLineRewardVideoSuccess(JSONObject json)
    {
        // Builds the claim with packet_type 4 and reward_times 1. The ad reply's reward field is
        // passed as cost only when it is present.
        JSONObject post = new JSONObject();
        post.AddField("token", GameMain.GetInstance().GetGameData().playerInfo.token);
        post.AddField("uid", GameMain.GetInstance().GetGameData().playerInfo.uid);
        post.AddField("packet_type", 4);
        post.AddField("reward_times", 1);
        if (json.HasField("reward"))
        {
            post.AddField("cost", json["reward"]);
        }
        MySentManager.GetInstance().PostRequest("game/packet/reward", post, (res) => {
            if (res != null && res["code"].ToInt() == 0)
            {
                // On code 0, the panel shows the returned price and the interval countdown starts.
                // used_times is also raised locally, so the day-limit check in
                // OnClickOnlineRewardBtn sees this claim without a fresh config.
                GameCtrl.GetInstance().OpenReceiveCompleteUI(res["data"]["price"].ToString(), false);
                onlineRewardIntervalMask.gameObject.SetActive(true);
                onLineRewardIntervalTime = gameData.gameConfig.online_config.interval;
                InvokeRepeating("RefreshOnLineIntervalTime", 0f, 1f);
                gameData.gameConfig.online_config.used_times++;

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
    /// 刷新在线奖励倒计时
    /// </summary>
    private void RefreshOnLineIntervalTime()
    {
        // Works like the accelerate countdown. The fill is remaining over interval, so 15 of 60
        // gives 0.25; at zero the mask hides and the repeat stops.
        onLineRewardIntervalTime--;
        onlineRewardIntervalMask.fillAmount = (float)onLineRewardIntervalTime / gameData.gameConfig.online_config.interval;
        onlineRewardIntervalText.text = Constant.FormatTime(onLineRewardIntervalTime);
        if (onLineRewardIntervalTime <= 0)
        {
            onlineRewardIntervalMask.gameObject.SetActive(false);
            CancelInvoke("RefreshOnLineIntervalTime");
        }
    }

    /// <summary>
    /// 请求好友列表
    /// </summary>
    private void OnClickStealEggBtn()
    {
        JSONObject post = new JSONObject();
        post.AddField("token", GameMain.GetInstance().GetGameData().playerInfo.token);
        post.AddField("uid", GameMain.GetInstance().GetGameData().playerInfo.uid);
        // The friend list is loaded into FriendManager before the panel opens, so the panel finds
        // its data already in place. Any failure shows the network toast instead.
        MySentManager.GetInstance().PostRequest("game/egg/friends", post, (res) => {
            if (res != null && res["code"].ToInt() == 0)
            {
                FriendManager.GetInstance().InitFriend(res);
                GameCtrl.GetInstance().OpenFriendUI();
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
    /// 手动点击
    /// </summary>
    private void OnClickReceiveBtn()
    {
        // This shares the first-use flag and log with the lay-egg button, so whichever button is
        // tapped first reports parttake_manualAcc.
        if (!Convert.ToBoolean(TDManager.GetInstance().isParttakeManualAcc)) {
            TDManager.GetInstance().isParttakeManualAcc = 1;
            PlayerPrefs.SetInt("isParttakeManualAcc", TDManager.GetInstance().isParttakeManualAcc);
            MySentManager.GetInstance().reportAppLog("parttake_manualAcc");
        }
        Vector3 touchPos = accelerateEnergyPos.GetComponent<Transform>().position;
        EffectsManager.GetInstance().PlayEnergyReleaseAni(touchPos);
        receiveSlider.gameObject.SetActive(true);
        // Cancelling and then rescheduling restarts the five-second hide on every tap.
        LeanTween.cancel(receiveSlider.gameObject);
        LeanTween.delayedCall(receiveSlider.gameObject, 5f, () => {
            receiveSlider.gameObject.SetActive(false);
        });
        // A quick pop: the button scales to 1.2 over 0.05 s, then back to 1 over 0.1 s.
        LeanTween.scale(receiveBtn.gameObject, Vector3.one * 1.2f, 0.05f).setOnComplete(() => {
            LeanTween.scale(receiveBtn.gameObject, Vector3.one, 0.1f).setOnComplete(() => {

            });
        });
        // Each tap adds one to the shared counter and saves it. The bar shows the count in
        // eighths, so three taps give a size of 0.375.
        AccelerateManager.GetInstance().manual_add_energy_value++;
        PlayerPrefs.SetInt("manual_add_energy_value", AccelerateManager.GetInstance().manual_add_energy_value);
        receiveSlider.size = AccelerateManager.GetInstance().manual_add_energy_value / 8f;
        // When the count reaches manual_random_value, CurPopup's acc_tips_state picks the outcome.
        // State 3 shows an interstitial and returns before the full-bar check and SetTimeDown.
        // State 2 pays CurPopupReward.reward coins at once, but only on the player's own home. Any
        // other state, including no popup (0), opens the tips panel.
        if (AccelerateManager.GetInstance().manual_add_energy_value == AccelerateManager.GetInstance().manual_random_value)
        {
            int popupState = 0;
            if (AccelerateManager.GetInstance().CurPopup != null)
            {
                popupState = AccelerateManager.GetInstance().CurPopup.acc_tips_state;
            }
            if (popupState == 3)
            {
                MySentManager.GetInstance().ShowInsterAd("");
                return;
            }
            else if (popupState == 2)
            {
                if (GameMain.GetInstance().isSelfHome)
                {
                    int totalCoin = AccelerateManager.GetInstance().CurPopupReward.reward;
                    EffectsManager.GetInstance().PlayFlyEggOrCoin(energyFlyObj.transform.position, true, () => {

                        GameMain.GetInstance().PlayCoinNumTextJumpAnimation(totalCoin, () => {

                        });
                        EffectsManager.GetInstance().PlayAddCoinTextEffect(totalCoin);
                    });
                    // The coin text at the bar appears here. total_packet is raised in this
                    // handler, not inside the fly animation's callback that makes the counter
                    // jump.
                    EffectsManager.GetInstance().PlayAddCoinTextEffect(receiveSlider.gameObject.transform, AccelerateManager.GetInstance().CurPopupReward.reward);
                    GameMain.GetInstance().GetGameData().config.total_packet += totalCoin;
                }
            }
            else
            {
                GameCtrl.GetInstance().OpenAccelerateTipsUI(AccelerateManager.GetInstance().CurPopupReward);
            }
        }
        // The size is exactly 1 only when the counter is 8, because 8/8f is exact. The bar is
        // therefore full on the eighth tap.
        if (receiveSlider.size == 1f)
        {
            // A full bar resets the bar and the counter. Any state other than 1 sends the
            // acceleration message and refreshes the UI. States other than 1 and 2 also pay the
            // reward on the own home, since state 2 pays at the random tap instead. With no
            // CurPopup, neither step runs.
            receiveSlider.size = 0f;
            AccelerateManager.GetInstance().manual_add_energy_value = 0;
            if (AccelerateManager.GetInstance().CurPopup != null)
            {
                if (AccelerateManager.GetInstance().CurPopup.acc_tips_state != 1)
                {
                    AccelerateManager.GetInstance().SentMsg();
                    GameMain.GetInstance().RefreshAllUI(null, 0.2f);
                }
            }
            if (AccelerateManager.GetInstance().CurPopup != null)
            {
                if (AccelerateManager.GetInstance().CurPopup.acc_tips_state != 1 && AccelerateManager.GetInstance().CurPopup.acc_tips_state != 2 && GameMain.GetInstance().isSelfHome)
                {
                    int totalCoin = AccelerateManager.GetInstance().CurPopupReward.reward;
                    EffectsManager.GetInstance().PlayFlyEggOrCoin(energyFlyObj.transform.position, true, () => {

                        GameMain.GetInstance().PlayCoinNumTextJumpAnimation(totalCoin, () => {

                        });
                        EffectsManager.GetInstance().PlayAddCoinTextEffect(totalCoin);

                    });
                    EffectsManager.GetInstance().PlayAddCoinTextEffect(receiveSlider.gameObject.transform, AccelerateManager.GetInstance().CurPopupReward.reward);
                    GameMain.GetInstance().GetGameData().config.total_packet += totalCoin;
                }
            }
            // StartTimeDown compares this use count with the finger_tap count to decide whether
            // the hand may show.
            GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times++;
            AccelerateManager.GetInstance().InitPopupReward(false);
            MySentManager.GetInstance().reportAppLog("complete_manualAcc");
        }
        // Reached on every tap except the state-3 return. It hides the hint hand for another sixty
        // seconds.
        SetTimeDown();
    }

    /// <summary>
    /// 下蛋
    /// </summary>
    private void OnClickAccelerateBtn()
    {
        // A laid egg blocks taps, and a toast asks for every cell to be cleared first.
        if (gameData.config.is_layed)
        {
            GameCtrl.GetInstance().OpenToastUI("清理完所有格子才能下蛋!!!", "");
        }
        else
        {
            if (!Convert.ToBoolean(TDManager.GetInstance().isParttakeManualAcc)) {
                TDManager.GetInstance().isParttakeManualAcc = 1;
                PlayerPrefs.SetInt("isParttakeManualAcc", TDManager.GetInstance().isParttakeManualAcc);
                MySentManager.GetInstance().reportAppLog("parttake_manualAcc");
            }
            Vector3 touchPos = accelerateEnergyPos.GetComponent<Transform>().position;
            EffectsManager.GetInstance().PlayEnergyReleaseAni(touchPos);
            manualaccelerateslider.gameObject.SetActive(true);
            LeanTween.cancel(manualaccelerateslider.gameObject);
            LeanTween.delayedCall(manualaccelerateslider.gameObject, 5f, () => {
                manualaccelerateslider.gameObject.SetActive(false);
            });
            LeanTween.scale(accelerateBtn.gameObject, Vector3.one * 1.2f, 0.05f).setOnComplete(() => {
                LeanTween.scale(accelerateBtn.gameObject, Vector3.one, 0.1f).setOnComplete(() => {

                });
            });
            // Counts the same way as the receive button, on the shared counter, but shows the
            // result on the lay-egg bar.
            AccelerateManager.GetInstance().manual_add_energy_value++;
            PlayerPrefs.SetInt("manual_add_energy_value", AccelerateManager.GetInstance().manual_add_energy_value);
            manualaccelerateslider.size = AccelerateManager.GetInstance().manual_add_energy_value / 8f;
            // Here the tips panel always opens with CurEggAccelerateRewards when the count reaches
            // the random target.
            if (AccelerateManager.GetInstance().manual_add_energy_value == AccelerateManager.GetInstance().manual_random_value)
            {
                GameCtrl.GetInstance().OpenAccelerateTipsUI(AccelerateManager.GetInstance().CurEggAccelerateRewards);
            }
            if (manualaccelerateslider.size == 1f)
            {
                manualaccelerateslider.size = 0f;
                AccelerateManager.GetInstance().manual_add_energy_value = 0;
                // A new target is drawn for each full bar. The int Range excludes 8, so the target
                // is 2 to 7 and is always reached before the bar fills.
                AccelerateManager.GetInstance().manual_random_value = UnityEngine.Random.Range(2, 8);
                PlayerPrefs.SetInt("manual_random_value", AccelerateManager.GetInstance().manual_random_value);
                // Any state other than 2 applies the acceleration now. accelerateTime is
                // egg_grow_time divided by manual_add_energy_total_value and rounded to an int;
                // 600 over 5 gives 120, which is taken off egg_now_grow_time and sent. State 2
                // starts the cooldown countdown instead.
                if (AccelerateManager.GetInstance().CurEggAccelerateRewards.acc_tips_state != 2)
                {
                    accelerateTime = Mathf.RoundToInt(gameData.config.egg_grow_time / AccelerateManager.GetInstance().manual_add_energy_total_value);
                    gameData.config.egg_now_grow_time -= accelerateTime;
                    AccelerateManager.GetInstance().SentMsg(accelerateTime);
                    GameCtrl.GetInstance().accelerateUI.RefreshGrowTime();
                    // The energy fly plays only while grow time is left; at zero or below the egg
                    // is finished.
                    if (gameData.config.egg_now_grow_time > 0)
                    {
                        MoveEnergySlider();
                    }
                }
                else
                {
                    //启动倒计时
                    accelerateIntervalMask.gameObject.SetActive(true);
                    accelerateIntervalTime = AccelerateManager.GetInstance().manual_add_energy_interval_now_time;
                    InvokeRepeating("SetAccelerateCountDownText", 0f, 1f);
                }
                // Both paths count the use and log the completion.
                GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times++;
                MySentManager.GetInstance().reportAppLog("complete_manualAcc");
            }
        }
    }

    /// <summary>
    /// small 能量上升 start
    /// </summary>
    private void MoveEnergySlider()
    {
        // Puts the fly object back at its start spot, reads its world position and flies it toward
        // the slider. If a SliderRun is still pending, it is cancelled and LaySliderRun applies
        // the slider move at once with 0 as the second argument. A new SliderRun is then queued
        // 1.5 s later.
        energyFlyObj.transform.localPosition = energyFlyObjPos;
        var flyPos = energyFlyObj.transform.position;
        var orginscale = energyFlyObj.transform.localScale;
        EffectsManager.GetInstance().MoveToAccelerateSlider(orginscale,
        flyPos, () => {
            
        });
        if (IsInvoking("SliderRun"))
        {
            CancelInvoke("SliderRun"); LaySliderRun();
        }
        Invoke("SliderRun", 1.5f);
    }

    /// <summary>
    /// Public variant for callers that supply the seconds. It stores them in accelerateTime and
    /// queues SliderRun after 1 s, without checking for a pending run.
    /// </summary>
    public void MoveEnergySlider(int acceleTime)
    {
        accelerateTime = acceleTime;
        energyFlyObj.transform.localPosition = energyFlyObjPos;
        var flyPos = energyFlyObj.transform.position;
        var orginscale = energyFlyObj.transform.localScale;
        EffectsManager.GetInstance().MoveToAccelerateSlider(orginscale,
        flyPos, () => {
        });
        Invoke("SliderRun", 1f); 
    }
    /// <summary>
    /// Hides the fly object and moves the energy slider by accelerateTime as a fraction of
    /// egg_grow_time, passing 1 as the second argument. Example: 120 of 600 seconds gives 0.2.
    /// LaySliderRun computes the same fraction but passes 0.
    /// </summary>
    private void SliderRun()
    {
        energyFlyObj.SetActive(false);
        GameMain.GetInstance().EnergySliderRun(1f / GameMain.GetInstance().GetGameData().config.egg_grow_time * accelerateTime,1f);
        CancelInvoke("SliderRun");
    }

    private void LaySliderRun()
    {
        energyFlyObj.SetActive(false);
        GameMain.GetInstance().EnergySliderRun((1f / GameMain.GetInstance().GetGameData().config.egg_grow_time) * accelerateTime, 0f);
    }

    /// <summary>
    /// 签到
    /// </summary>
    private void OnClickSignInBtn()
    {
        GameCtrl.GetInstance().OpenSignInUI();
    }

    /// <summary>
    /// 打开大转盘
    /// </summary>
    private void OnClickTurntableBtn()
    {
        GameCtrl.GetInstance().OpenLuckyTurntableUI();
    }

    private void OnClickClockInBtn()
    {
        // Only the token is posted here, while the friend and reward requests also send uid.
        JSONObject post = new JSONObject();
        post.AddField("token", GameMain.GetInstance().GetGameData().playerInfo.token);
        MySentManager.GetInstance().PostRequest("game/carve/info", post, (res) => {
            // A failed request or error code shows the network toast, as the online reward does.
            if (res != null && res["code"].ToInt() == 0)
            {
                // The data node is parsed with JsonUtility into ClockInData, and InitData runs on
                // it before the panel opens. A failed request shows the network toast.
                ClockInManager.GetInstance().clockInData = JsonUtility.FromJson<ClockInData>(res["data"].ToString());
                ClockInManager.GetInstance().InitData();
                GameCtrl.GetInstance().OpenClockInUI();
            }
            else
            {
                GameMain.GetInstance().OpenToast();
            }
        }, (error) => {
            GameMain.GetInstance().OpenToast();
        });
    }

    private void PlayFingerAnimation()
    {
        // Pulses the hand between scale 1 and 1.2, one second each way, and restarts from the
        // inner callback. The cancel at the top drops any tween already running on the hand before
        // the new loop starts.
        LeanTween.cancel(hand);
        LeanTween.scale(hand, Vector3.one * 1.2f, 1f).setOnComplete(() => {
            LeanTween.scale(hand, Vector3.one, 1f).setOnComplete(() => {
                PlayFingerAnimation();
            });
        });
    }


    private void OnClickHenHouseBtn()
    {
        GameCtrl.GetInstance().OpenHenHouseUI();
    }

    private void OnClickPiggyBankUI()
    {
        GameCtrl.GetInstance().OpenPiggyBankUI();
    }

    /// <summary>
    /// Live countdowns for the bubble slots. Each entry's index points into bubbleArr, and its
    /// downtime is the seconds left.
    /// </summary>
    List<GameData.Bubble> bubbleList = new List<GameData.Bubble>();
    /// <summary>
    /// Rebuilds bubbleList from bubble_config. All slots are used while more claims than
    /// bubbleArr.Length remain today; otherwise only the remainder is used. Example: with day_times
    /// 10, used_times 8 and three bubbles, two slots get the waits list[8] and list[9]. If
    /// used_times has already reached day_times, nothing is added.
    /// </summary>
    private void SetBubble(object obj = null)
    {
        int showLength = 0;
        bubbleList.Clear();
        if (gameData.gameConfig.bubble_config.day_times > gameData.gameConfig.bubble_config.used_times + bubbleArr.Length)
        {
            showLength = bubbleArr.Length;
        }
        else
        {
            showLength = gameData.gameConfig.bubble_config.day_times - gameData.gameConfig.bubble_config.used_times;
        }
        for (int i = 0; i < showLength; i++)
        {
            if (gameData.gameConfig.bubble_config.used_times >= gameData.gameConfig.bubble_config.day_times)
            {
                break;
            }
            GameData.Bubble bubble = new GameData.Bubble();
            bubble.index = i;
            bubble.downtime = gameData.gameConfig.bubble_config.list[gameData.gameConfig.bubble_config.used_times + i];
            bubbleList.Add(bubble);
        }
        // The refresh is repeated every second; each reset event rebuilds the list and restarts it.
        CancelInvoke("RefreshBubbleTime");
        InvokeRepeating("RefreshBubbleTime", 0f, 1f);
    }

    /// <summary>
    /// 设置气泡倒计时
    /// </summary>
    /// <param name="obj"></param>
    public void SetBubbleTime(RandomRewardBtn obj)
    {
        // Called with the bubble that was tapped. While day_times is at least used_times plus the
        // bubble count, that slot's entry is kept and given a new wait from the config list.
        // Otherwise the entry is dropped and GameMain hides the finger.
        for (int i = 0; i < bubbleArr.Length; i++)
        {
            if (obj == bubbleArr[i])
            {
                if (gameData.gameConfig.bubble_config.day_times >= gameData.gameConfig.bubble_config.used_times + bubbleArr.Length)
                {
                    bubbleList.Find(b => b.index == i).downtime = gameData.gameConfig.bubble_config.list[gameData.gameConfig.bubble_config.used_times + 2];
                }
                else
                {
                    bubbleList.Remove(bubbleList.Find(b => b.index == i));
                    GameMain.GetInstance().FingerShowOrHide(false);
                }
            }
        }
    }

    private void RefreshBubbleTime()
    {
        
        // Each second, unless every bubble is already shown, every listed wait drops by one. Any
        // slot at zero or below is activated, but only when isApprove is false. A bubble that is
        // already shown keeps counting below zero while others are still hidden.
        if (!IsAllShowBubble() && gameData.gameConfig.bubble_config.day_times >= gameData.gameConfig.bubble_config.used_times)
        {
            for (var i = 0; i < bubbleList.Count; i++)
            {
                bubbleList[i].downtime -= 1;
                if(bubbleList[i].downtime <= 0 && !GameMain.GetInstance().isApprove)
                {
                    bubbleArr[bubbleList[i].index].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// 点击外循环播放动画
    /// </summary>
    private void BubblePlayAnimation()
    {
        // The empty check matters because Random.Range(0, 0) returns 0, and indexing an empty
        // array would throw.
        LeanTween.delayedCall(2.5f, () => {
            if (bubbleArr.Length != 0)
            {
                // A random bubble sways every 2.5 seconds; the int Range excludes its upper bound,
                // so any slot may be chosen.
                Constant.StartSwayAnimation(bubbleArr[UnityEngine.Random.Range(0, bubbleArr.Length)].gameObject);
            }
        }).setRepeat(-1);

    }

    /// <summary>
    /// 获取需要显示红包
    /// </summary>
    /// <returns></returns>
    public int GetShowBubbleRedPacketIndex()
    {
        // Returns the index of the first active bubble, or bubbleArr.Length when none is active,
        // so callers must treat Length as "none". With three bubbles and only slot 2 active it
        // returns 2; with none active it returns 3.
        int index = bubbleArr.Length;
        for (var i = 0; i < bubbleArr.Length; i++)
        {
            if (bubbleArr[i].gameObject.activeSelf)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// 是否全部显示气泡红包
    /// </summary>
    /// <returns></returns>
    private bool IsAllShowBubble()
    {
        // True only when every bubble object is active. An empty array yields true, which makes
        // RefreshBubbleTime skip all its countdowns.
        bool isAllShow = true;
        for (int i = 0; i < bubbleArr.Length; i++)
        {
            if (!bubbleArr[i].gameObject.activeSelf)
            {
                isAllShow = false;
                break;
            }
        }
        return isAllShow;
    }
}
