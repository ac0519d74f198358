/*
 * Reward-received dialog. One of the Init overloads must run before confirm, because confirm and
 * the close animation parse the stored price string as an int. Init(price, isSpecial) lays out
 * either the extra-reward variant or the normal one using hard-coded sizes and positions;
 * Init(price) uses the jackpot layout. Enabling the panel after the novice guide is done shows an
 * ad. Confirm animates the dialog away, adds the price to config.total_packet, refreshes, and
 * closes through GameCtrl.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReceiveCompleteUI : MonoBehaviour
{
    public Image imgTitle;

    public GameObject objReceiveInfo;
    public Image imgReceiveIcon;
    public Text textReceiveNum;

    public Button sureBtn;

    public GameObject extraObj; //额外奖励
    public GameObject goldBullionObj; //额外奖励

    public Text extraText;
    public Text goldBullionText;

    public Image content; //背景框
    public Image fg;

    public Sprite[] spRates;

    private string price;

    public GameObject dlg;

    void Start()
    {
        sureBtn.onClick.AddListener(OnClickSureBtn);
    }

    private void OnEnable()
    {
        // No ad is shown during the novice guide. Otherwise CheckShowInsterAD runs when
        // MySentManager reports "instl" ready; if it is not ready, ShowFlowAd is called after a
        // 0.6-second LeanTween delay.
        if (GameMain.GetInstance().isCompleteNoviceGuide)
        {
            if (MySentManager.GetInstance().isReadyToShow("instl"))
            {
                GameCtrl.GetInstance().CheckShowInsterAD("receive", null);
            }
            else
            {
                LeanTween.delayedCall(0.6f, () => { MySentManager.GetInstance().ShowFlowAd(""); });
            }
        }
    }

    private void OnClickSureBtn()
    {
        // Confirming while the guide is unfinished reports the HelpOver step to HelpUI before
        // closing.
        if (!GameMain.GetInstance().isCompleteNoviceGuide)
        {
            HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpOver, null, null);
        }
        // DoClose only starts the 0.3-second tween, so the total_packet increase, refresh and
        // close below run at once. int.Parse throws on a price such as "12.5" or null, which stops
        // before the data is changed.
        DoClose();

        //添加数据
        GameMain.GetInstance().GetGameData().config.total_packet += int.Parse(price);
        GameMain.GetInstance().RefreshAllUI(null, 0f);

        GameCtrl.GetInstance().CloseReceiveCompleteUI();
    }

    public void Init(string price, bool isSpecial)
    {
        this.price = price;
        SpecialSet(isSpecial);
    }

    /// <summary>
    /// This overload sets fixed display values; the price it is given is what confirm adds.
    /// </summary>
    public void Init(string price)
    {
        Debug.Log(2222);
        this.price = price;

        textReceiveNum.text = 50.ToString();

        goldBullionText.text = 60.ToString();
        SetContextSize();
    }

    //结束动画
    void DoClose()
    {
        // Shrinks the child named dlg to zero scale. When that finishes, it closes via GameCtrl
        // and, on the player's own home, plays the flying egg or coin effect, followed by the coin
        // counter jump and the added-coin text, both using the parsed price.
        LeanTween.scale(transform.Find("dlg").gameObject, Vector3.zero, 0.3f).setOnComplete(() =>
        {
            GameCtrl.GetInstance().CloseReceiveCompleteUI();

            if (GameMain.GetInstance().isSelfHome)
            {
                EffectsManager.GetInstance().PlayFlyEggOrCoin(transform.position, true, () =>
                 {
                     //金币上涨动画
                     GameMain.GetInstance().PlayCoinNumTextJumpAnimation(int.Parse(price), () =>
                     {

                     });
                     EffectsManager.GetInstance().PlayAddCoinTextEffect(int.Parse(price), null);
                 });
            }
        });
    }

    public void MovePos(bool isOpen)
    {
        if (isOpen)
        {
            // Opening places the dialog half a screen down, otherwise a quarter down. On a
            // 1920-pixel-high screen, y is -960 or -480.
            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(Screen.height / 2F));
        }
        else
        {
            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(Screen.height / 4F));
        }
    }


    /// <summary>
    /// 额外领取
    /// </summary>
    void SpecialSet(bool isSpecial)
    {
        //额外领取
        goldBullionObj.SetActive(false);
        // The special layout shows the extra row and splits price into base plus grateful reward.
        // Price "80" with reward 30 shows x 50 here and 30 in extraText. The gold bullion row is
        // hidden in both layouts.
        if (isSpecial)
        {
            extraObj.SetActive(true);
            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -660.0f);
            content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 676.0f);
            fg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 370.4f);
            objReceiveInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 103);
            extraObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -45);
            sureBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -227);

            extraText.text = GameMain.GetInstance().GetGameData().gameConfig.grateful_config.reward.ToString();

            textReceiveNum.text = "x " + (int.Parse(price) - GameMain.GetInstance().GetGameData().gameConfig.grateful_config.reward);
        }
        //普通领取
        else
        {
            extraObj.SetActive(false);

            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -539.0f);
            content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 624.0f);
            fg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 266.9f);
            objReceiveInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 47);
            sureBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -183);

            // The normal layout shows the price string as given, without parsing it.
            textReceiveNum.text = "x " + price;
        }
    }


    /// <summary>
    /// 红包大奖
    /// </summary>
    void SetContextSize()
    {
        //额外领取
        extraObj.SetActive(false);

        // Jackpot layout: only the extra row is hidden. objReceiveInfo keeps whatever position the
        // last layout gave it, and the gold bullion row keeps its current active state.
        dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -539.0f);
        content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 686.0f);
        fg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 372F);
        sureBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -234.0f);
    }
}
