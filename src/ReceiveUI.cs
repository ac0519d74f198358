/*
 * Reward claim panel driven by a server JSON object. Init reads the reward name, amount, ad reward
 * type, rate and position into a UIParams, fills the amount text and picks one of three button
 * setups. Each setup stores an _enableHandler that OnEnable runs to reveal or enable buttons after
 * a delay. Claims go through DoReceive, either directly or after an ad video succeeds. OnDisable
 * cancels pending invokes and clears the params, the handler and all button listeners, so the
 * delayed reveals happen only when Init runs before the panel is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 领取界面
/// </summary>
public class ReceiveUI : MonoBehaviour
{
    public GameObject objReceiveInfo;
    public Image imgReceiveIcon;
    public Text textReceiveNum;
    public Text textTimes;

    public Button btnReceiveAd;

    public Image singleRate;

    public GameObject multiRate;
    public Image imgRate;
    public Button btnReceiveFree;

    public Button btnClose;

    public Sprite[] spRates;

    private Action _enableHandler;
    private UIParams _uiParams;

    public void Init(JSONObject jo, string uiType)
    {
        Debug.Log("ReceiveUI------------------Init");
        // The reward name is the first key of the reward object, for example "coin" from {"coin":
        // 200}, and it also indexes the amount. An unknown name throws.
        string rewardName = this.GetRewardName(jo["reward"]);
        _uiParams = new UIParams();
        _uiParams.adRewardType = jo["ad"]["reward_type"].ToInt();
        _uiParams.receiveType = GetRewardType(rewardName);
        _uiParams.receiveNum = jo["reward"][rewardName].ToInt();
        _uiParams.adRate = jo["rate"].ToInt();
        _uiParams.pos = jo["pos"].str;
        _uiParams.uiType = uiType;

        // Drip rewards show only the "x " prefix, without the amount.
        if (_uiParams.receiveType == ReceiveType.Drip)
        {
            textReceiveNum.text = "x ";
        }
        else
        {
            textReceiveNum.text = "x " + _uiParams.receiveNum;
        }

        // Rebuilding the layout now lets the ContentSizeFitter size the row to the new text in
        // this frame instead of on the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(objReceiveInfo.GetComponent<RectTransform>());
        objReceiveInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // reward_type 1 is an ad for a single reward, 2 is an ad for a multiplied reward with a
        // free claim as well, and 3 is a direct claim. Any other value throws before a listener is
        // added.
        switch (_uiParams.adRewardType)
        {
            case 1:
                this.SetBtnsAdReceive();
                break;
            case 2:
                this.SetBtnsRateReceive();
                break;
            case 3:
                this.SetBtnsDirectReceive();
                break;
            default:
                throw new Exception("ad reward_type error.");
        }
    }

    private void SetBtnsAdReceive()
    {
        multiRate.gameObject.SetActive(true);
        imgRate.sprite = this.GetSpriteRate(1); // 固定
        imgRate.SetNativeSize();
        singleRate.gameObject.SetActive(false);

        btnReceiveFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        // Close appears 3 seconds after the panel is enabled. The ad button pays a single reward
        // only after the video succeeds.
        _enableHandler = () =>
        {
            Invoke("ShowCloseBtn", 3);
        };
        textTimes.gameObject.SetActive(false);
        btnReceiveAd.onClick.AddListener(this.OnClickedAdSingleReceive);
    }

    private void SetBtnsRateReceive()
    {
        multiRate.gameObject.SetActive(true);
        imgRate.sprite = this.GetSpriteRate(_uiParams.adRate);
        imgRate.SetNativeSize();
        singleRate.gameObject.SetActive(false);

        btnReceiveFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        // The free claim and close buttons both appear 3 seconds after enable. The ad button
        // claims through rewardad, the free button through reward.
        _enableHandler = () =>
        {
            Invoke("ShowReceiveFreeBtn", 3);
            Invoke("ShowCloseBtn", 3);
        };
        btnReceiveAd.onClick.AddListener(this.OnClickedAdMultiReceive);
        btnReceiveFree.onClick.AddListener(this.OnClickedFreeReceive);
    }

    private void SetBtnsDirectReceive()
    {
        multiRate.gameObject.SetActive(false);
        singleRate.gameObject.SetActive(true);

        btnReceiveFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);

        // The claim button starts disabled and is re-enabled together with the close button 1.5
        // seconds after enable. Its click claims without an ad.
        btnReceiveAd.interactable = false;
        _enableHandler = () =>
        {
            Invoke("EnableReceiveAdBtn", 1.5f);
            Invoke("ShowCloseBtn", 1.5f);
        };
        textTimes.gameObject.SetActive(false);
        btnReceiveAd.onClick.AddListener(this.OnClickedFreeReceive);
    }

    void ShowCloseBtn()
    {
        btnClose.gameObject.SetActive(true);
    }

    void ShowReceiveFreeBtn()
    {
        btnReceiveFree.gameObject.SetActive(true);
    }
    
    void EnableReceiveAdBtn()
    {
        btnReceiveAd.interactable = true;
    }

    private void OnEnable()
    {
        Debug.Log("ReceiveUI------------------OnEnable");
        // The handler exists only if Init ran since the last disable. The close listener is added
        // here and removed in OnDisable, so it does not stack across reopenings.
        if (_enableHandler != null) _enableHandler();
        btnClose.onClick.AddListener(OnClickedClose);
    }

    private void OnDisable()
    {
        Debug.Log("ReceiveUI------------------OnDisable");
        // CancelInvoke stops delayed reveals still pending from a short-lived open.
        CancelInvoke();
        _uiParams = null;
        _enableHandler = null;
        btnClose.onClick.RemoveAllListeners();
        btnReceiveAd.onClick.RemoveAllListeners();
        btnReceiveFree.onClick.RemoveAllListeners();
    }

    private Sprite GetSpriteRate(int adRate)
    {
        // Rates start at 1, so rate 2 uses spRates[1]. A rate of 0, or one above the sprite count,
        // throws.
        if (adRate < 1 || adRate > spRates.Length)
        {
            throw new Exception("Unsupported ad rate.");
        }

        return spRates[adRate - 1];
    }

    private void OnClickedClose()
    {
        GameCtrl.GetInstance().CloseReceiveUI();
    }

    private void OnClickedAdMultiReceive()
    {
        Debug.Log("看广告翻倍领取: " + _uiParams);
        JSONObject req = new JSONObject();
        req.AddField("pos", _uiParams.pos);
        req.AddField("ui_type", _uiParams.uiType);
        // Claiming happens only in the success callback. A failed ad shows its error in a toast
        // and leaves the panel open.
        MySentManager.GetInstance().ADVideo(req, res =>
        {
            this.DoReceive(true);
        }, err =>
        {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    private void OnClickedAdSingleReceive()
    {
        Debug.Log("看广告单倍领取: " + _uiParams);
        JSONObject req = new JSONObject();
        req.AddField("pos", _uiParams.pos);
        req.AddField("ui_type", _uiParams.uiType);
        MySentManager.GetInstance().ADVideo(req, res =>
        {
            this.DoReceive(false);
        }, err =>
        {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    private void OnClickedFreeReceive()
    {
        Debug.Log("直接领取: " + _uiParams);
        this.DoReceive(false);
    }

    private void DoReceive(bool isRateReceive)
    {
        Debug.Log("DoReceive:" + (isRateReceive ? "翻倍领取" : "直接领取"));
        JSONObject req = new JSONObject();
        req.AddField("pos", _uiParams.pos);
        // The doubled claim posts to rewardad, otherwise to reward, both with pos only. Success
        // closes the panel and emits REFRESH_ALL_UI; failure shows a toast and keeps the panel
        // open.
        RequestUtils.Request(isRateReceive ? "rewardad" : "reward", req, res =>
         {
             Debug.Log("DoReceive 领取成功");
             GameCtrl.GetInstance().CloseReceiveUI();
             EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
         }, (errorCode, err) =>
         {
             Debug.Log("DoReceive 领取失败：" + err);
             GameCtrl.GetInstance().OpenToastUI("领取失败：" + err, "");
         });
    }

    private string GetRewardName(JSONObject rewardJson)
    {
        return rewardJson.keys[0];
    }

    /// <summary>
    /// Maps the five supported reward keys to ReceiveType; any other key throws.
    /// </summary>
    private ReceiveType GetRewardType(string rewardName)
    {
        switch (rewardName)
        {
            case "sunlight": return ReceiveType.Sunlight;
            case "drip": return ReceiveType.Drip;
            case "fruit": return ReceiveType.Fruit;
            case "coin": return ReceiveType.Coin;
            case "barrel": return ReceiveType.Barrel;
        }
        throw new Exception("Unsupported reward type.");
    }

    public enum ReceiveType
    {
        Sunlight,
        Drip,
        Fruit,
        Coin,
        Barrel
    }

    public class UIParams
    {
        // 广告奖励类型
        public int adRewardType;
        // 领取的物品类型
        public ReceiveType receiveType;
        // 领取的数额
        public long receiveNum;
        // 今日剩余次数
        public int maxTimes;
        // 已经领取次数
        public int crtTimes;
        // 广告翻倍倍率（来自adRewardType=2时）
        public int adRate;
        // 广告位置
        public string pos;
        // UI类型
        public string uiType;
    }
}
