/*
 * Cash-out panel that wires its record, cash-out and close buttons to GameCtrl open and close
 * calls. InitUI blanks the four info texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PiggyBankUI : MonoBehaviour
{
    public Text surplusText;//剩余提现金额
    public Text curCashOutMoneyText;
    public Text curCashOutSurplusText;
    public Button recordBtn;//提现记录
    public Button cashOutBtn; //立即提现
    public Button closeBtn;
    public Text ruleText;
    //提现选择
    public CashOutItem[] cashOutItems;

    // Start is called before the first frame update
    void Start()
    {
        recordBtn.onClick.AddListener(OnClickRecordBtn);
        cashOutBtn.onClick.AddListener(OnClickCashOutBtn);
        closeBtn.onClick.AddListener(OnClickCloseBtn);
    }

    private void OnClickCloseBtn()
    {
        GameCtrl.GetInstance().ClosePiggyBankUI();
    }

    private void OnClickRecordBtn()
    {
        GameCtrl.GetInstance().OpenWithdrawalsRecordUI();
    }

    /// <summary>
    /// The cash-out click only writes a log line; no request is sent from here.
    /// </summary>
    private void OnClickCashOutBtn()
    {
        Debug.Log("提现");
    }

    /// <summary>
    /// Clearing to empty strings is all InitUI does; no amounts are filled in here.
    /// </summary>
    public void InitUI()
    {
        surplusText.text = "";
        curCashOutMoneyText.text = "";
        curCashOutSurplusText.text = "";
        ruleText.text = "";
    }
}
