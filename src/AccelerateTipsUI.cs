/*
 * Confirmation dialog for manual acceleration, with two layouts: a reward or progress panel, and a
 * plain tip panel. One InitUI overload sets it up from an EggAccelerateRewards, where
 * acc_tips_state picks the layout. The other sets it up from a PopupReward, where
 * AccelerateManager.CurPopup picks the layout. A non-null popupReward field sends the confirm
 * handler down the popup path; otherwise the stored tips type decides. On that path it either
 * credits red-packet value locally or cuts egg growth time and reports it to the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccelerateTipsUI : MonoBehaviour
{


    public Image titleImg;
    public Image tipsTypeImg;
    public Text tipsTypeValueText;

    public Button sureGetBtn;
    public Button sureBtn;

    //标题
    public Sprite titleGetRedPacketSp;
    public Sprite titleLayingProgressSp;

    //内容
    public Sprite contentGetRedPacketSp;
    public Sprite contentLayingProgressSp;

    [HideInInspector]
    public EnumClass.ManualAccelerateTipsType manualAcceletateTipsType;

    public GameObject redOrProObj;
    public GameObject tipObj;

    public Sprite[] contentSp;

    /// <summary>
    /// Increases on each popup InitUI; its parity switches between the two tip sprites when there
    /// is no current popup.
    /// </summary>
    private int count;
    public Image contentImg;
    private PopupReward popupReward;
    /// <summary>
    /// rewards from the last InitUI(EggAccelerateRewards) call; read only by the RewardRedPacket
    /// branch of the confirm handler.
    /// </summary>
    private int value;

    // Start is called before the first frame update
    void Start()
    {
        sureGetBtn.onClick.AddListener(OnClickSureGetBtn);
        sureBtn.onClick.AddListener(OnClickSureBtn);
    }

    /// <summary>
    /// The dialog closes first. Both paths add to total_packet on the client before the server
    /// replies, and the coin animation runs only when the fly effect finishes.
    /// </summary>
    void OnClickSureGetBtn()
    {
        GameCtrl.GetInstance().CloseAccelerateTipsUI();
        if (popupReward != null)
        {
            AccelerateManager.GetInstance().SentMsg(AddEnergySuccess);
            EffectsManager.GetInstance().PlayFlyEggOrCoin(gameObject.transform.position, true, () =>
            {
                GameMain.GetInstance().PlayCoinNumTextJumpAnimation(popupReward.reward, () => { });
                EffectsManager.GetInstance().PlayAddCoinTextEffect(popupReward.reward);
            });

            GameMain.GetInstance().GetGameData().config.total_packet += popupReward.reward;
            GameMain.GetInstance().RefreshAllUI(null, 0.2f);
        }
        else
        {
            switch (manualAcceletateTipsType)
            {
                case EnumClass.ManualAccelerateTipsType.RewardRedPacket:
                    EffectsManager.GetInstance().PlayFlyEggOrCoin(gameObject.transform.position, true, () =>
                    {
                        GameMain.GetInstance().PlayCoinNumTextJumpAnimation(value, () => { });
                        EffectsManager.GetInstance().PlayAddCoinTextEffect(value);
                    });
                    GameMain.GetInstance().GetGameData().config.total_packet += value;
                    GameMain.GetInstance().RefreshAllUI();
                    break;

                case EnumClass.ManualAccelerateTipsType.LayingProgress:
                    // Twice one energy unit's share of the growth time. Example: egg_grow_time
                    // 300, total 10: 300 / 10 = 30, rounded and doubled, so 60 is subtracted.
                    int result = Mathf.RoundToInt(GameMain.GetInstance().GetGameData().config.egg_grow_time / AccelerateManager.GetInstance().manual_add_energy_total_value) * 2;
                    GameMain.GetInstance().GetGameData().config.egg_now_grow_time -= result;
                    // The progress bar is updated only while time remains; at zero, the success
                    // handler of SentMsg refreshes the whole UI instead.
                    if (GameMain.GetInstance().GetGameData().config.egg_now_grow_time > 0)
                    {
                        GameMain.GetInstance().RefreshLayProgress();
                    }

                    // The subtracted amount is sent as accelerate_times, so the server gets the
                    // same number the client applied.
                    AccelerateManager.GetInstance().SentMsg(result, AddEnergySuccess);
                    break;
            }
        }

    }
    /// <summary>
    /// Success callback for both SentMsg overloads.
    /// </summary>
    void AddEnergySuccess()
    {
        GameCtrl.GetInstance().CloseAccelerateTipsUI();
    }
    //点击手动的时候重置类型
    public void ResetManualAccelerateTipsType()
    {
        // NoInterface matches neither case in the confirm switch, so pressing confirm only closes
        // the dialog.
        manualAcceletateTipsType = EnumClass.ManualAccelerateTipsType.NoInterface;
    }

    void OnClickSureBtn()
    {
        GameCtrl.GetInstance().CloseAccelerateTipsUI();
    }

    public void InitUI(EggAccelerateRewards info)
    {
        // Clearing this makes the confirm handler use the tips type and not the popup path.
        popupReward = null;
        // The integer from config is cast straight to the enum; a state that matches no branch
        // below leaves both panels as they were.
        manualAcceletateTipsType = (EnumClass.ManualAccelerateTipsType)info.acc_tips_state;
        if (manualAcceletateTipsType == EnumClass.ManualAccelerateTipsType.LayingProgress || manualAcceletateTipsType == EnumClass.ManualAccelerateTipsType.RewardRedPacket)
        {
            redOrProObj.SetActive(true);
            tipObj.SetActive(false);
            // The sprite lookups throw for other types, so they are called only inside this
            // branch.
            titleImg.sprite = GetTitleImgByValue();
            tipsTypeImg.sprite = GetContentImgByValue();
            tipsTypeImg.SetNativeSize();
            if (manualAcceletateTipsType == EnumClass.ManualAccelerateTipsType.LayingProgress)
            {
                tipsTypeValueText.text = "两倍进度";
            }
            else
            {
                tipsTypeValueText.text = info.rewards.ToString();
            }

            // Stored for LayingProgress too, where the confirm handler does not use it.
            value = info.rewards;
        }
        else if (manualAcceletateTipsType == EnumClass.ManualAccelerateTipsType.DontFrequentlyClick)
        {
            tipObj.SetActive(true);
            redOrProObj.SetActive(false);
        }
    }

    /// <summary>
    /// The layout is chosen from AccelerateManager.CurPopup, not from the argument, so the two must
    /// come from the same InitPopupReward call.
    /// </summary>
    public void InitUI(PopupReward popupReward)
    {
        this.popupReward = popupReward;
        count++;
        if (AccelerateManager.GetInstance().CurPopup != null)
        {
            if (AccelerateManager.GetInstance().CurPopup.acc_tips_state == 1)
            {
                redOrProObj.SetActive(true);
                tipObj.SetActive(false);
                tipsTypeValueText.text = popupReward.reward.ToString();
            }
            else if (AccelerateManager.GetInstance().CurPopup.acc_tips_state == 0)
            {
                tipObj.SetActive(true);
                redOrProObj.SetActive(false);
                if (GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times < GameMain.GetInstance().GetGameData().gameConfig.finger_tap.Count)
                {
                    // contentSp must have at least two sprites; index 1 is used here and count % 2
                    // below.
                    contentImg.sprite = contentSp[1];
                }
            }
        }
        else
        {
            tipObj.SetActive(true);
            redOrProObj.SetActive(false);
            // Switches sprites on each call: count 1 uses contentSp[1], count 2 uses contentSp[0].
            contentImg.sprite = contentSp[count % 2];
        }
    }

    /// <summary>
    /// Only RewardRedPacket and LayingProgress have sprites; any other type throws.
    /// </summary>
    private Sprite GetTitleImgByValue()
    {
        switch (manualAcceletateTipsType)
        {
            case EnumClass.ManualAccelerateTipsType.RewardRedPacket:
                return titleGetRedPacketSp;
            case EnumClass.ManualAccelerateTipsType.LayingProgress:
                return titleLayingProgressSp;
        }
        throw new System.Exception("Unsupported sign in status.");
    }

    private Sprite GetContentImgByValue()
    {
        switch (manualAcceletateTipsType)
        {
            case EnumClass.ManualAccelerateTipsType.RewardRedPacket:
                return contentGetRedPacketSp;
            case EnumClass.ManualAccelerateTipsType.LayingProgress:
                return contentLayingProgressSp;
        }
        throw new System.Exception("Unsupported sign in status.");
    }

}
