/*
 * Runs the main egg-farm screen. Awake caches the canvas and managers and subscribes to EventBus
 * events. Start shows a tweened loading bar and posts requests for the game config and the
 * tutorial status, using the user info from MySentManager. The responses fill gameData, and
 * RefreshGameData then shows either the egg grid or the lay-acceleration view, finishes the
 * loading bar and restarts two timers: a one-second countdown to a pointing-hand hint and a
 * 30-second wait before the red-packet popup. Other classes reach this object through the static
 * instance set in Awake, and OnDestroy removes each listener that Awake and Start added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using static Constant;
using System.Linq;
using System;
using static GameData;
using System.Security.Cryptography;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using Spine.Unity;
using UnityEngine.Events;
using UnityEngine.Networking;

public class GameMain : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so GetInstance returns the most recently awakened GameMain.
    /// </summary>
    static GameMain instance;

    private Camera mainCamera;

    [HideInInspector]
    public Canvas mainCanvas;
    [HideInInspector]
    public GameObject gameMenu;
    public Text redPacketText;
    public RectTransform[] lines;
    public Egg[] eggArray;
    public GameObject eggArrObj;
    public Slider energySlider;
    public Text layProgressText;
    public GameObject accelerateLayEggObj;
    public GameObject hand;
    public GameObject guideHand;
    public Transform energyTrans;
    public GameObject chickenText;
    public GameObject effectsPool;
    public int eggCount;

    [HideInInspector]
    private List<Egg> ripeEggList = new List<Egg> { };

    [HideInInspector]
    public bool isSelfHome = true;

    MySentManager SentManager;
    // 加入时的监听，OnDestroy 时移除同一个
    Action<object> onRefreshAllUI, onWXLoginSuccess;

    /// <summary>
    /// Holds playerInfo, gameConfig, guideInfo and config, each filled by a response callback
    /// below; config is replaced as a whole on every egg response.
    /// </summary>
    GameData gameData = new GameData();
    /// <summary>
    /// Appended to by ParseItemJson and never cleared here.
    /// </summary>
    List<TaskInfo> itemList = new List<TaskInfo>();

    /// <summary>
    /// X positions for the divider lines. GetLineArr maps grid 2 to line1 up to grid 7 to line6, so
    /// grid n gives n - 1 positions.
    /// </summary>
    float[] line1 = { -5.1f };
    float[] line2 = { -91.6f, 77.8f };
    float[] line3 = { -131.0f, -5.1f, 121.5f };
    float[] line4 = { -158.0f, -56.0f, 47.0f, 148.0f };
    float[] line5 = { -173.0f, -91.0f, -5.1f, 79.4f, 164.0f };
    float[] line6 = { -184.8f, -114.9f, -42.4f, 31.7f, 104.0f, 174.6f };

    [HideInInspector]
    public bool isCompleteNoviceGuide = false;
    [HideInInspector]
    public bool isApprove = false;
    [HideInInspector]
    public int laytime = 0;

    int refreshUINum = 0;
    [HideInInspector]
    public bool isLogin = true;
    [HideInInspector]
    public bool isGuideCallWith = false;

    public string Version { get; internal set; }
    public GameObject accelerateVideoGuideBtn;
    public GameObject multipleGetRewardGuideBtn;
    public GameObject redPacketSureGuideBtn;

    public GameObject randomStealEggBtns;
    public GameObject btnCash;
    public bool isSafeUser = false;
    public Animator animator;

    /// <summary>
    /// Set from grateful_config.interval when the game config loads, and curRedPacketValue is reset
    /// to 0 at the same time.
    /// </summary>
    public int redPacketValue = 0;

    public int curRedPacketValue = 0;
    public SkeletonAnimation skeletonAnimation;

    /// <summary>
    /// 通知奖励的左右跑动状态
    /// </summary>
    public bool notiveIsPlay = false;

    /// <summary>
    /// Seconds to wait before ShowRedPacket; SetWindFallTimeInterval sets it to 30.
    /// </summary>
    private int windFallTimeInterval;

    [HideInInspector]
    public bool isClickVideo = false;

    /// <summary>
    /// Set by SetDownTime, then lowered by one each second by DownTime once StartDownTime runs.
    /// </summary>
    [HideInInspector]
    public int downTime = 0;
    public GameObject chick;
    public Transform chickParent;

    /// <summary>
    /// Seconds left before the hand hint appears. TimeDown lowers it, and RefreshNoticePlay(false)
    /// puts it back to 5.
    /// </summary>
    private int noticeTime = 5;

    public GameData GetGameData()
    {
        return gameData;
    }

    public static GameMain GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        // Logging stays on only in development builds, so the many Debug.Log calls cost nothing in
        // release.
        if (Debug.isDebugBuild)
        {
            Debug.unityLogger.logEnabled = true;
        }
        else
        {
            Debug.unityLogger.logEnabled = false;
        }
        // instance is assigned before GameCtrl.Init runs and the managers are created, so any of
        // them that call GameMain.GetInstance during setup get this object.
        instance = this;
        mainCamera = Camera.main;
        mainCanvas = GameObject.Find("MainCanvas").GetComponent<Canvas>();
        gameMenu = mainCanvas.transform.Find("MainUIGroup/GameMenu").gameObject;
        isApprove = false;
        isLogin = true;
        GetComponent<GameCtrl>().Init();
        AccelerateManager.GetInstance();
        CashDataManager.GetInstance();
        TDManager.GetInstance();
        SentManager = GameObject.Find("MySentManager").GetComponent<MySentManager>();
        SentManager.Init();
        GameCtrl.GetInstance().mainUI.SetActive(true);
        GameCtrl.GetInstance().stealUI.SetActive(false);
        EventBus.GetInstance().AddListener(EventDef.LOAD_TASK_DATA_SUCCESS, OnLoadTaskDataSuccess);
        // The handler ignores its payload and calls RefreshAllUI with no data and no delay.
        EventBus.GetInstance().AddListener(EventDef.REFRESH_ALL_UI, onRefreshAllUI = (object p) => { GetInstance().RefreshAllUI(); });
        EventBus.GetInstance().AddListener("--refresh-lay-egg-state--", RefreshLayEggState);
        EventBus.GetInstance().AddListener("--reset-redpacket-time--", SetWindFallTimeInterval);
        // The payload of this event reaches RefreshNoticePlay and is read there with
        // Convert.ToBoolean.
        EventBus.GetInstance().AddListener("--notice-is-play--", RefreshNoticePlay);
    }

    /// <summary>
    /// When the remaining time is zero or less, 100% is shown directly without dividing. Otherwise
    /// the text is one minus the remaining fraction of egg_grow_time, times 100, rounded to a whole
    /// number by the {0:0} format.
    /// </summary>
    public void RefreshLayProgress()
    {
        if (gameData.config.egg_now_grow_time <= 0)
        {
            layProgressText.text = 100 + "%";
        }
        else
        {
            layProgressText.text = string.Format("{0:0}", (1 - (gameData.config.egg_now_grow_time / gameData.config.egg_grow_time)) * 100) + "%";
        }
    }

    /// <summary>
    /// Handles "--refresh-lay-egg-state--", which HideLoadingUI emits. It shows the egg grid once
    /// an egg has been laid and the acceleration view before that.
    /// </summary>
    private void RefreshLayEggState(object obj)
    {
        if (gameData.config.is_layed)
        {
            accelerateLayEggObj.SetActive(false);
            eggArrObj.SetActive(true);
        }
        else
        {
            accelerateLayEggObj.SetActive(true);
            eggArrObj.SetActive(false);
        }

    }

    void Start()
    {
        ///加载进入界面出现时的进度条
        GameCtrl.GetInstance().OpenLoadingUI();
        // The bar fills over five seconds only as a placeholder. SetAndroidConfig later cancels
        // this tween and finishes the bar from wherever it has reached.
        LeanTween.value(GameCtrl.GetInstance().loadingUI, 0f, 1f, 5f).setOnUpdate((float val) => {
            GameCtrl.GetInstance().SetLoadingProgress(val);
        });

        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        ShowOrHideChickenText(true);
        HelpUI.GetInstance();
        // Sends the config and tutorial requests right away with the user info MySentManager
        // already holds.
        OnCallBackVisitSuccess(MySentManager.GetInstance().GetUserInfo());
        //游戏是否是玩客关系信息：首次默认为玩客，登录成功后保持 0
        PlayerPrefs.SetInt("isTrial", PlayerPrefs.GetInt("isTrial", 1));
        // After a WX login, isTrial becomes 0, the WX loading UI closes if it is open, and the
        // scene reloads so the game starts again as the logged-in user.
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, onWXLoginSuccess = (object p) => {
            PlayerPrefs.SetInt("isTrial", 0);
            if (GameCtrl.GetInstance().wXLoadingUI.gameObject.activeSelf)
            {
                GameCtrl.GetInstance().CloseWXLoadingUI();
            }
            ReloadGame();
        });
        // A player who logged in earlier either has their WX info broadcast or, if the session is
        // not logged in, sees the WX loading UI, which the handler above closes.
        if (PlayerPrefs.GetInt("isTrial", 1) == 0)
        {
            if (MySentManager.GetInstance().IsLogin())
            {
                JSONObject wXUserInfo = MySentManager.GetInstance().GetUserInfo();
                EventBus.GetInstance().Emit(EventDef.UPDATE_USER_WX_INFO, wXUserInfo);
            }
            else
            {
                GameCtrl.GetInstance().OpenWXLoadingUI();
            }
        }
        // A second AudioCtrl is not created when an object tagged AudioCtrl already exists.
        if (GameObject.FindGameObjectWithTag("AudioCtrl") == null)
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/Audio/AudioCtrl"));
        }
        // Ten chicks are pooled, five are shown, and the endless egg-sway loop starts.
        preLoadChick();
        GetChick(5);
        ShowEggSwayAnima();
    }

    /// <summary>
    /// Each element of the JSON list becomes a TaskInfo with its name, its reward.pay_ticket and
    /// state 0. Calling this twice adds every entry twice.
    /// </summary>
    public void ParseItemJson(string itemsJson)
    {
        JSONObject jo = new JSONObject(itemsJson);
        foreach (JSONObject value in jo.list)
        {
            TaskInfo taskInfo = new TaskInfo();
            taskInfo.taskTitle = value["name"].ToString();
            taskInfo.reward = value["reward"]["pay_ticket"].ToInt();
            taskInfo.taskState = 0;
            itemList.Add(taskInfo);
        }
    }

    #region  ----------------------请求json数据--------------------
    /// <summary>
    /// 访问游戏接口回调
    /// </summary>
    /// <param name="obj"></param>
    private void OnCallBackVisitSuccess(JSONObject obj)
    {
        // uid and token are saved to PlayerPrefs and sent in the same body to both requests below,
        // which run in parallel. A config failure only shows a toast, while a tutorial-status
        // failure also reloads the scene.
        gameData.playerInfo = JsonUtility.FromJson<GameData.PlayerInfo>(obj.ToString());
        PlayerPrefs.SetString("uid", GetGameData().playerInfo.uid);
        PlayerPrefs.SetString("token", GetGameData().playerInfo.token);
        JSONObject joTemp = new JSONObject();
        joTemp.AddField("token", GetGameData().playerInfo.token);
        joTemp.AddField("uid", GetGameData().playerInfo.uid);
        MySentManager.GetInstance().PostRequest("game/relateconfig", joTemp, LoadEggsConfigSuccessCallBack, (string error) => {
            GameCtrl.GetInstance().OpenToastUI("网络不好，请重新进入", "");
        });

        MySentManager.GetInstance().PostRequest("user/tutorial/status", joTemp, LoadGuideConfigSuccess, (string error) => {
            GameCtrl.GetInstance().OpenToastUI("网络不好，请重新进入", "");
            ReloadGame();
        });
        FriendManager.GetInstance();
    }

    /// <summary>
    /// Emitting "--reset-redpacket-time--" schedules the red packet only if the tutorial response
    /// has already set isCompleteNoviceGuide. Otherwise the timer starts later, when
    /// RefreshGameData calls SetWindFallTimeInterval.
    /// </summary>
    private void LoadEggsConfigSuccessCallBack(JSONObject obj)
    {
        if (obj.HasField("code") && obj["code"].ToInt() == 0)
        {
            gameData.gameConfig = JsonUtility.FromJson<GameData.GameConfig>(obj["data"].ToString());
            redPacketValue = gameData.gameConfig.grateful_config.interval;
            curRedPacketValue = 0;
            GameCtrl.GetInstance().mainUI.GetComponent<MainUI>().ShowOrHideReceiveBtn();
            EventBus.GetInstance().Emit("--reset-redpacket-time--", null);
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("网络不好，请重新进入", "");
            ReloadGame();
        }
    }

    /// <summary>
    /// A finished tutorial fetches live eggs from the server. Otherwise help step 1 starts and
    /// config comes from the bundled Data/eggData1 resource, so the screen loads without the egg
    /// request.
    /// </summary>
    private void LoadGuideConfigSuccess(JSONObject obj)
    {
        if (obj.HasField("code") && obj["code"].ToInt() == 0)
        {
            gameData.guideInfo = JsonUtility.FromJson<GameData.GuideInfo>(obj["data"].ToString());
            isCompleteNoviceGuide = GetGameData().guideInfo.is_tutorial;
            if (isCompleteNoviceGuide)
            {
                SentEggInfo();
            }
            else
            {
                HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep1);
                accelerateLayEggObj.SetActive(true);
                eggArrObj.SetActive(false);
                JSONObject jsonObject = new JSONObject(Resources.Load<TextAsset>("Data/eggData1").text);
                gameData.config = JsonUtility.FromJson<GameData.Config>(jsonObject["data"].ToString());
                LoadClientConfig();
                RefreshGameData();
            }
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("网络不好，请重新进入", "");
            ReloadGame();
        }

    }

    /// <summary>
    /// The optional action runs only after a response arrives and has been processed. While
    /// requests keep failing, the retry loop keeps the action waiting.
    /// </summary>
    public void SentEggInfo(Action action = null)
    {
        JSONObject joTemp = new JSONObject();
        joTemp.AddField("token", GetGameData().playerInfo.token);
        joTemp.AddField("uid", GetGameData().playerInfo.uid);
        joTemp.AddField("ip", "192.168.1.1");
        // A failed request retries after two seconds, as OpenToast does, with the same callback.
        MySentManager.GetInstance().PostRequest("game/egg", joTemp, (JSONObject jo) => CallBackMature(jo, action), (string error) => {
            LeanTween.delayedCall(gameObject, 2, () => { SentEggInfo(action); });
        });
    }

    public void CallBackMature(JSONObject jo, Action action)
    {
        // The action runs after this call returns, whichever branch LoadEggsDataSuccessCallBack
        // took.
        LoadEggsDataSuccessCallBack(jo);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 接口请求成功的回调
    /// </summary>
    /// <param name="jo"></param>
    private void LoadEggsDataSuccessCallBack(JSONObject jo)
    {
        Debug.Log("----------------- LoadEggsDataSuccessCallBack " + jo);
        // Three response shapes are accepted: code 0 with data, a non-zero code that may still
        // carry data, and a payload with a "game" field and no code. A response with none of these
        // changes nothing.
        if (jo.HasField("code"))
        {
            int code = jo["code"].ToInt();
            if (code == 0)
            {
                gameData.config = JsonUtility.FromJson<GameData.Config>(jo["data"].ToString());
                isGuideCallWith = gameData.config.is_pay_guide;
                if (isLogin)
                {
                    // The red-packet counter is only written from this response during the login
                    // pass.
                    redPacketText.text = gameData.config.total_packet.ToString();
                }
                RefreshGameData();
            }
            else {
                // With a non-zero code the data is still parsed when possible. If parsing throws,
                // the egg request is sent again without an action.
                try
                {
                    gameData.config = JsonUtility.FromJson<GameData.Config>(jo["data"].ToString()); 
                    RefreshGameData();
                }
                catch (Exception e)
                {
                    SentEggInfo();
                }
            }
        }
        else
        {
            if (jo.HasField("game"))
            {
                gameData.config = JsonUtility.FromJson<GameData.Config>(jo["game"].ToString());
                RefreshGameData();
            }
        }
    }

    /// <summary>
    /// On failure, OpenToast retries this request after two seconds, so repeated failures keep it
    /// retrying.
    /// </summary>
    public void SentUserPacket()
    {
        JSONObject joTemp = new JSONObject();
        joTemp.AddField("token", GetGameData().playerInfo.token);
        joTemp.AddField("uid", GetGameData().playerInfo.uid);
        MySentManager.GetInstance().PostRequest("user/packet", joTemp, SentUserPacketSuccess, error => {
            GameMain.GetInstance().OpenToast();
        });
    }

    private void SentUserPacketSuccess(JSONObject obj)
    {
        if (obj != null)
        {
            // The packet total is read from data.packet and stored back into config, so
            // GuideWithDrawBtn sees the new total.
            GetGameData().config.total_packet = obj["data"]["packet"].ToInt();
            redPacketText.text = GetGameData().config.total_packet.ToString();
        }
        else
        {
            GameMain.GetInstance().OpenToast();
        }
    }

    /// <summary>
    /// Every config refresh reruns the shared tail below. It repositions the main UI, rechecks the
    /// withdraw guide, reruns the loading-bar finish, and restarts both the hint countdown and the
    /// 30-second red-packet wait.
    /// </summary>
    private void RefreshGameData()
    {
        if (gameData.config.is_layed)
        {
            eggArrObj.SetActive(true);
            accelerateLayEggObj.SetActive(false);
            RefreshEggs(gameData.config.eggs);
        }
        else
        {
            eggArrObj.SetActive(false);
            accelerateLayEggObj.SetActive(true);
            // Before an egg has been laid, the acceleration view is built from config. The reward
            // popup is set up here only when isLogin is false; HideLoadingUI handles the login
            // case.
            GameCtrl.GetInstance().accelerateUI.Init(gameData.config, isLogin);
            if (!isLogin)
            {
                AccelerateManager.GetInstance().InitPopupReward(false);
            }
        }

        GameCtrl.GetInstance().mainUI.GetComponent<MainUI>().SetHighAndOnlinePos();
        GuideWithDrawBtn();
        LoadClientConfig();
        RefreshNoticePlay(false);
        SetWindFallTimeInterval();
    }

    public void GuideShowEgg()
    {
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationName = "animation2";
        }

        // Invoke finds the method by its string name, so renaming GuideChangeChickenState would
        // silently stop this step.
        Invoke("GuideChangeChickenState", 1f);
    }

    private void GuideChangeChickenState()
    {
        eggArrObj.SetActive(true);
        accelerateLayEggObj.SetActive(false);
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationName = "animation";
        }

        // Marking the egg as laid locally makes RefreshGameData take the egg-grid branch before
        // help step 3 starts.
        gameData.config.is_layed = true;
        RefreshGameData();
        HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep3);
    }

    public void ReloadGame()
    {
        // DataManager is cleared before the scene loads; OnDestroy on this object then removes its
        // listeners.
        DataManager.Clear();
        SceneManager.LoadScene("OneScene");
    }
    #endregion

    public void ChangeChickenState()
    {
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationName = "animation2";
        }

        // This delayed call is not bound to gameObject, so the LeanTween.cancel(gameObject) calls
        // in RefreshAllUI and OpenToast do not stop it. The null check guards against a destroyed
        // skeleton.
        LeanTween.delayedCall(1f, () =>
        {
            if (skeletonAnimation != null)
            {
                skeletonAnimation.AnimationName = "animation";
            }
        });
    }

    #region 蛋入袋动画
    private void ShowEggSwayAnima()
    {
        // This repeat is also not bound to gameObject, so cancelling this object's tweens leaves
        // it running.
        LeanTween.delayedCall(5.0f, () =>
        {
            if (ripeEggList.Count > 0)
            {
                // Random.Range with ints excludes the upper bound, so any ripe egg may be picked.
                // The delayed call repeats every five seconds forever.
                Constant.StartSwayAnimation(ripeEggList[UnityEngine.Random.Range(0, ripeEggList.Count)].effect1);
            }
        }).setRepeat(-1);
    }
    #endregion

    /// <summary>
    /// 移除对应的成熟的蛋体
    /// </summary>
    /// <param name="tempEgg"></param>
    public void RemoveRipeEggList(Egg tempEgg)
    {
        // Cancelling effect1's tweens stops a sway in progress before the egg leaves the list.
        // Removing an egg that is not in the list does nothing.
        if (tempEgg.effect1 != null)
        {
            LeanTween.cancel(tempEgg.effect1);
        }
        ripeEggList.Remove(tempEgg);
    }

    /// <summary>
    /// 添加对应的成熟的蛋体
    /// </summary>
    /// <param name="tempEgg"></param>
    public void AddRipeEggList(Egg tempEgg)
    {
        // There is no duplicate check. An egg added twice is twice as likely to be picked for the
        // sway.
        ripeEggList.Add(tempEgg);
    }

    private void OnLoadTaskDataSuccess(object obj)
    {
    }

    /// <summary>
    /// Cancelling every tween bound to gameObject also drops pending SentEggInfo retries and
    /// OpenToast's delayed refresh, and a second call replaces a first one still waiting. After
    /// dTime seconds, any given egg data is applied, the refresh events fire, and new eggs are
    /// fetched once every slot is empty.
    /// </summary>
    public void RefreshAllUI(JSONObject treeDataJo = null, float dTime = 0)
    {
        LeanTween.cancel(gameObject);
        LeanTween.delayedCall(gameObject, dTime, () =>
        {
            if (treeDataJo != null)
            {
                LoadEggsDataSuccessCallBack(treeDataJo);
            }
            EventBus.GetInstance().Emit(EventDef.REFRESH_CASH_DATA, null);
            EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA, null);
            EventBus.GetInstance().Emit(EventDef.REFRESH_TURNTABLE_DATA, null);
            if (isAllSpace()) SentEggInfo();
        });
    }

   /// <summary>
   /// An empty egg list counts as all space, so it also triggers a new egg request.
   /// </summary>
   public bool isAllSpace()
    {
        bool isAllSpace = true;
        for (int i = 0; i < gameData.config.eggs.Count; i++)
        {
            if (gameData.config.eggs[i].egg_type != EggType.Space)
            {
                isAllSpace = false;
                break;
            }
        }
        return isAllSpace;
    }

    /// <summary>
    /// Eggs are matched to egg views by index, so eggs must have at least eggArray.Length entries.
    /// </summary>
    public void RefreshEggs(List<GameData.EggItem> eggs)
    {
        
        for (int i = 0; i < eggArray.Length; i++)
        {
            eggArray[i].InitData(eggs[i]);
        }
    }

    public void PlayCoinNumTextJumpAnimation(int addNum, System.Action onComplete=null)
    {
        // The current counter text is parsed as the starting value, so it must hold a plain
        // integer.
        NumTextJumpAnimation(redPacketText, int.Parse(redPacketText.text), addNum, onComplete);
    }

    /// <summary>
    /// The count tweens from lastNum to lastNum + addNum over one second, while the text bounces
    /// once per unit added, up to 10 times. For example, adding 25 gives 10 bounces of 0.1 s each,
    /// and adding 3 gives 3 bounces of about 0.33 s each.
    /// </summary>
    public void NumTextJumpAnimation(Text tempText, decimal lastNum, decimal addNum, System.Action onComplete = null)
    {
        decimal targetNum = addNum + lastNum;
        int animationCount = (int)addNum;
        if(animationCount > 10)
        {
            animationCount = 10;
        }

        float totalAnimtionTime = 1;

        string unitStr = "";

        AudioCtrl.GetInstance().PlaySellAppleAudio();
        // Stops an earlier count and bounce on the same text so two animations do not fight over
        // it.
        LeanTween.cancel(tempText.gameObject);
        LeanTween.value(tempText.gameObject, (f) =>
        {
            tempText.text = ((int)f).ToString() + unitStr;
            // The withdraw guide is checked again on every frame of the count.
            GuideWithDrawBtn();
        }, (float)lastNum, (float)targetNum, totalAnimtionTime)
            .setOnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });

        Vector3 tempV = tempText.transform.localPosition;
        // The bounce always starts from y = 0 and ends back at y = 0, whatever the text's earlier
        // height was.
        tempV.y = 0;
        tempText.gameObject.LeanMoveLocalY(tempV.y + 8, totalAnimtionTime / animationCount)
            .setRepeat(animationCount)
            .setOnComplete(()=> {
                tempText.transform.localPosition = tempV;
            });
    }

    /// <summary>
    /// 设置能量条
    /// </summary>
    /// <param name="value"></param>
    public void SetSliderValue(float value)
    {
        energySlider.value = value;
    }

    public void EnergySliderRun(float addValue, float animaTime)
    {
        // animaTime 为 0 时立即加上
        if (animaTime == 0)
        {
            energySlider.value += addValue;
            return;
        }
        // The tween starts from the slider's current value; Unity's Slider clamps every value to
        // its min and max.
        LeanTween.value(energySlider.gameObject, (v) => { energySlider.value = v; }, energySlider.value, energySlider.value + addValue, animaTime);
    }

    /// <summary>
    /// Passes straight through ClientConfigCallback to SetAndroidConfig. The jo parameters along
    /// this path are not read.
    /// </summary>
    private void LoadClientConfig()
    {
        ClientConfigCallback();
    }

    public void ClientConfigCallback(JSONObject jo = null)
    {
        SetAndroidConfig();
    }

    public void SetAndroidConfig(JSONObject jo = null)
    {
        // Replaces the five-second placeholder tween from Start and fills the bar from its current
        // progress to full in 0.4 s. Because RefreshGameData comes here on every refresh,
        // HideLoadingUI and its popup checks run after each config update.
        LeanTween.cancel(GameCtrl.GetInstance().loadingUI);
        LeanTween.value(GameCtrl.GetInstance().loadingUI, GameCtrl.GetInstance().GetLoadingProgress(), 1f, 0.4f).setOnUpdate((float val) =>
        {
            GameCtrl.GetInstance().SetLoadingProgress(val);
        }).setOnComplete(() =>
        {
            GameCtrl.GetInstance().mainUI.GetComponent<MainUI>().SetActiveObjByApprove();

            HideLoadingUI();
        });
    }

    private void HideLoadingUI()
    {
        GameCtrl.GetInstance().CloseLoadingUI();
        // The new-player reward opens only when the tutorial is done, this is the login pass,
        // login_reward is false and is_new_user equals 2.
        if (isCompleteNoviceGuide && isLogin)
        {
            AccelerateManager.GetInstance().InitPopupReward(isLogin);
            if (!gameData.gameConfig.login_config.login_reward && gameData.config.is_new_user == 2)
            {
                GameCtrl.GetInstance().OpenRedPacketUI((int)RedPacketType.NewPlayerRewards);
            }
        }
        EventBus.GetInstance().Emit("--refresh-lay-egg-state--", null);
        EventBus.GetInstance().Emit("--refresh-money-count--", null);
        GameCtrl.GetInstance().accelerateUI.GetComponent<AccelerateUI>().ShowAccGuideBtn(isCompleteNoviceGuide);
    }

    /// <summary>
    /// Any grid outside 2 to 7 returns null. For example, grid 4 returns line3, which holds three
    /// positions.
    /// </summary>
    private float[] GetLineArr(int grid)
    {
        float[] lineArr = null;
        switch (grid)
        {
            case 2:
                lineArr = line1;
                break;
            case 3:
                lineArr = line2;
                break;
            case 4:
                lineArr = line3;
                break;
            case 5:
                lineArr = line4;
                break;
            case 6:
                lineArr = line5;
                break;
            case 7:
                lineArr = line6;
                break;
            default:
                break;
        }

        return lineArr;
    }

    public void SetLinePos()
    {
        //限定2 ，3，4，5，6
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].gameObject.SetActive(false);
        }
        // Grid is fixed at 3, which selects line2: two lines at x -91.6 and 77.8, both at y 2.2.
        // All other entries in lines stay hidden.
        int grid = 3;
        float[] lineArr = GetLineArr(grid);

        for (int i = 0; i < lineArr.Length; i++)
        {
            lines[i].gameObject.SetActive(true);
            lines[i].anchoredPosition = new Vector2(lineArr[i], 2.2f);
        }
    }

    /// <summary>
    /// 刷新是否播放提示动画
    /// </summary>
    /// <param name="obj"></param>
    public void RefreshNoticePlay(object obj)
    {
        if (isCompleteNoviceGuide)
        {
            if (!Convert.ToBoolean(obj))
            {
                if (GameCtrl.GetInstance().currentMenuStatus == 0 && GameCtrl.GetInstance().mainUI.activeSelf)
                {
                    noticeTime = 5;
                }

                if (isSelfHome)
                {
                    FingerShowOrHide(false);
                }
            }

            if (IsInvoking("TimeDown"))
            {
                CancelInvoke("TimeDown");
            }
            InvokeRepeating("TimeDown", 1, 1);
        }
    }

    private void TimeDown()
    {
        // GetIndex returns -1 when no egg is ripe, so the countdown pauses.
        if (GetIndex() == -1) return;
        // The hint fires only on the tick that reaches exactly zero. With noticeTime 5 that is the
        // fifth second; after that the value keeps falling and nothing fires again until a reset.
        noticeTime--;
        notiveIsPlay = false;
        if (noticeTime == 0)
        {
            NoticeFinger();
        }
    }

    private void NoticeFinger()
    {
        // The hint shows only on the main menu with mainUI active. It points at a ripe egg once an
        // egg has been laid, and at a red-packet bubble before that.
        if (GameCtrl.GetInstance().currentMenuStatus == 0 && GameCtrl.GetInstance().mainUI.activeSelf && gameData.config != null)
        {
            if (gameData.config.is_layed)
            {
                int index = GetIndex();
                // The pos returned by GetIndex is used directly as an index into eggArray.
                hand.transform.position = eggArray[index].transform.position;
                FingerShowOrHide(true);
                PlayFingerAnimation();
            }
            else
            {
                LayShowFinger();
            }
        }
    }

    public void StealShowFinger()
    {
        hand.transform.position = randomStealEggBtns.transform.position;
        FingerShowOrHide(true);
        PlayFingerAnimation();
    }

    private void LayShowFinger()
    {
        MainUI mainUI = GameCtrl.GetInstance().mainUI.GetComponent<MainUI>();
        int index = mainUI.GetShowBubbleRedPacketIndex();
        // An index equal to bubbleArr.Length means there is no bubble to point at, so the
        // five-second countdown restarts instead.
        if (mainUI.bubbleArr.Length != index)
        {
            hand.transform.position = mainUI.bubbleArr[index].transform.position;
            FingerShowOrHide(true);
            PlayFingerAnimation();
        }
        else
        {
            RefreshNoticePlay(false);
        }
    }

    /// <summary>
    /// 提供可显示源点
    /// </summary>
    private int GetIndex()
    {
        int index = -1;

        // Only Peach1 and Peach2 eggs count as ripe. The pos of one of them, picked at random, is
        // returned, or -1 when there are none.
        List<GameData.EggItem> eggs = new List<GameData.EggItem>();

        for (int i = 0; i < gameData.config.eggs.Count; i++)
        {
            if (gameData.config.eggs[i].egg_type == GameData.EggType.Peach1 ||
                gameData.config.eggs[i].egg_type == GameData.EggType.Peach2)
            {
                eggs.Add(gameData.config.eggs[i]);
            }
        }

        if (eggs.Count != 0)
        {
            index = eggs[UnityEngine.Random.Range(0, eggs.Count)].pos;
        }

        return index;
    }

    public void FingerShowOrHide(bool isShow)
    {
        if (isShow)
        {
            LeanTween.scale(hand, Vector3.one, 0.2f);
        }
        else
        {
            // After the 0.2 s shrink, all tweens on the hand are cancelled, which ends the pulse
            // loop, and its scale is forced to zero.
            LeanTween.scale(hand, Vector3.zero, 0.2f);
            LeanTween.delayedCall(0.2f, () =>
            {
                if (hand != null)
                {
                    LeanTween.cancel(hand);
                    hand.transform.localScale = Vector3.zero;
                }
            });
        }
    }

    private void PlayFingerAnimation()
    {
        // Cancelling first keeps a second call from starting a parallel pulse. The hand grows to
        // 1.2 over one second and returns to 1 over one second, repeating until its tweens are
        // cancelled.
        LeanTween.cancel(hand);
        LeanTween.scale(hand, Vector3.one * 1.2f, 1f).setOnComplete(() =>
        {
            LeanTween.scale(hand, Vector3.one, 1f).setOnComplete(() =>
            {
                PlayFingerAnimation();
            });
        });
    }

    public void SetWindFallTimeInterval(object obj = null)
    {
        // Applies only after the tutorial when isApprove is false. A pending popup is cancelled
        // first, so each call pushes the red packet back a full 30 seconds.
        if (isCompleteNoviceGuide && !isApprove)
        {
            windFallTimeInterval = 30;
            if (IsInvoking("ShowRedPacket"))
            {
                CancelInvoke("ShowRedPacket");
            }

            Invoke("ShowRedPacket", windFallTimeInterval);
        }
    }

    private void ShowRedPacket()
    {
        // If another panel is open, the popup waits another 30 seconds instead of stacking on top
        // of it.
        if (isCanShow())
        {
            GameCtrl.GetInstance().OpenRedPacketUI((int)RedPacketType.RedPacketRain);
        }
        else
        {
            SetWindFallTimeInterval();
        }

    }

    /// <summary>
    /// 判断其他弹窗页面是否显示中不可显示，显示中不可弹出
    /// </summary>
    /// <returns></returns>
    private bool isCanShow()
    {
        bool result = true;
        // Any of these panels being active, or a HorseRaceLamp click still playing, blocks the
        // red-packet popup.
        if (GameCtrl.GetInstance().eggCollectUI.activeSelf
            || GameCtrl.GetInstance().luckyTurntableUI.activeSelf
            || GameCtrl.GetInstance().receiveCompleteUI.activeSelf
            || GameCtrl.GetInstance().redPacketUI.gameObject.activeSelf
            || HorseRaceLamp.GetInstance().isOnClickPlaying
            || GameCtrl.GetInstance().friendUI.gameObject.activeSelf
            || GameCtrl.GetInstance().withdrawUI.activeSelf
            || GameCtrl.GetInstance().accelerateTipsUI.gameObject.activeSelf
            || GameCtrl.GetInstance().clockInUI.activeSelf
            || GameCtrl.GetInstance().piggyBankUI.activeSelf
            || GameCtrl.GetInstance().henHouseUI.activeSelf
            || GameCtrl.GetInstance().redpacketGratefulUI.activeSelf
            )
        {
            result = false;
        }

        return result;
    }

    public void ShowOrHideChickenText(bool isShow)
    {
        // The chicken text and the lay view share one visibility, and the egg grid always takes
        // the opposite.
        chickenText.SetActive(isShow);
        eggArrObj.SetActive(!isShow);
        accelerateLayEggObj.SetActive(isShow);
    }

    /// <summary>
    /// Starting at the limit makes the first Escape press show the toast instead of quitting.
    /// </summary>
    private float quitTime = ON_QUIT_TIME;
    private const float ON_QUIT_TIME = 2;
    // Update is called once per frame
    void Update()
    {
        // Frames with more than one touch are skipped completely, including the quitTime
        // increment.
        if (Input.touchCount > 1)
        {
            return;
        }

        quitTime += Time.deltaTime;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A second Escape within two seconds quits. For example, a press at 0 s shows the
            // toast, a press at 1.5 s quits, and a press at 2.5 s would show the toast again.
            if (quitTime < ON_QUIT_TIME)
            {
                Application.Quit();
            }
            else
            {
                quitTime = 0;
                GameCtrl.GetInstance().OpenToastUI("再次点击后退键退出游戏!");
            }
        }
    }

    private void OnDestroy()
    {
        if (IsInvoking("ShowRedPacket"))
        {
            CancelInvoke("ShowRedPacket");
        }
        if (hand != null)
        {
            LeanTween.cancel(hand);
        }
        EventBus.GetInstance().RemoveListener(EventDef.LOAD_TASK_DATA_SUCCESS, OnLoadTaskDataSuccess);
        EventBus.GetInstance().RemoveListener(EventDef.REFRESH_ALL_UI, onRefreshAllUI);
        EventBus.GetInstance().RemoveListener(EventDef.WX_LOGIN_SUCCESS, onWXLoginSuccess);
        EventBus.GetInstance().RemoveListener("--refresh-lay-egg-state--", RefreshLayEggState);
        EventBus.GetInstance().RemoveListener("--reset-redpacket-time--", SetWindFallTimeInterval);
        EventBus.GetInstance().RemoveListener("--notice-is-play--", RefreshNoticePlay);
    }

    public void SetDownTime(int interval)
    {
        downTime = interval;
    }

    public void StartDownTime()
    {
        // The first tick runs at once, so SetDownTime(3) followed by this gives 2, 1 and then 0,
        // at which point the repeat cancels itself. Calling this twice starts two repeats that
        // both lower the same counter.
        InvokeRepeating("DownTime", 0, 1);
    }

    void DownTime()
    {
        downTime--;
        if (downTime <= 0)
        {
            CancelInvoke("DownTime");
        }
    }

    public void GuideWithDrawBtn()
    {
        // The hand appears once the packet total reaches 3000, unless is_pay_guide was set. It is
        // moved under the withdraw button and placed on it.
        if (!isGuideCallWith && GetGameData().config.total_packet >= 3000)
        {
            MainUI ui = GameCtrl.GetInstance().mainUI.GetComponent<MainUI>();
            guideHand.transform.parent = ui.withdrawBtn.transform;
            guideHand.transform.position = ui.withdrawBtn.transform.position;
            guideHand.SetActive(true);
        }
    }

    public void HideGuideHand()
    {
        guideHand.SetActive(false);
    }

    public void GuideWithDrawMain()
    {
        if (!isGuideCallWith && GetGameData().config.total_packet >= 3000)
        {
            // Same threshold as GuideWithDrawBtn, but the hand is placed at the centre of btnCash.
            guideHand.transform.parent = btnCash.transform;
            guideHand.transform.localPosition = Vector3.zero;
            guideHand.SetActive(true);
        }
    }

    private void preLoadChick()
    {
        ObjectPool.instance.Preload(chick, 10, chickParent.transform);
    }

    public void GetChick(int level)
    {
        HideChick();
        for (int i = 0; i < level; i++)
        {
            // Before the new chicks are placed, HideChick returns every existing child to the
            // pool, so the count shown equals level.
            ObjectPool.instance.GetObject(chick, GetChickArea(), new Quaternion(0, 0, 0, 0), chickParent.transform, Space.Self);
        }
    }

    Vector2 GetChickArea()
    {
        // Chicks are placed at a random point with x from -240 to 240 and y from -49 to 49.
        float x = Random.Range(-240f, 240f);
        float y = Random.Range(-49f, 49f);
        return new Vector2(x, y);
    }

    void HideChick()
    {
        for (int i = 0; i < chickParent.transform.childCount; i++)
        {
            GameObject chickGo = chickParent.transform.GetChild(i).gameObject;
            ObjectPool.instance.PutObject(chickGo);
        }
    }

    public void OpenToast()
    {
        GameCtrl.GetInstance().OpenToastUI("网络状况不好,请稍后");
        // Drops any delayed call bound to gameObject, including a pending RefreshAllUI, before
        // scheduling the two-second refresh of cash, friend and steal data, the packet and the
        // eggs.
        LeanTween.cancel(gameObject);
        LeanTween.delayedCall(gameObject, 2, () => {
            EventBus.GetInstance().Emit(EventDef.REFRESH_CASH_DATA);
            EventBus.GetInstance().Emit(EventDef.REFRESH_FRIEND_DATA);
            EventBus.GetInstance().Emit(EventDef.REFRESH_STEALEGG_DATA);
            SentUserPacket();
            SentEggInfo();
        });
    }

   public void ChangeAnim()
    {
        animator.Play("duck1");
    }

    public struct RedPacket
    {
        public int next_stage;
        public int type;
        public int reward_count;
        public int reward_times;
    }
}
